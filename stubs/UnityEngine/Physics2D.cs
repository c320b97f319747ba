// Stand-in for UnityEngine 2D physics (Collider2D family, Rigidbody2D, Physics2D): axis-aligned boxes, triggers and queries, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal abstract Vector2 LocalSize { get; }
        /// <summary>The collider's box: its size scaled by the object's lossy scale, at its transform position plus offset.</summary>
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = transform.TransformPoint(offset);
                return new Bounds(c, new Vector3(Math.Abs(LocalSize.x * s.x), Math.Abs(LocalSize.y * s.y), 0f));
            }
        }
        internal bool Live => !mDestroyed && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Vector2 LocalSize => size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        internal override Vector2 LocalSize => size;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f) };
        internal override Vector2 LocalSize
        {
            get
            {
                if (points == null || points.Length == 0) return Vector2.zero;
                Vector2 min = points[0], max = points[0];
                foreach (var p in points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
                return max - min;
            }
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    /// <summary>Its velocity moves its transform each frame; no forces or gravity.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> sContacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear() => sContacts.Clear();

        internal static void Simulate(float dt)
        {
            foreach (var c in Engine.sPhysics.ToArray())
                if (c is Rigidbody2D rb && !rb.mDestroyed && rb.gameObject.activeInHierarchy && rb.bodyType != RigidbodyType2D.Static && rb.velocity != Vector2.zero)
                    rb.transform.position += (Vector3)(rb.velocity * dt);
        }

        internal static bool Overlaps(Collider2D a, Collider2D b) => a.bounds.Intersects(b.bounds);

        // Trigger messages between overlapping live colliders where one is a trigger; collision messages between two solid
        // ones when one has a Rigidbody2D. Colliders of the same Rigidbody2D do not meet. Sent to each collider's object
        // and to its Rigidbody2D's object, like Unity.
        internal static void UpdateTriggers()
        {
            var live = new List<Collider2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (var c in Engine.sPhysics.ToArray())
                if (c is Collider2D col && col.Live) { live.Add(col); bodies.Add(col.attachedRigidbody); }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    if (a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    if (!a.isTrigger && !b.isTrigger && bodies[i] == null && bodies[j] == null) continue;
                    if (Overlaps(a, b)) now.Add(Key(a, b));
                }
            // a pair whose collider an earlier message of this step took away (disabled, deactivated) gets none
            foreach (var p in new List<(Collider2D, Collider2D)>(now))
                if (!p.Item1.Live || !p.Item2.Live) now.Remove(p);
                else Notify(p, sContacts.Contains(p) ? "Stay" : "Enter");
            foreach (var p in sContacts) if (!now.Contains(p)) Notify(p, "Exit");
            sContacts = now;
        }

        /// <summary>A collider that goes away sends its exits while it still exists, as Unity does.</summary>
        internal static void Leave(GameObject go)
        {
            foreach (var p in new List<(Collider2D, Collider2D)>(sContacts))
                if (p.Item1.gameObject == go || p.Item2.gameObject == go) { sContacts.Remove(p); Notify(p, "Exit"); }
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        static void Notify((Collider2D a, Collider2D b) p, string phase)
        {
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            Deliver(p.a, p.b, phase, trigger);
            Deliver(p.b, p.a, phase, trigger);
        }

        static void Deliver(Collider2D self, Collider2D other, string phase, bool trigger)
        {
            if (self.mDestroyed || (other.mDestroyed && phase != "Exit")) return;
            object arg = trigger ? other : new Collision2D { collider = other };
            var msg = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            var go = self.gameObject;
            var rb = go.mDestroyed ? null : self.attachedRigidbody;
            foreach (var target in rb != null && rb.gameObject != go ? new[] { go, rb.gameObject } : new[] { go })
                foreach (var c in target.mComponents.ToArray())
                    if (c is MonoBehaviour mb && (mb.isActiveAndEnabled || phase == "Exit")) Engine.Send(mb, msg, arg); // a collider disabled or deactivated still hears its exits
        }

        static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (var c in Engine.sPhysics.ToArray())
                if (c is Collider2D col && col.Live && (layerMask & (1 << col.gameObject.layer)) != 0) yield return col;
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -1)
        {
            var box = new Bounds(point, size);
            foreach (var c in Live(layerMask)) if (c.bounds.Intersects(box)) return c;
            return null;
        }
    }

    public struct LayerMask
    {
        static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>Unity's built-in layers; other names answer -1 (the project's own layers are used by number).</summary>
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(sNames, name);
    }
}
