using UnityEngine;

public class Menu : MonoBehaviour
{
    public bool inmenu;
    public GameObject theMainMenu;

    // Start is called before the first frame update
    void Start()
    {
        theMainMenu=GameObject.Find("TheMainMenu");
    }

    /// <summary>
    /// Does nothing until TheMainMenu is found; pausing follows inmenu, with timeScale 0 while
    /// open.
    /// </summary>
    void changestate()
    {
        if(!theMainMenu)
            return;
        if(inmenu)
        theMainMenu.GetComponent<TheMain>().OpenOptions();
        else
        theMainMenu.GetComponent<TheMain>().CloseOptions();
        Time.timeScale=inmenu?0:1;
    }
    public void CloseMenu()
    {
        inmenu=false;
        changestate();
    }
    /// <summary>
    /// Toggles rather than opens, so a second call closes the menu again.
    /// </summary>
    public void OpenMenu()
    {
        inmenu=!inmenu;
        changestate();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
