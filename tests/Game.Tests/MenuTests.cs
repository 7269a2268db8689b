/*
 * Drives the main menu the way a player would: it sends text commands such as "press Continue" or
 * "slider SoundSlider 0.3" to the running game, then reads the state of the object named
 * TheMainMenu. Small helpers look up that object's children by path and report whether a panel is
 * shown, plus audio sources, text and slider values. Each test checks what a command changes at
 * once, such as panels, time scale or music. Several tests then advance frames or seconds to see
 * delayed effects. The tests that call Restart or build a new Host check that values stored in
 * PlayerPrefs come back on the next launch.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : TestGame
{
    /// <summary>
    /// Because this is a property, the object is found again on every use, so after Restart or a
    /// scene load the helpers read the current menu rather than a stale one.
    /// </summary>
    static GameObject Root => GameObject.Find("TheMainMenu");
    static TheMain Main => Root.GetComponent<TheMain>();
    /// <summary>
    /// activeSelf reads only the object's own flag, so a panel counts as shown even when a parent
    /// is hidden.
    /// </summary>
    static bool Shown(string path) => Root.transform.Find(path).gameObject.activeSelf;
    static AudioSource Audio(string name) => Root.transform.Find(name).GetComponent<AudioSource>();
    static string Text(string path) => Root.transform.Find(path).GetComponent<TMP_Text>().text;
    static float SliderValue(string name) => Root.transform.Find("OptionsMenu/" + name).GetComponent<Slider>().value;

    /// <summary>
    /// Language 0 expects each text's EngName and any other value expects its RusName. RegLang
    /// objects without a TMP_Text are skipped. NotEmpty stops the check from passing with nothing
    /// compared.
    /// </summary>
    static void AssertAllTextsIn(int lang)
    {
        var texts = (RegLang[])UnityEngine.Object.FindObjectsOfType(typeof(RegLang));
        Assert.NotEmpty(texts);
        foreach (RegLang r in texts)
            if (r.GetComponent<TMP_Text>() is TMP_Text t) Assert.Equal(lang == 0 ? r.EngName : r.RusName, t.text);
    }

    [Fact]
    public void Play_LoadsGameSceneAndClosesMenu()
    {
        Play();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.False(GameObject.Find("TheMainMenu").transform.Find("PauseMenu").gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Player);
    }

    [Fact]
    public void Launch_ShowsPausedMenu_MusicStartsOnlyAfterTimeRuns()
    {
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Shown("PauseMenu") && Shown("BlackScreen"));
        Assert.False(Shown("OptionsMenu") || Shown("Menu"));
        Assert.Equal(0f, Time.timeScale);
        // Time is stopped here, so thirty seconds of frames must leave no music clip chosen; the
        // music waits on game time.
        Seconds(30);
        Assert.Null(Audio("MusicObj").clip);

        Game.Run("press Continue");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("PauseMenu") || Shown("BlackScreen"));
        // No clip 0.9 s after Continue, but playing by 9.1 s (0.9 + 8.2): the music starts
        // somewhere in that span of game time.
        Seconds(0.9f);
        Assert.Null(Audio("MusicObj").clip);
        Seconds(8.2f);
        Assert.True(Audio("MusicObj").isPlaying);
        Assert.Contains(Audio("MusicObj").clip, Main.Musics);
        // No slider has been moved in this test, so this is the volume with fresh settings.
        Assert.Equal(0.5f, Audio("MusicObj").volume, 3);
    }

    [Fact]
    public void PauseMenuAndOptions_OpenAndClose_TimeStopsAndGoesOn()
    {
        Play();
        // 9.1 s is the wait shown above to be past the music's start.
        Seconds(9.1f);
        Assert.True(Audio("MusicObj").isPlaying);

        Game.Run("press Menu");
        Assert.True(Shown("PauseMenu") && Shown("BlackScreen"));
        Assert.False(Audio("MusicObj").isPlaying);
        // While paused, a full second of frames must leave Time.time exactly where it was.
        float t = Time.time;
        Seconds(1);
        Assert.Equal(t, Time.time);
        Game.Run("press Options");
        Assert.True(Shown("OptionsMenu"));
        Game.Run("press CloseOptions");
        Assert.False(Shown("OptionsMenu"));
        Assert.True(Shown("PauseMenu"));
        Assert.Equal(0f, Time.timeScale);
        Game.Run("press Continue");
        Assert.False(Shown("PauseMenu"));
        Assert.True(Audio("MusicObj").isPlaying);
        Seconds(1);
        // After Continue, one second of frames moves time by about one second; the range allows
        // for frame stepping.
        Assert.InRange(Time.time, t + 0.99f, t + 1.05f);

        // Pause and Resume are a second pair of controls acting on the same time scale.
        Game.Run("press Pause");
        Assert.Equal(0f, Time.timeScale);
        Game.Run("press Resume");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Volumes_FromSliders_AreRestoredNextLaunch()
    {
        Game.Run("press Options");
        Game.Run("slider SoundSlider 0.3");
        Game.Run("slider MusicSlider 0.6");
        // Both sources are expected at 0.3 here. The music slider's 0.6 is checked separately, as
        // musicmult and as the slider position after the restart.
        Assert.Equal(0.3f, Audio("SoundObj").volume, 3);
        Assert.Equal(0.3f, Audio("MusicObj").volume, 3);

        // After the restart, the multipliers and both slider positions must come back from what
        // was saved.
        Restart();
        Assert.Equal(0.3f, Main.soundmult, 3);
        Assert.Equal(0.6f, Main.musicmult, 3);
        Assert.Equal(0.3f, SliderValue("SoundSlider"), 3);
        Assert.Equal(0.6f, SliderValue("MusicSlider"), 3);
        Game.Run("press Continue");
        Seconds(9.1f);
        Assert.True(Audio("MusicObj").isPlaying);
        Assert.Equal(0.3f, Audio("MusicObj").volume, 3);
    }

    [Fact]
    public void NextLang_SwitchesEveryTextToRussian_KeptAfterRestart()
    {
        Play();
        Game.Run("press Menu");
        Game.Run("press Options");
        Game.Run("press NextLang");
        AssertAllTextsIn(1);
        // The pause menu's Play label is compared to the exact Russian string, not just to its
        // RusName field.
        Assert.Equal("Играть", Text("PauseMenu/Play"));

        // Restart and the later scene load both re-read the stored language, so the texts must
        // stay Russian each time.
        Restart();
        AssertAllTextsIn(1);
        Play();
        AssertAllTextsIn(1);
        Assert.Equal("Пауза", GameObject.Find("Pause").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void Language_CyclesBackBothWays()
    {
        Game.Run("press Options");
        // Two NextLang presses return to language 0, so the cycle holds two languages. PrevLang
        // from 0 wraps to 1 and then back to 0.
        Game.Run("press NextLang");
        Game.Run("press NextLang");
        AssertAllTextsIn(0);
        Game.Run("press PrevLang");
        AssertAllTextsIn(1);
        Game.Run("press PrevLang");
        AssertAllTextsIn(0);
    }

    [Fact]
    public void ClearSaves_WipesAll_ThenSeedsStartingOrbs()
    {
        Play();
        Get<Inventory>().addorb(77);
        Get<Inventory>().AddItem("ironore", 4);
        Get<UpgradeSystem>().AddUpgrade("Flying speed");
        Restart();
        Game.Run("press Options");
        // Switching language first makes sure a Language key exists, so its removal by ClearSaves
        // can be seen.
        Game.Run("press NextLang");
        Assert.Equal(77, PlayerPrefs.GetInt("Main_Player_Orbs"));

        Game.Run("press ClearSaves");
        // After the wipe, only the starting orbs (300) and donate orbs (1000) are written back.
        // Every other key reads as missing.
        Assert.Equal(300, PlayerPrefs.GetInt("Main_Player_Orbs"));
        Assert.Equal(1000, PlayerPrefs.GetInt("Main_Player_DonateOrbs"));
        // A default of -1 tells a deleted key apart from one stored as 0.
        Assert.Equal(-1, PlayerPrefs.GetInt("Language", -1));
        Assert.Equal(-1, PlayerPrefs.GetInt("Resource_Player_ironore", -1));
        Assert.Equal(-1, PlayerPrefs.GetInt("Upgrade_Flying speed_level", -1));
        Assert.Equal(-1f, PlayerPrefs.GetFloat("SoundVolume", -1f));

        Play();
        Assert.Equal(300, Get<Inventory>().orbs);
        Assert.Equal(1000, Get<Inventory>().donateorbs);
        Assert.Equal(0, Get<Inventory>().item_count[Get<Inventory>().item_name.IndexOf("ironore")]);
        Assert.Equal(0, Get<UpgradeSystem>().GetUpgrade("Flying speed").cur_level);
    }

    [Fact]
    public void Exit_EndsGame_AndComponentsSave()
    {
        Play();
        Get<Inventory>().addorb(42);
        Game.Run("press Menu");
        Game.Run("press Options");
        Game.Run("slider SoundSlider 0.25");
        Game.Run("press Exit");
        Assert.True(Game.Ended);
        Assert.Null(GameObject.Find("Player"));

        // A new Host with the same Prefs and seed 7 is a fresh launch. 42 orbs and a 0.25 volume
        // can only be there if the components saved while exiting.
        Game = new Host(Prefs, 7);
        Assert.Equal(42, PlayerPrefs.GetInt("Main_Player_Orbs"));
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("SoundVolume"), 3);
    }

    [Fact]
    public void Ads_VideoEvery360To699Seconds_UnlessNoAds()
    {
        // The ad service here writes "[ad] " plus the placement to the console, so the output is
        // captured and counted. The finally block restores the console even when an assert fails.
        TextWriter old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Game.Run("press Continue");
            Time.timeScale = 60f; // one game second a frame
            // Splitting on the marker gives one more piece than there are matches: text with one
            // ad splits into two.
            int Ads() => output.ToString().Split("[ad] video").Length - 1;
            // At 60 game seconds a frame, 359 frames pass 359 s with no ad. 341 more frames reach
            // 700 s with one ad, so the first falls between 360 and 699 s. Another 700 frames,
            // longer than the 699 s limit, must bring the second.
            Game.Frames(359);
            Assert.Equal(0, Ads());
            Game.Frames(341);
            Assert.Equal(1, Ads());
            Game.Frames(700);
            Assert.Equal(2, Ads());

            // With NO_ADS set to 1, another 1400 s, twice the longest gap, must bring no new ad.
            PlayerPrefs.SetInt("NO_ADS", 1);
            Game.Frames(1400);
            Assert.Equal(2, Ads());
        }
        finally { Console.SetOut(old); }
    }

    [Fact]
    public void Progress_SurvivesRestart()
    {
        Play();
        var inv = Get<Inventory>();
        inv.addorb(123);
        inv.AddItem("ironore", 5);
        inv.AddItem("stone");
        inv.AddItem("crystallpart");
        // The true flag pauses regeneration, so energy is still 60 when it is saved at the restart
        // below.
        Get<PlayerForce>().UseEnergy(40f, true);
        Get<UpgradeSystem>().AddUpgrade("Flying speed");
        Get<UpgradeSystem>().AddUpgrade("Flying speed");
        Get<UpgradeSystem>().AddUpgrade("Energy crystal");
        GameObject.Find("Quantum generator").GetComponent<WorkingGenerator>().AddBio("diamond");
        // The orbs are read back rather than fixed, because the actions above add a variable 25 to
        // 74 beyond the 123. The same exact value must survive the restart.
        int orbs = inv.orbs;
        Assert.InRange(orbs, 123 + 25, 123 + 74);
        Assert.True(Get<GlobalWorld>().IsCompleatedLevel());
        int stoneLeft = Get<QuestSystem>().Quests.Find(q => q.UniqQuestName == "Quest_Start").QuestParts[0].PartTarget_count[0];
        Assert.Equal(49, stoneLeft);

        Restart();
        Play();
        inv = Get<Inventory>();
        Assert.Equal(orbs, inv.orbs);
        Assert.Equal(5, inv.item_count[inv.item_name.IndexOf("ironore")]);
        Assert.Equal(60f, Get<PlayerForce>().energy, 2);
        Assert.Equal(1, Get<PlayerForce>().Extraenergy);
        Assert.Equal(2, Get<UpgradeSystem>().GetUpgrade("Flying speed").cur_level);
        Assert.Equal(0.3f, Get<PlayerMove>().speedbonus, 3);
        Assert.True(Get<GlobalWorld>().IsCompleatedLevel());
        Quest start = Get<QuestSystem>().Quests.Find(q => q.UniqQuestName == "Quest_Start");
        Assert.Equal(0, start.ActiveElement);
        Assert.Equal(49, start.QuestParts[0].PartTarget_count[0]);
        var gen = GameObject.Find("Quantum generator").GetComponent<WorkingGenerator>();
        Assert.Equal(2999f, gen.biomass + gen.waitingbiomass, 1);
    }

    [Fact]
    public void Play_AgainInGame_OnlyClosesMenu()
    {
        Play();
        GameObject ship = Player;
        Assert.NotNull(ship);

        Game.Run("press Menu");
        // Play pressed while already in the game only closes the menu. Assert.Same proves the ship
        // object was not rebuilt by a reload.
        Game.Run("press Play");
        Game.Frames(3);
        Assert.False(Shown("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(ship, Player);
    }

    [Fact]
    public void MenuButtons_Toggle_AndLeavingClearsOptions()
    {
        Play();
        Game.Run("press Menu");
        Game.Run("press Options");
        // Menu pressed while Options is open closes both panels and lets time run again. Reopening
        // shows the pause panel without Options.
        Game.Run("press Menu");
        Assert.False(Shown("PauseMenu") || Shown("OptionsMenu"));
        Assert.Equal(1f, Time.timeScale);
        Game.Run("press Menu");
        Assert.True(Shown("PauseMenu"));
        Assert.False(Shown("OptionsMenu"));
        Game.Run("press Continue");

        // A second Pause press resumes, so the button toggles.
        Game.Run("press Pause");
        Assert.Equal(0f, Time.timeScale);
        Game.Run("press Pause");
        Assert.Equal(1f, Time.timeScale);
    }
}
