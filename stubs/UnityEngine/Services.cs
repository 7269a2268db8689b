// Stand-in for the Unity engine: saved values, scenes, the application, resources and the ad
// service (not rebuilt: it only writes which placement it was asked to show).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        /// <summary>Set by the host: the file the values are read from and written to.</summary>
        public static void Open(string file)
        {
            path = file;
            values.Clear();
            if (file == null || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }

        public static void Save()
        {
            if (path == null) return;
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(path, lines);
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out string v) && v.StartsWith("i") ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            values.TryGetValue(key, out string v) && v.StartsWith("f") ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) { values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Application
    {
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.resources.TryGetValue(path, out GameObject go) ? go : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>Loads happen at the start of the next frame: every object not kept by
    /// DontDestroyOnLoad is destroyed, then the scene is built and woken.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene
        {
            buildIndex = Engine.activeScene,
            name = Engine.activeScene >= 0 ? Engine.scenes[Engine.activeScene].Key : string.Empty
        };

        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }

        public static void LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = Engine.scenes.FindIndex(s => s.Key == sceneName);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId) { System.Console.WriteLine("[ad] " + placementId); }
    }
}
