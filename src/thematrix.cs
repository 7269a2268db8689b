/*
 * Pairs a 2D position with a GameObject and a ToGeneratorBlocked flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class thematrix
{
    public Vector2 pos;
    public GameObject obj;
    public bool ToGeneratorBlocked;
    public thematrix(Vector2 _pos, GameObject _obj, bool _block)
    {
        pos = _pos;
        obj = _obj;
        ToGeneratorBlocked = _block;
    }
}
