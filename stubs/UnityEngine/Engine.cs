// Stand-in for the Unity engine: the player loop. The host registers scenes and resources, runs
// frames and holds keys here; the game's scripts never call this class.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this step, unlike Unity, where deltaTime is the
        /// measured length of the last frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int building;
        internal static int activeScene = -1;
        internal static int pendingScene = -1;

        /// <summary>Set by Application.Quit; the host then calls Shutdown.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Drops every object, scene, resource, key and saved value held in memory.</summary>
        public static void Reset()
        {
            objects.Clear(); components.Clear(); destroyQueue.Clear(); coroutines.Clear();
            scenes.Clear(); resources.Clear(); Input.held.Clear(); Physics2D.Reset(); PlayerPrefs.Open(null);
            activeScene = pendingScene = -1; building = 0; QuitRequested = false;
            Time.timeScale = 1f; Time.time = 0f;
        }

        /// <summary>Registers a scene; its build index is the order of registration.</summary>
        public static void AddScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));

        /// <summary>Takes the object and its children out of the scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Component c in go.components) components.Remove(c);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        public static void AddResource(string path, GameObject prefab) => resources[path] = Prefab(prefab);

        public static void HoldKey(KeyCode key, bool down)
        {
            if (down) Input.held.Add(key); else Input.held.Remove(key);
        }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { foreach (GameObject go in objects.ToArray()) if (go.alive) yield return go; }
        }

        /// <summary>One frame: a pending scene load, Start, Update, coroutines, contacts, OnGUI, then
        /// the objects destroyed during the frame go.</summary>
        public static void Frame()
        {
            if (pendingScene >= 0) LoadScene(pendingScene);
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (!c.started && Ready(c)) { c.started = true; Call(c, "Start"); }
            }
            int n = components.Count;
            for (int i = 0; i < n; i++)
                if (components[i].started && Ready(components[i])) Call(components[i], "Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.wait > 0f) co.wait -= Time.deltaTime;
                if (co.wait <= 1e-5f) Step(co);
            }
            coroutines.RemoveAll(co => co.done);
            // Contacts are reported after Update and coroutines in this stub, while Unity runs its
            // physics step and collision messages before Update.
            Physics2D.Contacts();
            for (int i = 0; i < n; i++)
                if (components[i].started && Ready(components[i])) Call(components[i], "OnGUI");
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue)
                {
                    if (o is GameObject go) DestroyNow(new List<GameObject> { go });
                    else if (o is Component c && c.alive) { Call(c, "OnDestroy"); c.destroyed = true; c.gameObject.components.Remove(c); }
                }
            }
        }

        /// <summary>Ends the game as Application.Quit does: OnDestroy everywhere, then PlayerPrefs written.</summary>
        public static void Shutdown()
        {
            DestroyNow(objects.FindAll(o => o.alive && o.transform.parent == null));
            PlayerPrefs.Save();
        }

        static bool Ready(Component c) => c is MonoBehaviour m && m.enabled && c.alive && c.gameObject.activeInHierarchy;

        internal static void LoadScene(int index)
        {
            pendingScene = -1;
            DestroyNow(objects.FindAll(o => o.alive && o.transform.parent == null && !o.keep));
            activeScene = index;
            building++;
            try { scenes[index].Value(); }
            finally { building--; }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Wake(go);
        }

        // OnDestroy runs on every awake component first, so all of them are still reachable.
        static void DestroyNow(List<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots) Collect(root, all);
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray())
                    if (c.awake && !c.destroyed) Call(c, "OnDestroy");
            foreach (GameObject go in all)
            {
                go.destroyed = true;
                StopCoroutines(go);
            }
            foreach (GameObject root in roots) root.transform.SetParent(null, false);
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => !c.alive);
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            if (go.destroyed || all.Contains(go)) return;
            all.Add(go);
            foreach (Transform t in go.transform.children) Collect(t.gameObject, all);
        }

        internal static void Wake(GameObject go)
        {
            if (building > 0 || go.asset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) WakeComponent(c);
            foreach (Transform t in go.transform.children.ToArray()) Wake(t.gameObject);
        }

        internal static void WakeComponent(Component c)
        {
            if (c.awake || !c.alive) return;
            // Only Awake and OnApplicationPause are sent here; this stub never calls OnEnable,
            // which Unity calls right after Awake.
            c.awake = true;
            Call(c, "Awake");
            Call(c, "OnApplicationPause", false);
        }

        internal static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine co in coroutines)
                for (Transform t = co.owner.gameObject.transform; t != null; t = t.parent)
                    if (t.gameObject == (object)go) { co.done = true; break; }
        }

        internal static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
                // Any yielded value other than WaitForSeconds resumes on the next frame, so
                // yielding a Coroutine does not wait for it to finish as it does in Unity.
                co.wait = co.routine.Current is WaitForSeconds w ? w.seconds : 0f;
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogError(e);
            }
        }

        /// <summary>Calls a message method, private ones too; an exception is logged, as in Unity.</summary>
        internal static void Call(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == message && mi.GetParameters().Length == args.Length) { m = mi; break; }
                messages[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }
}
