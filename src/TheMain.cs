/*
 * Persistent menu controller that survives scene loads, restores sound and music volumes from
 * PlayerPrefs and saves them again on destroy or on pause. The pause-menu and options panels
 * follow the inmenu and inoptions flags, and every change goes through changestate, which also
 * pauses the music and sets Time.timeScale. Play starts loading GameScene once; later calls only
 * close the menu when that scene is active. Two coroutines restart themselves: one plays random
 * tracks with random gaps, the other may show a video ad now and then. Language switching cycles a
 * stored index and refreshes RegLang texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TheMain : MonoBehaviour
{
    private int lang;
    private bool loading;

    private bool inmenu;
    private bool inoptions;

    public float soundmult;
    public float musicmult;

    [Header("MainMenu")]
    public GameObject PauseMenu;
    [Header("MainMenu")]
    public GameObject Options;
    [Header("MainMenu")]
    public GameObject CloseMenuButton;
    [Header("MainMenu")]
    public GameObject BlackScreen;
    //music
    public GameObject MusicObj;
    public GameObject SoundObj;
    public AudioClip[] Musics;
    public float themusicmult;

    /// <summary>
    /// Highest language index; with 1, the index cycles between 0 and 1.
    /// </summary>
    private int langcount=1;

    // Start is called before the first frame update
    void Start()
    {

        CloseMenuButton.SetActive(false);
        DontDestroyOnLoad(this.gameObject);
        // load briefly activates Options so that GameObject.Find, which only finds active objects,
        // can reach the sliders; OpenMenu then flips inmenu from false to true, so the game starts
        // paused with the menu shown.
        load();
        if(!Options && GameObject.Find("OptionsMenu"))
        Options=GameObject.Find("OptionsMenu");
        OpenMenu();

        StartCoroutine(setthemusic());

        StartCoroutine(maybeshowad());
    }

    IEnumerator setthemusic()
    {
        // The integer Random.Range excludes its maximum, so this waits 1 to 9 seconds;
        // WaitForSeconds uses scaled time, so these waits freeze while the menu sets timeScale to
        // 0.
        yield return new WaitForSeconds(Random.Range(1,10));
        if(Musics.Length>0)
        {
            AudioClip _targetclip=Musics[Random.Range(0,Musics.Length)];
            MusicObj.GetComponent<AudioSource>().volume=musicmult*themusicmult;
            MusicObj.GetComponent<AudioSource>().clip=_targetclip;
            MusicObj.GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(_targetclip.length);
        }
        yield return new WaitForSeconds(Random.Range(1,60));
        // Starts a fresh coroutine instead of looping, so the cycle repeats forever.
        StartCoroutine(setthemusic());
    }

    public void Play()
    {
        // After the first call, scene loading is never requested again.
        if(loading)
        {
            if(SceneManager.GetActiveScene().name=="GameScene")
            CloseMenu();
            return;
        }
        SceneManager.LoadSceneAsync("GameScene");
        loading=true;
        CloseMenu();
        CloseMenuButton.SetActive(true);
    }
    public void Exit()
    {
        Application.Quit();
    }

    public void OpenMenu()
    {
        inmenu=!inmenu;
        changestate();
    }
    public void changestate()
    {
        if(inmenu)
        {
            MusicObj.GetComponent<AudioSource>().Pause();
        }
        else
        MusicObj.GetComponent<AudioSource>().UnPause();
        // Pausing the music rather than stopping it lets it resume where it left off.
        BlackScreen.SetActive(inmenu);
        // Leaving the menu always closes the options panel too.
        if(!inmenu)
        inoptions=false;

        if(Options)
        Options.SetActive(inoptions);
        if(PauseMenu)
        PauseMenu.SetActive(inmenu);
        Time.timeScale=inmenu?0:1;
    }

    public void OpenOptions()
    {
        inoptions=true;
        changestate();
    }
    public void CloseOptions()
    {
        inoptions=false;
        
        changestate();
    }
    public void CloseMenu()
    {
        inmenu=false;
        inoptions=false;
        changestate();
    }

    /// <summary>
    /// Wipes every saved key, including volumes and language, and then seeds the two orb counts.
    /// </summary>
    public void CLEARSAVES()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("Main_Player_Orbs",300);
        PlayerPrefs.SetInt("Main_Player_DonateOrbs",1000);
    }

    private void load()
    {
        if(Options)
        Options.SetActive(true);

        // Both volumes default to 1 when nothing has been saved.
        soundmult=PlayerPrefs.GetFloat("SoundVolume",1f);
        musicmult=PlayerPrefs.GetFloat("MusicVolume",1f);
        if(GameObject.Find("SoundSlider"))
        GameObject.Find("SoundSlider").GetComponent<UnityEngine.UI.Slider>().value=soundmult;

        if(GameObject.Find("MusicSlider"))
        GameObject.Find("MusicSlider").GetComponent<UnityEngine.UI.Slider>().value=musicmult;
        
        if(Options)
        Options.SetActive(false);
    }

    private void save()
    {
        PlayerPrefs.SetFloat("SoundVolume",soundmult);
        PlayerPrefs.SetFloat("MusicVolume",musicmult);
        Debug.Log("save");
    }

    void OnDestroy()
    {
        save(); 
    }
    void OnApplicationPause(bool pause) {
        if (pause) {
            save();
        }
    }

    public void SoundChange(GameObject author)
    {
        if(author && author.GetComponent<UnityEngine.UI.Slider>())
        soundmult=author.GetComponent<UnityEngine.UI.Slider>().value;
        // The volume is applied even when author has no slider, so the current value is simply set
        // again.
        SoundObj.GetComponent<AudioSource>().volume=soundmult;
    }
    public void MusicChange(GameObject author)
    {
        if(author && author.GetComponent<UnityEngine.UI.Slider>())
        musicmult=author.GetComponent<UnityEngine.UI.Slider>().value;
        // Music volume is the product of both factors, for example 0.5 × 0.8 = 0.4.
        MusicObj.GetComponent<AudioSource>().volume=musicmult*themusicmult;
    }

    public void nextLang()
    {
        // Reads the stored index rather than the field; stepping past langcount wraps to 0, for
        // example 1 becomes 2 and then 0.
        lang=PlayerPrefs.GetInt("Language",0);
        lang++;
        if(lang>langcount)
        lang=0;
        UpdateLang();
    }
    public void prevLang()
    {
        lang=PlayerPrefs.GetInt("Language",0);
        lang--;
        // Stepping below 0 wraps to langcount.
        if(lang<0)
        lang=langcount;
        UpdateLang();
    }

    void UpdateLang()
    {
        PlayerPrefs.SetInt("Language",lang);

        // FindObjectsOfType only returns active objects, so inactive texts are not refreshed here.
        RegLang[] allObjects = FindObjectsOfType(typeof(RegLang)) as RegLang[];
        foreach(RegLang g in allObjects)
        {
            g.SetTheLang();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    IEnumerator maybeshowad()
    {
        // Waits 360 to 699 seconds of scaled time, so time spent paused in the menu makes the wait
        // longer.
        yield return new WaitForSeconds(300+Random.Range(60,400));
        if(PlayerPrefs.GetInt("NO_ADS",0)==0 && UnityEngine.Advertisements.Advertisement.IsReady("video"))
        {
            UnityEngine.Advertisements.Advertisement.Show("video");
        }
        StartCoroutine(maybeshowad());
    }
}
