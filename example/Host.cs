// The example host: plays the Unity engine's part. It boots the scenes on the engine stand-in, runs
// frames, holds keys, presses the buttons a player would press and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Entries whose object was destroyed stay in the list; the lookups test the object first, and
    /// a destroyed object tests false.
    /// </summary>
    readonly List<(GameObject button, Action<bool> action)> buttons = new List<(GameObject, Action<bool>)>();
    /// <summary>
    /// The changed callback runs after the host has written the slider's new value.
    /// </summary>
    readonly List<(GameObject slider, Action changed)> sliders = new List<(GameObject, Action)>();
    public TextWriter Out = Console.Out;
    /// <summary>
    /// Counts every frame Frames has run, including the one in the constructor; Screen prints it.
    /// </summary>
    public int Frame { get; private set; }
    public bool Ended { get; private set; }

    /// <summary>Loads the saved values from prefsPath and shows the menu scene.</summary>
    public Host(string prefsPath, int? seed = null)
    {
        Engine.Reset();
        PlayerPrefs.Open(prefsPath);
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        // The scenes must be registered before LoadScene(0) can build the menu.
        Scenes.Register(this);
        SceneManager.LoadScene(0);
        // The menu gets one frame before the first command is taken.
        Frames(1);
    }

    public void AddButton(GameObject go, Action<bool> action) => buttons.Add((go, action));
    public void AddSlider(GameObject go, Action changed) => sliders.Add((go, changed));

    public void Frames(int count)
    {
        // Stops early once the game has ended, so the remaining frames of a long wait are skipped.
        for (int i = 0; i < count && !Ended; i++)
        {
            Engine.Frame();
            Frame++;
            // Game code that asks to quit during a frame ends the host right after that frame.
            if (Engine.QuitRequested) Quit();
        }
    }

    /// <summary>Ends the game as Application.Quit does, so every component saves.</summary>
    public void Quit()
    {
        // Run's quit command, Frames and a final Run("quit") can all reach this, so the guard
        // makes Shutdown run at most once.
        if (Ended) return;
        Ended = true;
        Engine.Shutdown();
    }

    /// <summary>A button that is on the screen now (its object active), or an error.</summary>
    void Button(string name, bool down)
    {
        // A match needs a live object with that exact name that is active in the hierarchy; the
        // first such registration wins.
        var found = buttons.FirstOrDefault(b => b.button && b.button.name == name && b.button.activeInHierarchy);
        // With no match, FirstOrDefault gives the default tuple, whose action is null.
        if (found.action == null) throw new ArgumentException("no button on the screen named " + name);
        found.action(down);
    }

    /// <summary>
    /// Searches only the direct children of a list's content object and skips inactive ones, such
    /// as the shop's hidden template.
    /// </summary>
    static GameObject Item(GameObject content, string name)
    {
        foreach (Transform t in content.transform)
            if (t.gameObject.name == name && t.gameObject.activeInHierarchy) return t.gameObject;
        throw new ArgumentException("no listed item named " + name);
    }

    /// <summary>
    /// Only the game scene builds the ship. In the menu this throws, and Program prints the
    /// message.
    /// </summary>
    static GameObject Player => GameObject.Find("Player") ?? throw new ArgumentException("no game is running");

    /// <summary>Runs one command line; see README for the commands.</summary>
    public void Run(string line)
    {
        line = line.Trim();
        // Blank lines and #-comments do nothing, and no command runs after the game has ended.
        if (line.Length == 0 || line.StartsWith("#") || Ended) return;
        int space = line.IndexOf(' ');
        string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        // The argument keeps its inner spaces, so "slider SoundSlider 0.5" gives the verb "slider"
        // and the argument "SoundSlider 0.5".
        string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        switch (verb)
        {
            case "frames": Frames(int.Parse(arg, CultureInfo.InvariantCulture)); break;
            // Seconds become a whole frame count through Engine.FrameTime; Math.Round sends exact
            // halves to the even number.
            case "seconds": Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Engine.FrameTime)); break;
            // W, A, S or D holds a key; any other name holds a button, whose action gets true, and
            // release later sends false.
            case "hold": Hold(arg, true); break;
            case "release": Hold(arg, false); break;
            // Sends only a press, never a release.
            case "press": Button(arg, true); break;
            case "research":
                GlobalWorld map = Player.GetComponent<GlobalWorld>();
                GameObject level = Item(map.UIBgContent, arg);
                // An inactive "res" child is read as a level that is already researched, and the
                // command is refused.
                if (!level.transform.Find("res").gameObject.activeSelf) throw new ArgumentException("level " + arg + " is researched already");
                map.Research(level);
                break;
            case "go":
                GlobalWorld world = Player.GetComponent<GlobalWorld>();
                world.GoToTheNewLevel(Item(world.UIBgContent, arg));
                break;
            case "buy":
                Shop shop = Player.GetComponent<Shop>();
                // Shop.UpdateUI names each item after the upgrade's first name, and Buy reads it
                // back, so "buy X" uses that name.
                shop.Buy(Item(shop.UIShopContent, arg));
                break;
            case "slider":
                // The value follows the last space: "SoundSlider 0.5" gives the name "SoundSlider"
                // and the value 0.5.
                int cut = arg.LastIndexOf(' ');
                if (cut < 0) throw new ArgumentException("slider takes a name and a value");
                string name = arg.Substring(0, cut);
                var found = sliders.FirstOrDefault(s => s.slider && s.slider.name == name && s.slider.activeInHierarchy);
                if (found.changed == null) throw new ArgumentException("no slider on the screen named " + name);
                // The value is written before the callback runs, so the callback sees the new
                // value, as it would after a drag.
                found.slider.GetComponent<Slider>().value = float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture);
                found.changed();
                break;
            // Prints only; like frames and seconds, it adds no frame.
            case "screen": Out.Write(Screen()); break;
            // The trailing frame does nothing after this, because Ended stops Frames.
            case "quit": Application.Quit(); Quit(); break;
            default: throw new ArgumentException("unknown command " + verb);
        }
        // A click is handled within a frame, so what it destroys is gone at the frame's end.
        if (verb != "frames" && verb != "seconds" && verb != "screen" && !IsKey(arg)) Frames(1);
    }

    static bool IsKey(string name) => name.Length == 1 && "WASD".Contains(char.ToUpperInvariant(name[0]));

    void Hold(string name, bool down)
    {
        // Enum.Parse turns "W" into KeyCode.W; the upper-case step lets "w" work too.
        if (IsKey(name))
            Engine.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), name.ToUpperInvariant()), down);
        else Button(name, down);
    }

    /// <summary>
    /// Recurses up to the root and joins the names, for example "Canvas/HUD/Orbs".
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

    /// <summary>Every active text with its path, the bars, the sliders, the music and a map
    /// around the ship.</summary>
    public string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen: {0}, frame {1}, time x{2} ---", SceneManager.GetActiveScene().name, Frame, Time.timeScale));
        // Objects are printed in Engine.SceneObjects order. Inactive objects, and objects under an
        // inactive parent, are skipped.
        foreach (GameObject go in Engine.SceneObjects)
        {
            if (!go.activeInHierarchy) continue;
            // Looks for TextMeshPro text first, then the older UI Text.
            string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text;
            // Newlines become " | " and a trailing separator is cut, so "a\nb\n" prints "a | b".
            if (!string.IsNullOrEmpty(text)) sb.AppendLine(Path(go.transform) + ": " + text.Replace("\n", " | ").TrimEnd(' ', '|'));
            // Each Image prints as a fill percentage; a fillAmount of 0.42 prints "[42%]".
            if (go.GetComponent<Image>() is Image bar) sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: [{1:0}%]", Path(go.transform), bar.fillAmount * 100f));
            if (go.GetComponent<Slider>() is Slider slider) sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: <{1:0.00}>", Path(go.transform), slider.value));
        }
        GameObject musicObj = GameObject.Find("MusicObj");
        AudioSource music = musicObj ? musicObj.GetComponent<AudioSource>() : null;
        // The music line appears only when a MusicObj is active and has a clip.
        if (music != null && music.clip != null)
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "music: {0}, {1}, volume {2:0.00}", music.clip.name, music.isPlaying ? "playing" : "paused", music.volume));
        // The map is drawn only while the ship exists.
        if (GameObject.Find("Player")) sb.Append(Map());
        return sb.ToString();
    }

    /// <summary>
    /// Both sizes are odd so the ship sits in the middle, with 12 cells on each side across and 5
    /// above and below.
    /// </summary>
    const int MapWidth = 25, MapHeight = 11;

    static string Map()
    {
        var cells = new Dictionary<(int, int), char>();
        Vector2 ship = GameObject.Find("Player").transform.position;
        (int, int) Cell(Vector3 p) => ((int)Math.Round(p.x * 2f), (int)Math.Round(p.y * 2f));
        foreach (GameObject go in Engine.SceneObjects)
        {
            if (!go.activeInHierarchy) continue;
            char c = '\0';
            // An object counts as a block only if its name is in Blocks and it has a
            // TheMiningBlock; with no match the default tuple's name is null.
            var block = Scenes.Blocks.FirstOrDefault(b => b.name == go.name);
            if (block.name != null && go.GetComponent<TheMiningBlock>()) c = block.letter;
            else if (go.name == "TopLine" || go.name == "LeftLine" || go.name == "RightLine" || go.name == "The-Ending") c = '#';
            else if (go.tag == "droppedObj") c = '*';
            else if (go.GetComponent<WorkingGenerator>()) c = go.name == "The Black Hole!" ? 'O' : 'Q';
            // The first object found in a cell keeps it; later ones in the same cell are not
            // drawn.
            if (c != '\0' && !cells.ContainsKey(Cell(go.transform.position))) cells[Cell(go.transform.position)] = c;
        }
        // The drill and then the ship are written last, so they cover anything else, and the ship
        // wins a shared cell.
        cells[Cell(GameObject.Find("Player").GetComponent<PlayerMove>().MyDrill.transform.position)] = '>';
        cells[Cell(ship)] = '@';
        var sb = new StringBuilder("map: @ ship, > drill, * drop, # bedrock, Q quantum generator, O black hole;");
        foreach (var b in Scenes.Blocks) sb.Append(' ').Append(b.letter).Append(' ').Append(b.name);
        sb.AppendLine();
        var (cx, cy) = Cell(ship);
        // Rows run from the top down, y from cy+5 to cy-5, so up on the map is up in the world;
        // empty cells show '.'.
        for (int y = cy + MapHeight / 2; y >= cy - MapHeight / 2; y--)
        {
            for (int x = cx - MapWidth / 2; x <= cx + MapWidth / 2; x++)
                sb.Append(cells.TryGetValue((x, y), out char c) ? c : '.');
            sb.AppendLine();
        }
        return sb.ToString();
    }
}
