// Plain engine stand-in (not the engine's own code): the frame loop, messages, coroutines,
// invokes, destroys and scene loads, with the serializer's defaults and Instantiate's copies.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static readonly List<(string name, System.Action build)> scenes = new List<(string, System.Action)>();
        internal static readonly List<System.Exception> errors = new List<System.Exception>();
        internal static bool building, quitting, inEndOfFrame;
        internal static int frame, sceneIndex = -1;
        private static object pendingScene;
        private static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<System.Action> events = new List<System.Action>();
        private static readonly Dictionary<(System.Type, string, bool), MethodInfo> methods = new Dictionary<(System.Type, string, bool), MethodInfo>();
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

        internal static void Reset()
        {
            foreach (GameObject go in roots.ToList()) DestroyNow(go, false);
            roots.Clear(); kept.Clear(); events.Clear(); pendingDestroys.Clear(); invokes.Clear(); coroutines.Clear(); errors.Clear();
            pendingScene = null; quitting = false; building = false; inEndOfFrame = false; frame = 0; sceneIndex = -1;
            Time.Reset(); Input.Reset();
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }
        internal static void KeepOnLoad(GameObject go) { kept.Add(go); }
        internal static bool IsLive(GameObject go) { return !go.destroyed && roots.Contains(go.transform.root.gameObject); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject go in roots.ToList()) Walk(go, all);
            return all;
        }
        private static void Walk(GameObject go, List<GameObject> all)
        {
            if (go.destroyed) return;
            all.Add(go);
            foreach (Transform child in go.transform.children.ToList()) Walk(child.gameObject, all);
        }
        private static List<GameObject> Subtree(GameObject go) { var all = new List<GameObject>(); Walk(go, all); return all; }

        internal static void Report(System.Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            errors.Add(e);
            // Exceptions go to standard error and into the errors list, not to Unity's console.
            System.Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // Messages

        internal static MethodInfo FindMethod(System.Type type, string name, bool allowArgument = false)
        {
            if (methods.TryGetValue((type, name, allowArgument), out MethodInfo found)) return found;
            for (System.Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Instance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0)
                    ?? (allowArgument ? t.GetMethods(Instance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1) : null);
            methods[(type, name, allowArgument)] = found;
            return found;
        }

        internal static void Call(Component c, string name, object argument = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name, true);
            if (m == null || c.destroyed) return;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            }
            catch (System.Exception e) { Report(e); }
        }

        internal static void SendToAll(string name, object argument)
        {
            foreach (GameObject g in LiveObjects().ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (mb.awoken) Call(mb, name, argument);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void Arrive(GameObject go)
        {
            if (building || !IsLive(go)) return;
            foreach (GameObject g in Subtree(go).Where(g => g.activeInHierarchy))
                foreach (Component c in g.components.ToList()) Wake(c);
        }

        internal static void Deactivate(GameObject go)
        {
            var stack = new Stack<GameObject>();
            stack.Push(go);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    foreach (Coroutine co in mb.coroutines.ToList()) co.Stop();
                    if (mb.awoken && mb.enabled && !building) Call(mb, "OnDisable");
                }
                foreach (Transform child in g.transform.children)
                    if (child.gameObject.activeSelf) stack.Push(child.gameObject);
            }
        }

        private static List<MonoBehaviour> Running()
        {
            return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Broadcast(string name, bool startedOnly = true)
        {
            foreach (MonoBehaviour mb in Running())
                if (mb.enabled && mb.awoken && (mb.started || !startedOnly) && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Call(mb, name);
        }

        // Frames

        internal static void Frame()
        {
            frame++;
            Time.Advance();
            foreach (MonoBehaviour mb in Running())
                if (mb.enabled && mb.awoken && !mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            while (Time.TakeFixedStep())
            {
                Broadcast("FixedUpdate");
                Physics.Step();
                Time.inFixedStep = false;
            }
            foreach (System.Action e in events.ToList())
            {
                events.Remove(e);
                try { e(); }
                catch (System.Exception ex) { Report(ex); }
            }
            Broadcast("Update");
            ResumeCoroutines(false);
            RunInvokes();
            Advertisements.Advertisement.Tick();
            Broadcast("LateUpdate");
            // Destroys are carried out after the updates and before drawing.
            foreach (var d in pendingDestroys.Where(d => d.due <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.obj, true);
            }
            foreach (Renderer r in LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Renderer>()).ToList())
                if (r.enabled) r.gameObject.SendMessage("OnWillRenderObject");
            GUI.labels.Clear();
            Broadcast("OnGUI");
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            if (pendingScene != null) LoadNow(pendingScene);
            Input.EndFrame();
        }

        // Scenes

        internal static void LoadScene(object scene) { pendingScene = scene; }

        internal static void LoadNow(object scene)
        {
            pendingScene = null;
            int index = scene is int i ? i : scenes.FindIndex(s => s.name == (string)scene);
            if (index < 0 || index >= scenes.Count) throw new System.ArgumentException("Scene " + scene + " is not registered");
            foreach (GameObject go in roots.Where(g => !kept.Contains(g)).ToList()) DestroyNow(go, true);
            pendingDestroys.RemoveAll(d => d.obj.destroyed);
            sceneIndex = index;
            Time.timeSinceLevelLoad = 0f;
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (GameObject g in LiveObjects().Where(g => g.activeInHierarchy).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.awoken) Wake(mb);
        }

        // Destroys

        internal static void Destroy(Object obj, float t) { pendingDestroys.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go);
                if (messages && IsLive(go))
                    foreach (GameObject g in all)
                        foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                        {
                            if (mb.awoken && mb.enabled && g.activeInHierarchy) Call(mb, "OnDisable");
                            if (mb.awoken) Call(mb, "OnDestroy");
                        }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) Forget(c);
                    g.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                kept.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (messages && c is MonoBehaviour mb && mb.awoken && IsLive(c.gameObject))
                {
                    if (mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                foreach (Coroutine co in mb.coroutines.ToList()) co.Stop();
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        // Invokes

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => ReferenceEquals(i.owner, owner) && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.due += inv.repeat;
                else invokes.Remove(inv);
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method);
                if (m == null) { Debug.Log("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { m.Invoke(inv.owner, null); }
                catch (System.Exception e) { Report(e); }
            }
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { Report(e); co.Stop(); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.Stop(); return; }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.waiting = yielded;
                co.readyFrame = frame + 1;
                if (yielded is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                else if (yielded is WaitForSecondsRealtime r) co.resumeTime = Time.realtimeSinceStartup + r.seconds;
                else if (yielded is WaitForEndOfFrame) co.readyFrame = inEndOfFrame ? frame + 1 : frame;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.waiting is WaitForEndOfFrame != endOfFrame || frame < co.readyFrame) return false;
            switch (co.waiting)
            {
                case WaitForSeconds _: return Time.time >= co.resumeTime;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= co.resumeTime;
                case WaitUntil u: return u.predicate();
                case WaitWhile w: return !w.predicate();
                case Coroutine other: return other.done;
                // A WaitForFixedUpdate falls to this case, so it resumes in the coroutine pass
                // after Update, while Unity resumes it after FixedUpdate.
                default: return true;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (System.Exception e) { Report(e); co.Stop(); continue; }
                if (ready) Step(co);
            }
        }
    }

    internal static class Serializer
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool Serialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly;
        }

        private static bool PlainSerializable(System.Type t)
        {
            return t.IsDefined(typeof(System.SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(System.Delegate).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(int).Assembly;
        }

        private static IEnumerable<FieldInfo> Fields(System.Type type, System.Type stop)
        {
            for (System.Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Instance)) yield return f;
        }

        internal static void Defaults(Component c)
        {
            if (c is MonoBehaviour) Fill(c, typeof(MonoBehaviour), 0);
        }

        private static void Fill(object target, System.Type stop, int depth)
        {
            // Nesting stops after seven levels here, while Unity's serializer goes down ten
            // levels.
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(target.GetType(), stop).Where(Serialized))
            {
                object value = f.GetValue(target);
                System.Type t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = System.Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = System.Activator.CreateInstance(t);
                    else if (PlainSerializable(t) && !t.IsAbstract && t.GetConstructor(System.Type.EmptyTypes) != null) value = System.Activator.CreateInstance(t);
                    else continue;
                }
                if (PlainSerializable(t)) Fill(value, null, depth + 1);
                else if (value is System.Array a && PlainSerializable(t.GetElementType()))
                    for (int i = 0; i < a.Length; i++)
                    {
                        object element = a.GetValue(i) ?? (t.GetElementType().IsValueType ? null : System.Activator.CreateInstance(t.GetElementType()));
                        if (element == null) continue;
                        Fill(element, null, depth + 1);
                        a.SetValue(element, i);
                    }
                f.SetValue(target, value);
            }
        }

        internal static IEnumerable<FieldInfo> CopiedFields(System.Type type)
        {
            bool stub = type.Assembly == typeof(Object).Assembly;
            for (System.Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Instance))
                    if ((stub || t.Assembly == typeof(Object).Assembly ? !f.IsInitOnly : Serialized(f)) && !f.IsStatic) yield return f;
            if (typeof(Behaviour).IsAssignableFrom(type))
                yield return typeof(Behaviour).GetField("isEnabled", Instance);
        }

        internal static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 6) return value;
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Events.UnityEventBase e) return e.Copy(map);
            if (value is string || value.GetType().IsValueType && !PlainSerializable(value.GetType())) return value;
            if (value is System.Array a)
            {
                var copy = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)System.Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map, depth + 1));
                return copy;
            }
            // A dictionary's entries are carried over to the copy here, while Unity's serializer
            // does not save dictionaries, so in Unity a clone keeps only what its own initializers
            // gave it.
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)System.Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in dict) copy[entry.Key] = Remap(entry.Value, map, depth + 1);
                return copy;
            }
            if (PlainSerializable(value.GetType()))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
                foreach (FieldInfo f in Fields(value.GetType(), null)) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }

    internal static class Cloner
    {
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CloneTree(source, null, map, pairs);
            foreach (var (from, to) in pairs)
                foreach (FieldInfo f in Serializer.CopiedFields(from.GetType()))
                    f.SetValue(to, Serializer.Remap(f.GetValue(from), map, 0));
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag, layer = source.layer };
            Runtime.RemoveRoot(go);
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            if (from is RectTransform rf) ((RectTransform)to).sizeDelta = rf.sizeDelta;
            if (parent != null) { to.parentTransform = parent; parent.children.Add(to); }
            else Runtime.AddRoot(go);
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var made = (Component)System.Activator.CreateInstance(c.GetType(), true);
                made.gameObject = go;
                go.components.Add(made);
                map[c] = made;
                pairs.Add((c, made));
            }
            foreach (Transform child in source.transform.children.ToList())
                if (!child.destroyed) CloneTree(child.gameObject, to, map, pairs);
            return go;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitUntil : YieldInstruction { internal System.Func<bool> predicate; public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; } }
    public sealed class WaitWhile : YieldInstruction { internal System.Func<bool> predicate; public WaitWhile(System.Func<bool> predicate) { this.predicate = predicate; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal int readyFrame;
        internal float resumeTime;
        internal bool done;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            Runtime.coroutines.Remove(this);
        }
    }
}
