/*
 * Sets the Text or TMP_Text on this object to EngName when PlayerPrefs "Language" is 0 and to
 * RusName for any other value; TheMain calls SetTheLang on active instances when the language
 * changes.
 */
using UnityEngine;

public class RegLang : MonoBehaviour
{
    public string EngName=string.Empty;
    public string RusName=string.Empty;

    void Start()
    {
        SetTheLang();
    }
    /// <summary>
    /// _name needs at least two entries: index 0 is English, index 1 Russian.
    /// </summary>
    public void UpdateLang(string[] _name)
    {
        EngName=_name[0];
        RusName=_name[1];
        SetTheLang();
    }
    public void SetTheLang()
    {
        if(this.GetComponent<UnityEngine.UI.Text>())
        {
            this.GetComponent<UnityEngine.UI.Text>().text=PlayerPrefs.GetInt("Language",0)==0?EngName:RusName;
        }
        if(this.GetComponent<TMPro.TMP_Text>())
        {
            this.GetComponent<TMPro.TMP_Text>().text=PlayerPrefs.GetInt("Language",0)==0?EngName:RusName;
        }
    }
    void Update()
    {
        
    }
}
