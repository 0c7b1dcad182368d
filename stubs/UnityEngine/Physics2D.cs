// Engine stand-in: plain 2D physics. Boxes (axis-aligned; a quarter turn swaps their extents, other
// rotations are ignored), polygons as the unit square and circles; casts and overlaps filtered by
// layer; dynamic bodies moved by gravity, forces and drag and kept out of solid colliders; trigger and
// collision enter/exit messages, and particle collisions, each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        public Bounds bounds
        {
            get
            {
                Shape s = GetShape();
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z),
                    new Vector3((s.half.x + s.r) * 2f, (s.half.y + s.r) * 2f, 0f));
            }
        }
        internal virtual Shape GetShape() => new Shape { c = transform.position };
        protected Vector2 Center => transform.TransformPoint(offset);

        /// <summary>The box of the given local size, scaled by the transform and turned a quarter turn
        /// when the transform is.</summary>
        internal Shape BoxShape(Vector2 size)
        {
            Vector3 s = transform.lossyScale;
            var half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            return new Shape { c = Center, half = Physics2D.Turned(half, transform.rotation.eulerAngles.z) };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape GetShape() => BoxShape(size);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape { c = Center, r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
        }
    }

    /// <summary>The shape the engine fits to a one-unit sprite: the object's unit square.</summary>
    public class PolygonCollider2D : Collider2D
    {
        internal override Shape GetShape() => BoxShape(Vector2.one);
    }

    /// <summary>A box of half extents half with corners rounded by r (a circle has half zero).</summary>
    internal struct Shape
    {
        public Vector2 c, half;
        public float r;
    }

    /// <summary>
    /// Unity's hit also carries the rigidbody, fraction and centroid. This stub has none of them.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    /// <summary>
    /// Unity's collision also gives otherCollider, rigidbody, relativeVelocity and a contact count.
    /// This stub fills in only collider and contacts.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;
        internal Vector2 force;
        internal Vector2? moveTarget;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public void MovePosition(Vector2 target) { moveTarget = target; }
        public void AddForce(Vector2 f) => AddForce(f, ForceMode2D.Force);
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public const int DefaultRaycastLayers = ~4;
        const float Skin = 0.005f;

        static HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), Collision2D> contactPairs = new Dictionary<(Collider2D, Collider2D), Collision2D>();

        internal static void ResetContacts() { triggerPairs.Clear(); contactPairs.Clear(); }

        static List<Collider2D> Colliders() => Engine.SceneObjects()
            .Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>())
            .Where(c => c.enabled).ToList();

        static bool InMask(Collider2D c, int mask) => ((1 << c.gameObject.layer) & mask) != 0;

        /// <summary>The box's extents swapped when turned about 90 or 270 degrees.</summary>
        internal static Vector2 Turned(Vector2 extents, float degrees) =>
            Math.Abs(Mathf.Repeat(degrees, 180f) - 90f) < 1f ? new Vector2(extents.y, extents.x) : extents;

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Shape { c = origin }, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Shape { c = origin }, direction, distance, layerMask).ToArray();
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(new Shape { c = origin }, direction, distance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Shape { c = origin, r = radius }, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Shape { c = origin, half = Turned(size, angle) / 2f }, direction, distance, layerMask).FirstOrDefault();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = new Shape { c = point, r = radius };
            return Colliders().FirstOrDefault(c => InMask(c, layerMask) && Separation(circle, c.GetShape(), out _, out _) <= 0f);
        }

        static List<RaycastHit2D> Cast(Shape moving, Vector2 direction, float distance, int layerMask) =>
            Cast(moving, direction, distance, Colliders().Where(c => InMask(c, layerMask)));

        /// <summary>Sweeps the shape along the direction against the candidates; hits nearest first. A
        /// shape that starts inside a collider hits it at distance 0.</summary>
        static List<RaycastHit2D> Cast(Shape moving, Vector2 direction, float distance, IEnumerable<Collider2D> candidates)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in candidates)
            {
                Shape target = c.GetShape();
                if (!Sweep(moving, d, distance, target, out float t, out Vector2 n)) continue;
                Vector2 centre = moving.c + d * t;
                Vector2 point = centre - n * (moving.r + Math.Abs(n.x) * moving.half.x + Math.Abs(n.y) * moving.half.y);
                hits.Add(new RaycastHit2D { collider = c, distance = t, normal = n, point = point });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        static bool Sweep(Shape moving, Vector2 d, float maxDistance, Shape target, out float t, out Vector2 normal)
        {
            Vector2 h = moving.half + target.half;
            float r = moving.r + target.r;
            Vector2 o = moving.c - target.c;
            t = float.PositiveInfinity;
            normal = Vector2.zero;
            if (Separation(moving, target, out _, out _) < -1e-4f)
            {
                t = 0f;
                normal = -d;
                return true;
            }
            TryBox(o, d, new Vector2(h.x + r, h.y), ref t, ref normal);
            TryBox(o, d, new Vector2(h.x, h.y + r), ref t, ref normal);
            if (r > 0f)
                foreach (var corner in new[] { new Vector2(h.x, h.y), new Vector2(-h.x, h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, -h.y) })
                    TryCircle(o, d, corner, r, ref t, ref normal);
            return t <= maxDistance;
        }

        static void TryBox(Vector2 o, Vector2 d, Vector2 h, ref float best, ref Vector2 normal)
        {
            if (h.x <= 0f && h.y <= 0f) return;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, ha = axis == 0 ? h.x : h.y;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < -ha || oa > ha) return;
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tEnter)
                {
                    tEnter = near;
                    n = axis == 0 ? new Vector2(-Math.Sign(da), 0) : new Vector2(0, -Math.Sign(da));
                }
                tExit = Math.Min(tExit, far);
            }
            if (tEnter > tExit || tEnter < 0f || tEnter >= best) return;
            best = tEnter;
            normal = n;
        }

        static void TryCircle(Vector2 o, Vector2 d, Vector2 centre, float r, ref float best, ref Vector2 normal)
        {
            Vector2 m = o - centre;
            float b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - r * r;
            float disc = b * b - c;
            if (disc < 0f) return;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t >= best) return;
            best = t;
            normal = (m + d * t).normalized;
        }

        /// <summary>Signed gap between two shapes (negative when they overlap), with the normal
        /// pointing from b toward a and the point on a's surface nearest b.</summary>
        static float Separation(Shape a, Shape b, out Vector2 normal, out Vector2 point)
        {
            Vector2 h = a.half + b.half;
            float r = a.r + b.r;
            Vector2 p = a.c - b.c;
            var q = new Vector2(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y));
            Vector2 diff = p - q;
            float dist;
            if (diff.sqrMagnitude > 1e-12f)
            {
                normal = diff.normalized;
                dist = diff.magnitude - r;
            }
            else
            {
                float dx = h.x - Math.Abs(p.x), dy = h.y - Math.Abs(p.y);
                if (dx < dy) { normal = new Vector2(p.x >= 0 ? 1 : -1, 0); dist = -dx - r; }
                else { normal = new Vector2(0, p.y >= 0 ? 1 : -1); dist = -dy - r; }
            }
            point = a.c - normal * (a.r + Math.Abs(normal.x) * a.half.x + Math.Abs(normal.y) * a.half.y);
            return dist;
        }

        // ---- the fixed step ----

        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList();
            var touching = new Dictionary<(Collider2D, Collider2D), Collision2D>();
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb.destroyed) continue;
                // Only the full FreezeAll combination is honoured here. FreezePositionX or
                // FreezePositionY alone leaves that axis free to move, unlike Unity, which holds
                // it fixed. Bodies are never rotated, so FreezeRotation changes nothing.
                bool frozen = (rb.constraints & RigidbodyConstraints2D.FreezeAll) == RigidbodyConstraints2D.FreezeAll;
                if (rb.isKinematic || frozen)
                {
                    if (frozen) rb.velocity = Vector2.zero;
                    if (rb.moveTarget.HasValue) rb.position = rb.moveTarget.Value;
                    else if (rb.isKinematic && !frozen) rb.position += rb.velocity * dt;
                    rb.moveTarget = null;
                    rb.force = Vector2.zero;
                    continue;
                }
                rb.velocity += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                rb.velocity *= 1f / (1f + dt * rb.drag);
                rb.force = Vector2.zero;
                Vector2 move = rb.moveTarget.HasValue ? rb.moveTarget.Value - rb.position : rb.velocity * dt;
                rb.moveTarget = null;
                Collider2D own = rb.GetComponentsInChildren<Collider2D>()
                    .FirstOrDefault(c => c.enabled && !c.isTrigger && c.attachedRigidbody == rb);
                if (own == null) { rb.position += move; continue; }
                MoveBody(rb, own, move, touching);
            }

            // Only enter and exit messages are sent. Unity also sends OnCollisionStay2D on each
            // step while a pair keeps touching, and that never arrives here.
            foreach (var pair in touching.Keys.Where(k => !contactPairs.ContainsKey(k)).ToList())
                SendCollision(pair, touching[pair], "OnCollisionEnter2D");
            foreach (var pair in contactPairs.Keys.Where(k => !touching.ContainsKey(k)).ToList())
                SendCollision(pair, contactPairs[pair], "OnCollisionExit2D");
            contactPairs = touching;

            UpdateTriggers();
            SendParticleCollisions();
        }

        /// <summary>A playing particle system hits each non-trigger collider on a body inside the box
        /// that its shape covers.</summary>
        static void SendParticleCollisions()
        {
            List<Collider2D> all = Colliders().Where(c => !c.isTrigger && c.attachedRigidbody != null).ToList();
            // Particles collide whenever the system is playing, with no collision module to enable
            // as Unity requires. The message goes only to the particle system's object, while
            // Unity also sends OnParticleCollision to the object that was hit.
            foreach (ParticleSystem ps in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>()).ToList())
            {
                if (!ps.isPlaying || ps.destroyed) continue;
                Vector3 scale = ps.shape.scale;
                var box = new Shape { c = ps.transform.position + ps.shape.position, half = new Vector2(Math.Abs(scale.x), Math.Abs(scale.y)) / 2f };
                foreach (Collider2D c in all)
                    if (!c.destroyed && Separation(box, c.GetShape(), out _, out _) <= 0f)
                        Engine.Send(ps.gameObject, "OnParticleCollision", new object[] { c.gameObject });
            }
        }

        /// <summary>
        /// Every other body's non-trigger collider acts as an immovable wall, dynamic ones
        /// included. The moving body stops against it and the other body is never pushed, whereas
        /// Unity exchanges impulses between the bodies by mass.
        /// </summary>
        static bool Solid(Collider2D c, Rigidbody2D self) => !c.isTrigger && c.attachedRigidbody != self;

        static void MoveBody(Rigidbody2D rb, Collider2D own, Vector2 move, Dictionary<(Collider2D, Collider2D), Collision2D> touching)
        {
            List<Collider2D> solids = Colliders().Where(c => Solid(c, rb)).ToList();
            // Push out of anything the body already overlaps (a platform moved into it).
            foreach (Collider2D c in solids)
            {
                float gap = Separation(own.GetShape(), c.GetShape(), out Vector2 n, out _);
                if (gap < 0f)
                {
                    rb.position += n * (-gap + Skin);
                    float vn = Vector2.Dot(rb.velocity, n);
                    if (vn < 0f) rb.velocity -= n * vn;
                }
            }
            for (int i = 0; i < 4 && move.sqrMagnitude > 1e-12f; i++)
            {
                float length = move.magnitude;
                Vector2 dir = move / length;
                RaycastHit2D hit = Cast(own.GetShape(), dir, length, solids).FirstOrDefault();
                if (!hit)
                {
                    rb.position += move;
                    break;
                }
                float travel = Math.Max(hit.distance - Skin, 0f);
                rb.position += dir * travel;
                Vector2 n = hit.normal;
                if (hit.distance == 0f) Separation(own.GetShape(), hit.collider.GetShape(), out n, out _);
                float vn = Vector2.Dot(rb.velocity, n);
                // Only the velocity into the surface is removed, and the rest of the move slides
                // along it with no friction. Unity's default material applies friction, but a body
                // sliding here keeps its full speed along the surface.
                if (vn < 0f) rb.velocity -= n * vn;
                move = dir * (length - travel);
                move -= n * Vector2.Dot(move, n);
            }
            Shape shape = own.GetShape();
            foreach (Collider2D c in solids)
            {
                if (Separation(shape, c.GetShape(), out Vector2 n, out Vector2 point) > Skin * 3f) continue;
                var key = Key(own, c);
                if (touching.ContainsKey(key)) continue;
                bool ownFirst = key.Item1 == own;
                // Each touching pair gets a single contact point here. Unity can report two for a
                // flat face resting on another.
                touching[key] = new Collision2D
                {
                    contacts = new[] { new ContactPoint2D { point = point, normal = ownFirst ? n : -n } },
                };
            }
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        /// <summary>Contacts are stored as seen by the pair's first collider; the second gets the
        /// normals turned round.</summary>
        static void SendCollision((Collider2D, Collider2D) pair, Collision2D seenByFirst, string message)
        {
            Collider2D a = pair.Item1, b = pair.Item2;
            if (a == null || b == null) return;
            var toA = new Collision2D { collider = b, contacts = seenByFirst.contacts };
            var toB = new Collision2D
            {
                collider = a,
                contacts = seenByFirst.contacts.Select(p => new ContactPoint2D { point = p.point, normal = -p.normal }).ToArray(),
            };
            Engine.Send(a.gameObject, message, new object[] { toA });
            if (b != null && !b.destroyed) Engine.Send(b.gameObject, message, new object[] { toB });
        }

        static void UpdateTriggers()
        {
            List<Collider2D> all = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    if (ra == null && rbB == null || ra == rbB) continue;
                    if (Separation(a.GetShape(), b.GetShape(), out _, out _) <= 0f) now.Add(Key(a, b));
                }
            // As with collisions, no OnTriggerStay2D is ever sent, unlike Unity, which sends it on
            // each step while the overlap lasts.
            foreach (var pair in now.Where(p => !triggerPairs.Contains(p)).ToList()) SendTrigger(pair, "OnTriggerEnter2D");
            foreach (var pair in triggerPairs.Where(p => !now.Contains(p)).ToList()) SendTrigger(pair, "OnTriggerExit2D");
            triggerPairs = now;
        }

        static void SendTrigger((Collider2D, Collider2D) pair, string message)
        {
            Collider2D a = pair.Item1, b = pair.Item2;
            if (a == null || b == null) return;
            Engine.Send(a.gameObject, message, new object[] { b });
            if (a != null && b != null) Engine.Send(b.gameObject, message, new object[] { a });
        }
    }
}
