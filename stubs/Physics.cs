// Part of the plain engine stand-in, written from the callers in src/, not the engine's own code:
// colliders as world-space axis-aligned boxes, rigidbodies that move by their velocity, trigger and
// collision messages, and ray, sphere and line casts. Nothing is pushed apart; a falling body
// only comes to rest on the top of a solid box under it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        private static int counter;
        internal readonly int id = ++counter;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The collider as a world-space axis-aligned box.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // The box's three half-axes, scaled and turned by the transform, enclosed in an axis-aligned box.
        internal override Bounds WorldBounds()
        {
            Vector3 e = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
            Quaternion r = transform.rotation;
            Vector3 ext = Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
            return new Bounds(transform.TransformPoint(center), ext * 2f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = Abs(transform.lossyScale);
            float r = Mathf.Abs(radius) * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The capsule's axis: 0 = x, 1 = y, 2 = z.</summary>
        public int direction { get; set; } = 1;

        // The segment between the two end spheres, turned by the transform, grown by the radius.
        internal override Bounds WorldBounds()
        {
            Vector3 s = Abs(transform.lossyScale);
            int d = Mathf.Clamp(direction, 0, 2);
            float radiusScale = d == 0 ? Mathf.Max(s.y, s.z) : d == 1 ? Mathf.Max(s.x, s.z) : Mathf.Max(s.x, s.y);
            float r = Mathf.Abs(radius) * radiusScale;
            float half = Mathf.Max(Mathf.Abs(height) * s[d] * 0.5f, r);
            Vector3 axis = Vector3.zero;
            axis[d] = 1f;
            Vector3 segment = Abs(transform.rotation * axis) * (half - r);
            return new Bounds(transform.TransformPoint(center), (segment + Vector3.one * r) * 2f);
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3? movePosition;

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>Moves the body to the position during this physics step.</summary>
        public void MovePosition(Vector3 position) { movePosition = position; }

        /// <summary>
        /// This AddForce changes velocity at once, scaled by Time.fixedDeltaTime for Force and
        /// Acceleration, so reading velocity straight after the call already shows the change;
        /// Unity instead gathers the force and applies it during the next physics step. A mass of
        /// zero or less is read as 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
    }

    public class Collision
    {
        /// <summary>The other side's collider.</summary>
        public Collider collider { get; internal set; }
        /// <summary>The other side's Rigidbody, or null.</summary>
        public Rigidbody rigidbody { get; internal set; }
        /// <summary>The other side's Rigidbody's object if it has one, else its collider's.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        /// <summary>The hit Rigidbody's transform if there is one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        private static readonly int[] layerIgnores = new int[32];
        private static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();
        private static Dictionary<(int, int), Contact> touching = new Dictionary<(int, int), Contact>();

        private struct Contact { public Collider a, b; public bool trigger; }

        public static Vector3 gravity = defaultGravity;

        internal static void Reset()
        {
            gravity = defaultGravity;
            System.Array.Clear(layerIgnores, 0, layerIgnores.Length);
            ignoredPairs.Clear();
            touching.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
            if (ignore) { layerIgnores[layer1] |= 1 << layer2; layerIgnores[layer2] |= 1 << layer1; }
            else { layerIgnores[layer1] &= ~(1 << layer2); layerIgnores[layer2] &= ~(1 << layer1); }
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 is null || collider2 is null) return;
            if (ignore) ignoredPairs.Add(Key(collider1, collider2));
            else ignoredPairs.Remove(Key(collider1, collider2));
        }

        private static (int, int) Key(Collider a, Collider b) { return a.id < b.id ? (a.id, b.id) : (b.id, a.id); }

        // Raycasts

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Cast(start, d, 0f, out hitInfo, d.magnitude, layerMask, queryTriggerInteraction);
        }

        // The nearest collider whose box (grown by the radius) the ray enters within maxDistance. A ray
        // that starts inside a box does not hit it. A sphere's hit point lies on the collider's own box.
        private static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero || maxDistance < 0f) return false;
            bool found = false;
            float best = float.PositiveInfinity;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                // Unity tests sphere and capsule colliders against their real surfaces, but this
                // stub casts against the enclosing box. A ray that crosses only a corner of a
                // sphere's box, outside the sphere itself, still counts as a hit here.
                Bounds b = c.WorldBounds();
                Bounds grown = b;
                grown.extents += Vector3.one * Mathf.Max(radius, 0f);
                if (!Slab(origin, dir, grown, out float t, out Vector3 normal) || t > maxDistance || t >= best) continue;
                best = t;
                found = true;
                Vector3 p = origin + dir * t - normal * radius;
                hitInfo = new RaycastHit { point = Vector3.Min(Vector3.Max(p, b.min), b.max), normal = normal, distance = t, collider = c };
            }
            return found;
        }

        private static bool Slab(Vector3 o, Vector3 d, Bounds b, out float tNear, out Vector3 normal)
        {
            tNear = float.NegativeInfinity;
            normal = Vector3.zero;
            float tFar = float.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tNear)
                {
                    tNear = t1;
                    normal = Vector3.zero;
                    normal[i] = d[i] > 0 ? -1f : 1f;
                }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            return tNear >= 0f;
        }

        private static List<Collider> LiveColliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
        }

        // The physics step

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider> solids = LiveColliders().Where(c => !c.isTrigger).ToList();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.destroyed) continue;
                if (body.movePosition.HasValue) { body.position = body.movePosition.Value; body.movePosition = null; }
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                Vector3 move = body.velocity * dt;
                if (move.y < 0f && Landing(body, solids, ref move)) body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
                body.position += move;
            }
            Contacts();
        }

        // The one thing that stops a body: falling onto the top of a solid box below it, it comes
        // to rest there rather than sinking in.
        private static bool Landing(Rigidbody body, List<Collider> solids, ref Vector3 move)
        {
            float fall = -move.y, room = fall;
            foreach (Collider own in solids.Where(c => c.attachedRigidbody == body))
            {
                Bounds a = own.WorldBounds();
                foreach (Collider other in solids)
                {
                    if (other.attachedRigidbody == body || Ignored(own, other)) continue;
                    Bounds b = other.WorldBounds();
                    if (a.min.x >= b.max.x || a.max.x <= b.min.x || a.min.z >= b.max.z || a.max.z <= b.min.z || a.min.y < b.max.y - 1e-3f) continue;
                    room = Mathf.Min(room, Mathf.Max(0f, a.min.y - b.max.y));
                }
            }
            move.y = -room;
            return room < fall;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            return (layerIgnores[a.gameObject.layer & 31] & (1 << (b.gameObject.layer & 31))) != 0 || ignoredPairs.Contains(Key(a, b));
        }

        private static bool Present(Collider c)
        {
            return c && c.enabled && Runtime.IsLive(c.gameObject) && c.gameObject.activeInHierarchy;
        }

        // Finds the pairs that overlap now, where one side has a Rigidbody, and sends the messages for
        // the pairs that stopped (only when both sides are still there), started and go on.
        private static void Contacts()
        {
            List<Collider> all = LiveColliders();
            var boxes = all.ToDictionary(c => c, c => c.WorldBounds());
            var bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new Dictionary<(int, int), Contact>();
            foreach (Collider a in all)
            {
                if (bodies[a] == null) continue;
                foreach (Collider b in all)
                {
                    if (ReferenceEquals(a, b) || a.gameObject == b.gameObject) continue;
                    if (bodies[b] != null && (bodies[b] == bodies[a] || b.id < a.id)) continue;
                    if (!boxes[a].Intersects(boxes[b]) || Ignored(a, b)) continue;
                    now[Key(a, b)] = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                }
            }
            Dictionary<(int, int), Contact> before = touching;
            touching = now;

            foreach (var pair in before)
            {
                Contact c = pair.Value;
                if (now.TryGetValue(pair.Key, out Contact still) && still.trigger == c.trigger) continue;
                // Only trigger pairs get an exit message here. Unity also sends OnCollisionExit
                // when two solid colliders stop touching, and this stub never sends it.
                if (c.trigger) Send(c.a, c.b, "OnTriggerExit", true);
            }
            foreach (var pair in now)
            {
                Contact c = pair.Value;
                if (!before.TryGetValue(pair.Key, out Contact was) || was.trigger != c.trigger)
                    Send(c.a, c.b, c.trigger ? "OnTriggerEnter" : "OnCollisionEnter", c.trigger);
            }
            // Stay messages go only to trigger pairs. Unity also sends OnCollisionStay on each
            // step while two solid colliders keep touching, and this stub never sends it.
            foreach (var pair in now)
            {
                Contact c = pair.Value;
                if (c.trigger && before.TryGetValue(pair.Key, out Contact was) && was.trigger)
                    Send(c.a, c.b, "OnTriggerStay", true);
            }
        }

        // Each side's collider object and Rigidbody object get the message (once each) about the other side.
        private static void Send(Collider a, Collider b, string message, bool trigger)
        {
            if (!Present(a) || !Present(b)) return;
            var sent = new HashSet<GameObject>();
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                Rigidbody body = self.attachedRigidbody;
                object argument = trigger ? (object)other : new Collision { collider = other, rigidbody = other.attachedRigidbody };
                foreach (GameObject receiver in new[] { self.gameObject, body != null ? body.gameObject : null })
                {
                    if (receiver == null || !receiver.activeInHierarchy || !sent.Add(receiver)) continue;
                    receiver.SendMessage(message, argument);
                }
            }
        }
    }
}
