// Plain engine stand-in (not the engine's own code): components that only hold the state the scripts
// in src/ set and read, written from those callers. Nothing is drawn, played or simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        /// <summary>
        /// A trigger is stored as a plain true that nothing clears, so GetBool on its name keeps
        /// returning true; in Unity a trigger is reset once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Always false here, whatever state is named; in Unity it is true when the current state
        /// has that name.
        /// </summary>
        public bool IsName(string name) { return false; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    [System.Serializable]
    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public float length { get; internal set; }
        public float time;
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        private List<AnimationClip> clips = new List<AnimationClip>();
        private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private string playing;
        private float playingUntil;

        public AnimationClip clip;

        /// <summary>Host: adds a clip of this length; the first one becomes the default clip.</summary>
        public AnimationClip AddClip(string name, float length)
        {
            var added = new AnimationClip { name = name, length = length };
            clips.RemoveAll(c => c.name == name);
            clips.Add(added);
            states[name] = new AnimationState { name = name, length = length };
            if (clip == null) clip = added;
            return added;
        }

        public AnimationClip GetClip(string name) { return clips.FirstOrDefault(c => c.name == name); }
        public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState s) ? s : null; } }
        public bool isPlaying { get { return playing != null && Time.time < playingUntil; } }
        public bool IsPlaying(string name) { return isPlaying && playing == name; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name)
        {
            AnimationClip played = GetClip(name);
            if (played == null) return false;
            AnimationState state = this[name];
            if (!IsPlaying(name)) state.time = 0f;
            playing = name;
            // Only an end time is kept: state.time is never advanced and clips do not loop, unlike
            // Unity.
            playingUntil = state.speed == 0f ? float.PositiveInfinity : Time.time + played.length / Mathf.Abs(state.speed);
            return true;
        }

        public void Stop()
        {
            playing = null;
            foreach (AnimationState s in states.Values) s.time = 0f;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float time;
        public bool mute;
        public bool loop;

        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// isPlaying stays true until Stop, even with no clip; in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; time = 0f; }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows;
        public Rendering.LightShadowResolution shadowResolution = Rendering.LightShadowResolution.FromQualitySettings;
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 40f;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f);
        public static Color ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f);
        public static Color ambientGroundColor = new Color(0.047f, 0.043f, 0.035f);
    }

    public class Projector : Behaviour { }

    public class Material : Object
    {
        internal Renderer owner;
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Color color = Color.white;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class Mesh : Object
    {
        internal MeshFilter owner;
        private Vector2[] uvs = new Vector2[0];

        public Mesh() { }

        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        internal Mesh Copy(MeshFilter by) { return new Mesh { name = name + " Instance", uvs = (Vector2[])uvs.Clone(), owner = by }; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Reading mesh gives this filter its own copy of the shared mesh, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.owner != this) sharedMesh = sharedMesh.Copy(this);
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // Reading material gives this renderer its own copy of the shared material, as the engine does.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)", owner = this };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
        public void SetPositions(Vector3[] newPositions)
        {
            System.Array.Copy(newPositions, positions, Mathf.Min(newPositions.Length, positions.Length));
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        private bool playing = true;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class SpringJoint : Component
    {
        public Vector3 connectedAnchor;
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public class Sprite : Object { }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();

        /// <summary>Host: the labels drawn in this frame's OnGUI.</summary>
        public static IReadOnlyList<string> Labels { get { return labels; } }
        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>
        /// Only records the text and ignores the position, where Unity draws the label.
        /// </summary>
        public static void Label(Rect position, string text) { labels.Add(text); }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightShadowResolution { FromQualitySettings = -1, Low, Medium, High, VeryHigh }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>Host: the snapshot last transitioned to.</summary>
        public static AudioMixerSnapshot Current { get; private set; }

        /// <summary>
        /// Switches at once and ignores timeToReach, where Unity blends to the snapshot over that
        /// time.
        /// </summary>
        public void TransitionTo(float timeToReach) { Current = this; }
    }
}
