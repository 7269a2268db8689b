// Stand-in for the Unity engine: 2D boxes, line casts and contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's BoxCollider2D turns its box by the exact rotation. This stub keeps the box
    /// axis-aligned and only swaps width and height when the sine of the z angle is above 0.7, from
    /// about 44.4° to 135.6° and the mirrored range. A 1 x 2 box at 30° therefore stays 1 wide.
    /// </summary>
    public class Collider2D : Behaviour
    {
        static int counter;
        internal readonly int id = ++counter;
        internal virtual void Bounds(out Vector2 min, out Vector2 max) { min = max = transform.position; }
    }

    /// <summary>A box of its size times the object's scale, around the object's position; a
    /// quarter turn swaps its sides.</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
            if (Math.Abs(Math.Sin(transform.eulerAngles.z * Math.PI / 180.0)) > 0.7) { float t = w; w = h; h = t; }
            Vector2 c = transform.position;
            min = new Vector2(c.x - w / 2f, c.y - h / 2f);
            max = new Vector2(c.x + w / 2f, c.y + h / 2f);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public bool simulated = true;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static Dictionary<(int, int), (Collider2D, Collider2D)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        const float touch = 0.001f;

        static (int, int) Key(Collider2D a, Collider2D b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);

        internal static void Reset() { ignored.Clear(); contacts.Clear(); }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        static List<Collider2D> Live()
        {
            var list = new List<Collider2D>();
            foreach (Component c in Engine.components)
                if (c is Collider2D col && col.enabled && col.alive && col.gameObject.activeInHierarchy) list.Add(col);
            return list;
        }

        /// <summary>The nearest collider on the mask's layers that the segment meets, start included.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -5)
        {
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            Vector2 d = end - start;
            foreach (Collider2D c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Bounds(out Vector2 min, out Vector2 max);
                float t0 = 0f, t1 = 1f;
                if (!Slab(start.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(start.y, d.y, min.y, max.y, ref t0, ref t1)) continue;
                if (t0 < best)
                {
                    best = t0;
                    hit = new RaycastHit2D { collider = c, point = start + d * t0, distance = d.magnitude * t0 };
                }
            }
            return hit;
        }

        static bool Slab(float s, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return s >= min && s <= max;
            float a = (min - s) / d, b = (max - s) / d;
            if (a > b) { float t = a; a = b; b = t; }
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }

        /// <summary>Pairs with a body among them that touch now and did not before get
        /// OnCollisionEnter2D; pairs that parted get OnCollisionExit2D.</summary>
        internal static void Contacts()
        {
            List<Collider2D> live = Live();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            foreach (Collider2D a in live)
            {
                Rigidbody2D body = a.gameObject.GetComponent<Rigidbody2D>();
                if (body == null || !body.simulated) continue;
                a.Bounds(out Vector2 amin, out Vector2 amax);
                foreach (Collider2D b in live)
                {
                    if (b.gameObject == a.gameObject || ignored.Contains(Key(a, b)) || now.ContainsKey(Key(a, b))) continue;
                    b.Bounds(out Vector2 bmin, out Vector2 bmax);
                    // Unity reports contacts from its physics step. This stub counts any two boxes
                    // whose edges come within 0.001 of each other, overlapping or just touching,
                    // even when nothing moved.
                    if (amin.x <= bmax.x + touch && bmin.x <= amax.x + touch && amin.y <= bmax.y + touch && bmin.y <= amax.y + touch)
                        now[Key(a, b)] = (a, b);
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in now)
                if (!before.ContainsKey(pair.Key)) Send("OnCollisionEnter2D", pair.Value.Item1, pair.Value.Item2);
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Value.Item1 && pair.Value.Item2) Send("OnCollisionExit2D", pair.Value.Item1, pair.Value.Item2);
        }

        static void Send(string message, Collider2D a, Collider2D b)
        {
            foreach (Component c in a.gameObject.components.ToArray())
                if (c is MonoBehaviour && c.alive) Engine.Call(c, message, new Collision2D { gameObject = b.gameObject, collider = b });
            foreach (Component c in b.gameObject.components.ToArray())
                if (c is MonoBehaviour && c.alive) Engine.Call(c, message, new Collision2D { gameObject = a.gameObject, collider = a });
        }
    }
}
