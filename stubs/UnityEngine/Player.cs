// Stand-in for the Unity engine (not Unity's code): the player's frame loop, scenes, time, input and the application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // The host's side of the loop: it registers scenes, loads one and steps frames.
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static int? pending;
        static float fixedTime;
        public static bool quit;

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => o.active); } }

        public static void AddScene(string name, Action build) { scenes.Add((name, build)); }

        public static int SceneIndex(string name) { return scenes.FindIndex(s => s.name == name); }

        // A prefab: kept out of the scene, to be instantiated.
        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform) Prefab(child.gameObject);
            return go;
        }

        internal static void Request(int index) { pending = index; }

        public static void Load(int index)
        {
            foreach (var o in objects.ToArray()) o.Gone();
            objects.Clear();
            coroutines.Clear();
            Physics.contacts.Clear();
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].name;
            scenes[index].build();
        }

        static IEnumerable<MonoBehaviour> Scripts() { return Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray(); }

        static void Send(string message)
        {
            foreach (var s in Scripts()) if (!s.destroyed) s.Message(message);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add((owner, routine));
        }

        // After the frame that quits the game, there are no more.
        public static void Frame()
        {
            if (quit) return;
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            // Advances by the frame step, not by wall-clock time as in Unity.
            Time.realtimeSinceStartup += dt;
            WWW.Step();
            MonoBehaviour[] fresh;
            // Awake and OnEnable are never sent, unlike Unity, which calls them before Start.
            while ((fresh = Scripts().Where(s => !s.started).ToArray()).Length > 0)
                foreach (var s in fresh) { s.started = true; s.Message("Start"); }

            float end = Time.time + dt * Time.timeScale;
            Time.deltaTime = Time.fixedDeltaTime;
            while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= end)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                Send("FixedUpdate");
                Physics.Step();
            }
            Time.time = end;
            Time.deltaTime = dt * Time.timeScale;
            Send("Update");
            foreach (var c in coroutines.ToArray())
            {
                bool waiting = c.routine.Current is WWW w && !w.isDone;
                if (!c.owner || !waiting && !c.routine.MoveNext()) coroutines.Remove(c);
            }
            foreach (var a in Objects.SelectMany(o => o.components.OfType<Animation>()).ToArray()) a.Step(Time.deltaTime);

            if (!Input.mouseButton && Input.lastButton)
            {
                // Uses the first active camera, not the camera tagged MainCamera, and sends
                // OnMouseUp to whatever is under the cursor on release, whereas Unity sends it to
                // the collider the press began on.
                var cam = Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
                if (cam && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, float.PositiveInfinity))
                    hit.collider.gameObject.SendMessage("OnMouseUp");
            }
            GUI.BeginFrame();
            foreach (var s in Scripts())
            {
                GUI.color = Color.white;
                GUI.matrix = Matrix4x4.identity;
                // Called once per frame, while Unity calls OnGUI several times a frame, once for
                // each GUI event.
                s.Message("OnGUI");
            }
            Input.lastButton = Input.mouseButton;
            Input.lastKeys.Clear();
            Input.lastKeys.UnionWith(Input.keys);
            if (pending.HasValue)
            {
                int index = pending.Value;
                pending = null;
                Load(index);
            }
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Defaults to 30, where Unity's default of -1 means the platform's own rate.
        /// </summary>
        public static int targetFrameRate = 30;
        public static int loadedLevel;
        public static string loadedLevelName = "";
        public static RuntimePlatform platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        // The setting TRAINCRISIS_DATA moves it.
        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("TRAINCRISIS_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TrainCrisis"); }
        }

        public static void LoadLevel(int index) { Player.Request(index); }

        public static void LoadLevel(string name)
        {
            int index = Player.SceneIndex(name);
            if (index < 0) Console.WriteLine("Level '" + name + "' couldn't be loaded: no scene has that name");
            else Player.Request(index);
        }

        public static void Quit() { Console.WriteLine("Application.Quit"); Player.quit = true; }
        /// <summary>
        /// Only prints, while Unity opens the address.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
    }

    public static class Time
    {
        public static float deltaTime, time, realtimeSinceStartup;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 480;
    }

    public enum KeyCode { Escape, Menu, Home }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // Set by the host: positions from the bottom left corner, as Unity's.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButton;
        internal static bool lastButton;
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();

        /// <summary>
        /// The button number is ignored, so every button reads as the one mouseButton flag.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouseButton; }
        public static bool GetMouseButtonDown(int button) { return mouseButton && !lastButton; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
    }
}
