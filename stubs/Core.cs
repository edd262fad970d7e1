// Plain engine stand-in (not the engine's own code): objects, components, game objects and
// transforms, written from what the scripts in src/ call. See README.md.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// The type appears by its short name here, as in "Player (GameObject)", while Unity puts
        /// the full name with its namespace in the parentheses, as in "Player
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Runtime.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go) Runtime.KeepOnLoad(go.transform.root.gameObject);
        }

        public static T Instantiate<T>(T original) where T : Object { return Copy(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Copy(original, parent, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Copy(original, null, true, (position, rotation));
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Copy(original, parent, true, (position, rotation));
        }

        private static T Copy<T>(T original, Transform parent, bool placed, (Vector3, Quaternion)? pose) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.Clone(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (pose.HasValue) { copy.transform.position = pose.Value.Item1; copy.transform.rotation = pose.Value.Item2; }
            Runtime.Arrive(copy);
            return original is Component ? (T)map[original] : copy as T;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Runtime.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && Runtime.IsLive(gameObject) && gameObject.activeInHierarchy && mb.awoken)
                    Runtime.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var method = Runtime.FindMethod(GetType(), methodName);
            return Runtime.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.root == routine).ToList()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Runtime.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Runtime.IsInvoking(this, methodName); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        /// <summary>
        /// This stub accepts any string as a tag and compares it as plain text, unlike Unity, which
        /// throws when a tag missing from the project's tag list is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Runtime.AddRoot(this);
        }

        internal void UseRectTransform()
        {
            if (transform is RectTransform) return;
            var rect = new RectTransform { gameObject = this };
            rect.localPosition = transform.localPosition; rect.localRotation = transform.localRotation; rect.localScale = transform.localScale;
            Transform parent = transform.parent;
            foreach (Transform child in transform.children.ToList()) child.SetParent(rect, false);
            components[components.IndexOf(transform)] = rect;
            if (parent != null) { int i = parent.children.IndexOf(transform); parent.children[i] = rect; rect.parentTransform = parent; }
            transform = rect;
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy && Runtime.IsLive(this))
            {
                if (value) Runtime.Arrive(this);
                else Runtime.Deactivate(this);
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(System.Type type)
        {
            if (type == typeof(RectTransform)) { UseRectTransform(); return transform; }
            var c = (Component)System.Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serializer.Defaults(c);
            components.Add(c);
            if (Runtime.IsLive(this) && !Runtime.building && activeInHierarchy) Runtime.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(System.Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }
        private static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, found, includeInactive);
        }
        /// <summary>
        /// This stub searches parents whether or not they are active, while Unity's overload
        /// without includeInactive skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) Runtime.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform found = go.transform.Find(string.Join("/", parts.Skip(1)));
                if (found != null) return found.gameObject;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Runtime.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parentTransform == null ? Runtime.RootIndex(gameObject) : parentTransform.children.IndexOf(this); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Runtime.RemoveRoot(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Runtime.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                if (newParent != null) localScale = Div(scale, newParent.lossyScale);
                else localScale = scale;
            }
        }

        private static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        /// <summary>
        /// Scales multiply axis by axis up the chain, and rotation plays no part. So under a
        /// rotated parent that is not uniformly scaled, this differs from Unity, which derives
        /// lossyScale from the world matrix.
        /// </summary>
        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Mul(parentTransform.lossyScale, localScale); } }
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Mul(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (current == null) return null;
            }
            return current;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// Here the anchored position is simply the x and y of localPosition. Unity measures it
        /// from the anchor reference point, so values differ whenever that point is away from the
        /// parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute { }
    /// <summary>
    /// These attributes drop their constructor arguments, while Unity keeps the header text and the
    /// range limits in the readonly fields header, min and max.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class RangeAttribute : System.Attribute { public RangeAttribute(float min, float max) { } }
}
