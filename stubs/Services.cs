// Plain stand-ins for outside services (not the services' own code), written from the callers in
// src/: the phone's ads service, whose ads play for a few frames and then report Finished, and
// Android's Java bridge, whose share activity prints what it would share on standard output.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private const int AdFrames = 3;
        private static bool initialized;
        private static readonly List<(System.Action<ShowResult> callback, ShowResult result, int frame)> pending =
            new List<(System.Action<ShowResult>, ShowResult, int)>();

        public static bool isShowing { get; private set; }

        /// <summary>
        /// Both arguments are ignored, and any call marks the service ready.
        /// </summary>
        public static void Initialize(string gameId, bool testMode) { initialized = true; }
        /// <summary>
        /// The placement id is ignored, so every placement counts as ready once initialized and
        /// while no ad is showing, while the real service reports readiness per placement.
        /// </summary>
        public static bool IsReady(string placementId) { return initialized && !isShowing; }

        public static void Show(string placementId, ShowOptions options)
        {
            System.Action<ShowResult> callback = options == null ? null : options.resultCallback;
            if (!IsReady(placementId)) { pending.Add((callback, ShowResult.Failed, Runtime.frame + 1)); return; }
            isShowing = true;
            // Every shown ad ends as Finished after three frames, and this stub never reports
            // Skipped.
            pending.Add((callback, ShowResult.Finished, Runtime.frame + AdFrames));
        }

        internal static void Tick()
        {
            foreach (var p in pending.Where(p => p.frame <= Runtime.frame).ToList())
            {
                pending.Remove(p);
                if (p.result == ShowResult.Finished) isShowing = false;
                try { if (p.callback != null) p.callback(p.result); }
                catch (System.Exception e) { Runtime.Report(e); }
            }
        }

        internal static void Reset() { initialized = false; isShowing = false; pending.Clear(); }
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private const string Intent = "android.content.Intent";
        internal readonly string className;
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The constructor arguments are ignored, and no Java object is made.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity" && className == "android.app.Activity") Share(args[0] as AndroidJavaObject);
            else Call<object>(methodName, args);
        }

        // Setters keep what they set; the builder methods of an Intent return the Intent.
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "putExtra" && args.Length == 2) values[(string)args[0]] = args[1];
            else if (methodName.StartsWith("set") && methodName.Length > 3 && args.Length == 1)
                values[char.ToLowerInvariant(methodName[3]) + methodName.Substring(4)] = args[0];
            return this is T self && typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? self : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            if (className == Intent && fieldName.StartsWith("ACTION_"))
                return (T)(object)("android.intent.action." + fieldName.Substring(7));
            if (className == Intent && fieldName.StartsWith("EXTRA_"))
                return (T)(object)("android.intent.extra." + fieldName.Substring(6));
            // Any other static field gives the default value rather than being read through the
            // Java bridge.
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.net.Uri" && methodName == "parse")
            {
                var uri = new AndroidJavaObject(className);
                uri.values["uri"] = args[0];
                return (T)(object)uri;
            }
            if (className == Intent && methodName == "createChooser")
            {
                var chooser = new AndroidJavaObject(Intent);
                chooser.values["action"] = "android.intent.action.CHOOSER";
                chooser.values["android.intent.extra.INTENT"] = args[0];
                chooser.values["android.intent.extra.TITLE"] = args[1];
                return (T)(object)chooser;
            }
            return default(T);
        }

        private object Value(string key) { return values.TryGetValue(key, out object v) ? v : null; }

        private static void Share(AndroidJavaObject intent)
        {
            if (intent != null && intent.Value("android.intent.extra.INTENT") is AndroidJavaObject target) intent = target;
            if (intent == null) return;
            object file = intent.Value("android.intent.extra.STREAM");
            if (file is AndroidJavaObject uri) file = uri.Value("uri");
            System.Console.WriteLine("Share: text=" + intent.Value("android.intent.extra.TEXT") + " type=" + intent.Value("type") + " file=" + file);
            // The share sheet takes the focus from the game until it closes, a frame later.
            Runtime.SendToAll("OnApplicationFocus", false);
            Host.Event(() => Runtime.SendToAll("OnApplicationFocus", true));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
