// Stand-in for the Unity engine's 2D physics: layers, bodies moved by velocity and gravity, box and circle
// colliders whose overlaps send the trigger messages, and rays. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>Built-in layers keep Unity's numbers; the game's own get the next free number the first time they are named.</summary>
        public static int NameToLayer(string name)
        {
            // An unknown name is added as a new layer here instead of giving -1 as Unity does, so
            // a misspelt name still yields a usable layer number.
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            names.Add(name);
            return names.Count - 1;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        /// <summary>
        /// The velocity changes at once, scaled by Time.deltaTime; Unity instead keeps the force
        /// and applies it to the body in its next physics step.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force / mass * Time.deltaTime; }

        /// <summary>One fixed step: gravity, then the move by velocity.</summary>
        internal void Integrate(float dt)
        {
            velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        /// <summary>Enabled colliders of active objects; one scaled to nothing has no shape (a button shrunk away).</summary>
        static List<Collider2D> Live()
        {
            return EngineLoop.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>())
                .Where(c => c.enabled && c.bounds.size.x > 0 && c.bounds.size.y > 0).ToList();
        }

        /// <summary>The nearest collider on the mask's layers that the ray crosses; a zero direction tests the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = dir == Vector2.zero ? (c.OverlapPoint(origin) ? 0f : -1f) : c.Cross(origin, dir);
                if (t < 0 || t > distance || (best.collider != null && t >= best.distance)) continue;
                best = new RaycastHit2D { collider = c, distance = t, point = origin + dir * t };
            }
            return best;
        }

        /// <summary>The fixed step: bodies move, then trigger overlaps are compared with the last step's.</summary>
        internal static void Step()
        {
            foreach (Rigidbody2D body in EngineLoop.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                if (!body.destroyed) body.Integrate(Time.deltaTime);

            List<Collider2D> live = Live();
            List<Rigidbody2D> bodies = live.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Unity's rule: a pair meets only when one side is a trigger and at least one has a body (not the same one).
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !(a.isTrigger || b.isTrigger) || ignored.Contains((a, b)) || !a.Overlaps(b)) continue;
                    now.Add(touching.Contains((b, a)) ? (b, a) : (a, b));
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList()) Send("OnTriggerExit2D", a, b);
            foreach (var (a, b) in now) Send(touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D", a, b);
            touching = now;
        }

        static void Send(string message, Collider2D a, Collider2D b)
        {
            if (!a.destroyed) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (!b.destroyed) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { ignored.Clear(); touching.Clear(); gravity = new Vector2(0, -9.81f); }
    }

    public abstract class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody2D attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody2D>(); if (r != null) return r; } return null; }
        }
        public abstract Bounds bounds { get; }
        public abstract bool OverlapPoint(Vector2 point);
        /// <summary>Distance along the ray (unit direction) to where it enters this shape; 0 from inside, -1 if it misses.</summary>
        internal abstract float Cross(Vector2 origin, Vector2 dir);
        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D a && other is CircleCollider2D b)
                return ((Vector2)(a.WorldCenter - b.WorldCenter)).magnitude <= a.WorldRadius + b.WorldRadius;
            if (this is CircleCollider2D || other is CircleCollider2D)
            {
                var circle = (CircleCollider2D)(this is CircleCollider2D ? this : other);
                Bounds box = (this is CircleCollider2D ? other : this).bounds;
                Vector2 c = circle.WorldCenter;
                var nearest = new Vector2(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y));
                return (nearest - c).magnitude <= circle.WorldRadius;
            }
            return bounds.Intersects(other.bounds);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 center { get; set; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // This box stays aligned to the world axes whatever the transform's rotation;
                // Unity's BoxCollider2D turns with its object.
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
        public override bool OverlapPoint(Vector2 p) { return bounds.Contains(p); }
        internal override float Cross(Vector2 o, Vector2 d)
        {
            Bounds b = bounds;
            float near = 0f, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float origin = axis == 0 ? o.x : o.y, dir = axis == 0 ? d.x : d.y, min = b.min[axis], max = b.max[axis];
                if (Math.Abs(dir) < 1e-9f) { if (origin < min || origin > max) return -1f; continue; }
                float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public Vector2 center { get; set; }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(2 * r, 2 * r, 0)); } }
        public override bool OverlapPoint(Vector2 p) { return (p - (Vector2)WorldCenter).magnitude <= WorldRadius; }
        internal override float Cross(Vector2 o, Vector2 d)
        {
            Vector2 m = o - (Vector2)WorldCenter;
            float r = WorldRadius, b = m.x * d.x + m.y * d.y, c = m.x * m.x + m.y * m.y - r * r;
            if (c <= 0) return 0f;
            float disc = b * b - c;
            if (b > 0 || disc < 0) return -1f;
            return -b - (float)Math.Sqrt(disc);
        }
    }
}
