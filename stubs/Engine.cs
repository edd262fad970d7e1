// Plain engine stand-in (not the engine's own code): time, input, prefs, resources, the
// application, scenes, events, and the Host class that example/ and tests use to register scenes,
// run frames and feed input.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Registers a scene by name; its build index is the order of registration.</summary>
        public static void AddScene(string name, System.Action build) { Runtime.scenes.Add((name, build)); }

        /// <summary>Destroys every object and clears time, input and pending work; prefs move to dataPath.</summary>
        public static void Reset(string dataPath = null)
        {
            Runtime.Reset();
            Advertisements.Advertisement.Reset();
            Physics.Reset();
            if (dataPath != null) Application.dataFolder = dataPath;
            PlayerPrefs.Reload();
        }

        /// <summary>Loads a scene (by name, else scene 0) and sends OnApplicationFocus(true).</summary>
        public static void Start(string scene = null)
        {
            Runtime.LoadNow(scene ?? (object)0);
            Runtime.SendToAll("OnApplicationFocus", true);
        }

        public static void Frame() { if (!Runtime.quitting) Runtime.Frame(); }
        public static void Frames(int count) { for (int i = 0; i < count && !Runtime.quitting; i++) Runtime.Frame(); }
        public static bool Quitting { get { return Runtime.quitting; } }
        public static IReadOnlyList<System.Exception> Errors { get { return Runtime.errors; } }
        public static IEnumerable<GameObject> Objects { get { return Runtime.LiveObjects(); } }

        /// <summary>An object outside the scene that fields hand to Instantiate; it gets no messages.</summary>
        public static GameObject Template(string name)
        {
            var go = new GameObject(name);
            Runtime.RemoveRoot(go);
            return go;
        }

        /// <summary>A UI event (click, drag, slider): handled in the next frame, after Start and before Update.</summary>
        public static void Event(System.Action uiEvent) { Runtime.events.Add(uiEvent); }

        public static void PressButton(string name) { Input.buttonsDown.Add(name); }
        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }
        public static void HoldAxis(string name, float value) { Input.axes[name] = value; }
        public static void Touch(params Touch[] touches) { Input.touchList = touches; }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame advances by a fixed 1/60 s. So unscaledDeltaTime, unscaledTime and
        /// realtimeSinceStartup count simulated frames, not the real elapsed time Unity measures,
        /// and deltaTime is that step times timeScale.
        /// </summary>
        private const float frameTime = 1f / 60f;
        private static float fixedTime, scaledDelta;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get { return frameTime; } }

        internal static void Reset() { time = unscaledTime = timeSinceLevelLoad = fixedTime = scaledDelta = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; }

        internal static void Advance()
        {
            scaledDelta = frameTime * timeScale;
            time += scaledDelta;
            unscaledTime += frameTime;
            timeSinceLevelLoad += scaledDelta;
        }

        internal static bool TakeFixedStep()
        {
            if (timeScale <= 0f || fixedTime + fixedDeltaTime > time + 1e-5f) return false;
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }
    }

    /// <summary>
    /// Only four keys exist, numbered 0 to 3, unlike Unity's KeyCode, where Escape is 27, Space 32
    /// and Return 13. Casts between ints and keys therefore do not match Unity's.
    /// </summary>
    public enum KeyCode { None, Escape, Space, Return }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only position and phase are kept here; Unity's Touch also carries fingerId, deltaPosition,
    /// tapCount and more.
    /// </summary>
    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly HashSet<string> buttonsDown = new HashSet<string>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touchList = new Touch[0];

        internal static void Reset() { buttonsDown.Clear(); keysDown.Clear(); axes.Clear(); touchList = new Touch[0]; }
        internal static void EndFrame() { buttonsDown.Clear(); keysDown.Clear(); touchList = new Touch[0]; }

        /// <summary>
        /// A button or axis name that was never fed in gives false or 0 here, whereas Unity throws
        /// an ArgumentException for names not set up in its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static float GetAxisRaw(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static string[] GetJoystickNames() { return new string[0]; }
        public static void ResetInputAxes() { buttonsDown.Clear(); keysDown.Clear(); axes.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 in this stub and never follows a real window.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    public static class Application
    {
        internal static string dataFolder = Path.Combine(System.AppContext.BaseDirectory, "data");

        public static int targetFrameRate = -1;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } }

        public static void Quit()
        {
            if (Runtime.quitting) return;
            Runtime.SendToAll("OnApplicationQuit", null);
            Runtime.quitting = true;
        }

        // A renderer is not rebuilt: the screenshot is a blank 1x1 image.
        public static void CaptureScreenshot(string filename)
        {
            byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), png);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
                    }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static void Save()
        {
            System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "\t" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n")));
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// In this stub each Set call rewrites the whole prefs file at once, while Unity keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (System.IO.File.Exists(file + ".xml") || System.IO.File.Exists(file + ".txt"))
                asset = new TextAsset { name = name, text = System.IO.File.ReadAllText(System.IO.File.Exists(file + ".xml") ? file + ".xml" : file + ".txt") };
            else if (System.IO.File.Exists(file + ".mat"))
                asset = new Material { name = name };
            else if (System.IO.File.Exists(file + ".prefab"))
            {
                // A prefab placeholder lists one child a line, each holding an empty mesh of its name.
                GameObject template = Host.Template(name);
                foreach (string line in System.IO.File.ReadAllLines(file + ".prefab").Where(l => l.Trim() != ""))
                {
                    var child = new GameObject(line.Trim());
                    child.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = line.Trim() };
                    child.transform.SetParent(template.transform, false);
                }
                asset = template;
            }
            if (asset != null) loaded[path] = asset;
            return asset;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Runtime.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Runtime.LoadScene(sceneBuildIndex); }
        public static Scene GetActiveScene()
        {
            int i = Runtime.sceneIndex;
            return new Scene { name = i >= 0 ? Runtime.scenes[i].name : "", buildIndex = i };
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(Dictionary<Object, Object> map);
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }

        /// <summary>
        /// The copy carries over listeners added with AddListener, so a cloned object's event calls
        /// the same delegates. In Unity such runtime listeners are not serialized, and an
        /// instantiated copy starts without them.
        /// </summary>
        internal override UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType(), true);
            copy.listeners.AddRange(listeners);
            return copy;
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg0); }

        internal override UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent<T0>)System.Activator.CreateInstance(GetType(), true);
            copy.listeners.AddRange(listeners);
            return copy;
        }
    }
}
