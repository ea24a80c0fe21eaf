// Stand-in for the Unity engine's 2D physics, plain: gravity, forces, overlap messages, push-out and ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, gravityScale = 1, mass = 1, drag, angularDrag = 0.05f;
        public bool simulated = true, isKinematic;
        public RigidbodyConstraints2D constraints;
        internal Vector2 force;
        /// <summary>
        /// Setting Static leaves the body kinematic here, and the getter never reports Static. In
        /// Unity, a static body is a type of its own and never moves.
        /// </summary>
        public RigidbodyType2D bodyType { get { return isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } set { isKinematic = value != RigidbodyType2D.Dynamic; } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }
        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
        /// <summary>
        /// Adds torque over mass straight onto the angular velocity. Unity instead divides by the
        /// body's rotational inertia and, in its default force mode, spreads the torque over the
        /// physics step.
        /// </summary>
        public void AddTorque(float torque) { angularVelocity += torque / mass; }
        /// <summary>
        /// MovePosition and MoveRotation below set the transform at once. Unity instead carries the
        /// body there during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { rotation = angle; }
        /// <summary>
        /// Always false, so no body ever sleeps here, and WakeUp below does nothing. In Unity, a
        /// body at rest falls asleep.
        /// </summary>
        public bool IsSleeping() { return false; }
        public void WakeUp() { }
        internal bool Moves { get { return simulated && !isKinematic && gameObject.activeInHierarchy; } }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var rb = t.gameObject.GetComponent<Rigidbody2D>(); if (rb != null) return rb; } return null; }
        }
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        internal float Angle { get { return transform.eulerAngles.z * Mathf.Deg2Rad; } }
        public Bounds bounds { get { Vector2 e = Extents(); return new Bounds(Center, new Vector3(e.x * 2, e.y * 2, 0)); } }
        internal abstract Vector2 Extents();
        internal abstract bool Contains(Vector2 p);
        public bool OverlapPoint(Vector2 p) { return Contains(p); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Vector2 Extents() { return new Vector2(WorldRadius, WorldRadius); }
        internal override bool Contains(Vector2 p) { return (p - Center).sqrMagnitude <= WorldRadius * WorldRadius; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 Half { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2; } }
        internal Vector2 AxisX { get { return new Vector2(Mathf.Cos(Angle), Mathf.Sin(Angle)); } }
        internal Vector2 AxisY { get { return new Vector2(-Mathf.Sin(Angle), Mathf.Cos(Angle)); } }
        internal override Vector2 Extents()
        {
            Vector2 h = Half, ax = AxisX, ay = AxisY;
            return new Vector2(Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y, Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y);
        }
        internal Vector2 ToLocal(Vector2 p) { Vector2 d = p - Center; return new Vector2(Vector2.Dot(d, AxisX), Vector2.Dot(d, AxisY)); }
        internal Vector2 ToWorld(Vector2 l) { return Center + AxisX * l.x + AxisY * l.y; }
        internal override bool Contains(Vector2 p) { Vector2 l = ToLocal(p), h = Half; return Mathf.Abs(l.x) <= h.x && Mathf.Abs(l.y) <= h.y; }
    }

    /// <summary>
    /// Holds its settings only, and nothing in the physics step keeps the two bodies at this
    /// distance. Unity's joint does hold them to it.
    /// </summary>
    public class DistanceJoint2D : Behaviour
    {
        public float distance = 1;
        public Rigidbody2D connectedBody;
        public Vector2 anchor, connectedAnchor;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public ContactPoint2D GetContact(int index) { return contacts[index]; }
        public int contactCount { get { return contacts.Length; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;
        static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();
        // The layer collision matrix (the project settings): pairs of layers whose colliders neither collide nor trigger.
        static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        internal static void Reset() { gravity = new Vector2(0, -9.81f); touching.Clear(); ignoredLayers.Clear(); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var pairs = new[] { (layer1, layer2), (layer2, layer1) };
            if (ignore) ignoredLayers.UnionWith(pairs); else ignoredLayers.ExceptWith(pairs);
        }

        static List<Collider2D> Colliders()
        {
            return FrameLoop.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
        }

        /// <summary>One fixed step: move the bodies, then report and resolve overlaps.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in FrameLoop.Objects().SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                // A kinematic body moves by its velocity alone: no gravity, no forces, and no push-out by contacts.
                if (rb.isKinematic && rb.simulated && rb.gameObject.activeInHierarchy) rb.transform.position += (Vector3)(rb.velocity * dt);
                if (!rb.Moves) { rb.force = Vector2.zero; continue; }
                Vector2 v = rb.velocity + (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                v *= 1f / (1f + rb.drag * dt);
                rb.force = Vector2.zero;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) != 0) rb.angularVelocity = 0;
                rb.velocity = v;
                rb.transform.position += (Vector3)(v * dt);
                // Angular velocity is never reduced by angularDrag here, unlike Unity, which damps
                // the spin by it each step.
                if (rb.angularVelocity != 0) rb.transform.Rotate(0, 0, rb.angularVelocity * dt);
            }

            var colliders = Colliders();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var messages = new List<Action>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb) continue;
                    // A simulated kinematic body still gets collision messages here against a
                    // static collider or another kinematic body. In Unity, by default a kinematic
                    // body has contacts only with dynamic ones.
                    if ((ra == null || !ra.simulated) && (rb == null || !rb.simulated)) continue;
                    if (ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    if (!Overlap(a, b, out Vector2 normal, out float depth, out Vector2 point)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var key = (a, b);
                    now[key] = trigger;
                    bool was = touching.ContainsKey(key);
                    if (trigger)
                    {
                        string m = was ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        messages.Add(() => { Tell(a, m, b); Tell(b, m, a); });
                        continue;
                    }
                    Vector2 rel = (rb != null ? rb.velocity : Vector2.zero) - (ra != null ? ra.velocity : Vector2.zero);
                    bool ma = ra != null && ra.Moves, mb = rb != null && rb.Moves;
                    if (ma && mb) { Push(ra, -normal, depth / 2); Push(rb, normal, depth / 2); }
                    else if (ma) Push(ra, -normal, depth);
                    else if (mb) Push(rb, normal, depth);
                    string cm = was ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                    // Each collision carries exactly one contact point, unlike Unity, which can
                    // report two points where a box edge lies against another shape.
                    var toA = new Collision2D { collider = b, otherCollider = a, relativeVelocity = rel, contacts = new[] { new ContactPoint2D { point = point, normal = -normal, collider = b, otherCollider = a } } };
                    var toB = new Collision2D { collider = a, otherCollider = b, relativeVelocity = -rel, contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = a, otherCollider = b } } };
                    messages.Add(() => { Tell(a, cm, toA); Tell(b, cm, toB); });
                }
            foreach (var pair in touching)
                if (!now.ContainsKey(pair.Key))
                {
                    var (a, b) = pair.Key;
                    if (a == null || b == null) continue;
                    if (pair.Value) messages.Add(() => { Tell(a, "OnTriggerExit2D", b); Tell(b, "OnTriggerExit2D", a); });
                    else messages.Add(() => { Tell(a, "OnCollisionExit2D", new Collision2D { collider = b, otherCollider = a, contacts = new ContactPoint2D[0] }); Tell(b, "OnCollisionExit2D", new Collision2D { collider = a, otherCollider = b, contacts = new ContactPoint2D[0] }); });
                }
            touching = now;
            foreach (var m in messages) m();
        }

        // The moving body leaves the overlap and loses its speed into the surface (normal points away from it).
        static void Push(Rigidbody2D body, Vector2 away, float depth)
        {
            body.transform.position += (Vector3)(away * depth);
            float into = Vector2.Dot(body.velocity, away);
            if (into < 0) body.velocity -= away * into;
        }

        static void Tell(Collider2D target, string message, object arg)
        {
            if (target == null) return;
            var sent = new HashSet<GameObject>();
            foreach (var go in new[] { target.gameObject, target.attachedRigidbody?.gameObject })
                if (go != null && sent.Add(go))
                    foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                        if (b.enabled && b.awoken && go.activeInHierarchy) b.Send(message, arg);
        }

        // Overlap of a and b; normal points from a to b, depth is how far they overlap.
        internal static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth, out Vector2 point)
        {
            normal = Vector2.up; depth = 0; point = a.Center;
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                Vector2 d = cb.Center - ca.Center;
                float r = ca.WorldRadius + cb.WorldRadius, len = d.magnitude;
                if (len >= r) return false;
                normal = len > 1e-6f ? d / len : Vector2.up;
                depth = r - len;
                point = ca.Center + normal * ca.WorldRadius;
                return true;
            }
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                bool hit = Overlap(b, a, out normal, out depth, out point);
                normal = -normal;
                return hit;
            }
            if (a is CircleCollider2D c && b is BoxCollider2D box)
            {
                Vector2 l = box.ToLocal(c.Center), h = box.Half;
                Vector2 closest = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
                float rad = c.WorldRadius;
                if (closest != l)
                {
                    Vector2 d = l - closest;
                    if (d.sqrMagnitude >= rad * rad) return false;
                    float len = d.magnitude;
                    Vector2 n = d / len;
                    normal = -(box.AxisX * n.x + box.AxisY * n.y);
                    depth = rad - len;
                }
                else
                {
                    float dx = h.x - Mathf.Abs(l.x), dy = h.y - Mathf.Abs(l.y);
                    Vector2 n = dx < dy ? new Vector2(Mathf.Sign(l.x), 0) : new Vector2(0, Mathf.Sign(l.y));
                    normal = -(box.AxisX * n.x + box.AxisY * n.y);
                    depth = rad + Mathf.Min(dx, dy);
                }
                point = box.ToWorld(closest);
                return true;
            }
            var p = (BoxCollider2D)a; var q = (BoxCollider2D)b;
            depth = float.MaxValue;
            foreach (var axis in new[] { p.AxisX, p.AxisY, q.AxisX, q.AxisY })
            {
                float pa = Project(p, axis), qa = Project(q, axis), dist = Vector2.Dot(q.Center - p.Center, axis);
                float o = pa + qa - Mathf.Abs(dist);
                if (o <= 0) return false;
                if (o < depth) { depth = o; normal = dist < 0 ? -axis : axis; }
            }
            // The contact point of two boxes is the midpoint of their centres, not a point on the
            // touching surfaces as Unity gives.
            point = (p.Center + q.Center) / 2;
            return true;
        }
        static float Project(BoxCollider2D b, Vector2 axis) { Vector2 h = b.Half; return Mathf.Abs(Vector2.Dot(b.AxisX, axis)) * h.x + Mathf.Abs(Vector2.Dot(b.AxisY, axis)) * h.y; }

        /// <summary>
        /// These shorter overloads search every layer. Unity's defaults use DefaultRaycastLayers
        /// and so skip the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, AllLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, AllLayers); }
        /// <summary>The nearest collider on the ray (stepping along it).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            if (direction == Vector2.zero) return best;
            direction = direction.normalized;
            // The search stops at 1000 units even for an infinite distance, unlike Unity, which
            // has no such cap.
            float far = Mathf.Min(distance, 1000f), bestDist = float.MaxValue;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float? t = Hit(c, origin, direction, far);
                if (t.HasValue && t.Value < bestDist)
                {
                    bestDist = t.Value;
                    Vector2 pt = origin + direction * t.Value;
                    // The normal points from the collider's centre to the hit point, so for a box
                    // it is not the face normal Unity reports.
                    best = new RaycastHit2D { collider = c, point = pt, distance = t.Value, normal = (pt - c.Center).normalized };
                }
            }
            return best;
        }

        static float? Hit(Collider2D c, Vector2 o, Vector2 d, float far)
        {
            if (c.Contains(o)) return 0;
            if (c is CircleCollider2D circle)
            {
                Vector2 m = o - circle.Center;
                float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - circle.WorldRadius * circle.WorldRadius, disc = b * b - cc;
                if (disc < 0) return null;
                float t = -b - Mathf.Sqrt(disc);
                return t >= 0 && t <= far ? t : (float?)null;
            }
            var box = (BoxCollider2D)c;
            Vector2 lo = box.ToLocal(o), ld = new Vector2(Vector2.Dot(d, box.AxisX), Vector2.Dot(d, box.AxisY)), h = box.Half;
            float tmin = 0, tmax = far;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? lo.x : lo.y, di = i == 0 ? ld.x : ld.y, hi = i == 0 ? h.x : h.y;
                if (Mathf.Abs(di) < 1e-8f) { if (Mathf.Abs(oi) > hi) return null; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return null;
            }
            return tmin;
        }

        public static RaycastHit2D GetRayIntersection(Ray ray) { return GetRayIntersection(ray, Mathf.Infinity, AllLayers); }
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance) { return GetRayIntersection(ray, distance, AllLayers); }
        /// <summary>The nearest collider that the 3D ray passes through, looking into the 2D world along z.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float z = c.transform.position.z;
                float t = Mathf.Abs(ray.direction.z) > 1e-6f ? (z - ray.origin.z) / ray.direction.z : 0;
                if (t < 0 || t > distance) continue;
                Vector3 p = ray.origin + ray.direction * t;
                if (c.Contains(p) && t < bestT) { bestT = t; best = new RaycastHit2D { collider = c, point = p, distance = t, normal = Vector2.zero }; }
            }
            return best;
        }
    }
}

namespace UnityEngine
{
    /// <summary>The 3D physics settings; only its gravity is read.</summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
