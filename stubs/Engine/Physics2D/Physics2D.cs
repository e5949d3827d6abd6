// Plain stand-in of UnityEngine.Physics2D (Physics2D): each fixed step finds the touching collider pairs and sends OnTriggerEnter2D/Stay2D/Exit2D.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int AllLayers = -1;

        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) a, (Collider2D, Collider2D) b) { return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2); }
            public int GetHashCode((Collider2D, Collider2D) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }

        static List<(Collider2D, Collider2D)> s_Touching = new List<(Collider2D, Collider2D)>();
        static bool s_Init;

        internal static void Init()
        {
            if (s_Init) return;
            s_Init = true;
            PlayerLoop.FixedStep += Step;
        }

        // Enabled colliders on active objects; a collider merged into a CompositeCollider2D acts through it.
        internal static bool IsSimulated(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy
                && !(c.usedByComposite && c.GetComponentInParent<CompositeCollider2D>() != null);
        }

        internal static List<Collider2D> Simulated()
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (IsSimulated(c)) list.Add(c);
            return list;
        }

        internal static bool Overlap(List<Piece2D> a, List<Piece2D> b)
        {
            foreach (var p in a)
                foreach (var q in b)
                    if (Geometry2D.Overlap(p, q)) return true;
            return false;
        }

        // As in Unity, a pair reports only when a Rigidbody2D (on a collider's object or a parent) is on at least
        // one side, and the colliders of one body never trigger each other. Messages go to the collider's own
        // GameObject only (Unity also tells the Rigidbody2D's GameObject).
        static void Step()
        {
            var all = Simulated();
            var bodies = all.ConvertAll(c => c.GetComponentInParent<Rigidbody2D>());
            var pieces = new List<List<Piece2D>>();
            var min = new List<Vector2>();
            var max = new List<Vector2>();
            foreach (var c in all)
            {
                var p = c.Pieces();
                Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = -lo;
                foreach (var q in p) Geometry2D.GetExtents(q, ref lo, ref hi);
                pieces.Add(p);
                min.Add(lo);
                max.Add(hi);
            }

            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger || bodies[i] == bodies[j]) continue;
                    if (max[i].x < min[j].x || max[j].x < min[i].x || max[i].y < min[j].y || max[j].y < min[i].y) continue;
                    if (Overlap(pieces[i], pieces[j])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }

            var before = new HashSet<(Collider2D, Collider2D)>(s_Touching, new PairComparer());
            var after = new HashSet<(Collider2D, Collider2D)>(now, new PairComparer());
            var old = s_Touching;
            s_Touching = now;
            foreach (var p in old)
                if (!after.Contains(p)) Send(p, "OnTriggerExit2D");
            foreach (var p in now)
                Send(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        static void Send((Collider2D a, Collider2D b) p, string message)
        {
            if (p.a.gameObject != null) p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver);
            if (p.b.gameObject != null) p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
