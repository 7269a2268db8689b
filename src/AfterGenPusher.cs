/*
 * Stores two Vector2 values, MatrixedPos and BlocksSize, set in the inspector; the class has no
 * behaviour.
 */
using UnityEngine;

public class AfterGenPusher : MonoBehaviour
{
    public Vector2 MatrixedPos=new Vector2(0f,0f);
    public Vector2 BlocksSize=new Vector2(0f,0f);

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
