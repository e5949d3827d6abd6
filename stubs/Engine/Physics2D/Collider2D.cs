// Plain stand-in of Collider2D, BoxCollider2D, PolygonCollider2D and ContactFilter2D (Physics2D): shapes in world space from the Transform, overlap queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ContactFilter2D can also filter by depth and by normal angle; this stub has only the
    /// trigger and layer-mask settings, and Accepts checks nothing else.
    /// </summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            layerMask = Physics2D.AllLayers;
            return this;
        }

        internal bool Accepts(Collider2D c)
        {
            if (useLayerMask && (layerMask.value & (1 << c.gameObject.layer)) == 0) return false;
            return useTriggers || !c.isTrigger;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public bool usedByComposite;

        static Collider2D() { Physics2D.Init(); }

        public Bounds bounds
        {
            get
            {
                var pieces = Pieces();
                var z = transform.position.z;
                if (pieces.Count == 0) return new Bounds(transform.position, Vector3.zero);
                Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
                foreach (var p in pieces) Geometry2D.GetExtents(p, ref min, ref max);
                return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, z), new Vector3(max.x - min.x, max.y - min.y, 0));
            }
        }

        // Colliders touching this one that pass the filter; this one and the other colliders of its GameObject
        // are left out.
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (!Physics2D.IsSimulated(this)) return 0;
            var mine = Pieces();
            int n = 0;
            foreach (var other in Physics2D.Simulated())
            {
                if (n >= results.Length) break;
                if (other.gameObject == gameObject || !contactFilter.Accepts(other)) continue;
                if (Physics2D.Overlap(mine, other.Pieces())) results[n++] = other;
            }
            return n;
        }

        internal List<Piece2D> Pieces()
        {
            var list = new List<Piece2D>();
            AddPieces(list);
            return list;
        }

        internal virtual void AddPieces(List<Piece2D> pieces) { }

        internal Vector2[] ToWorld(Vector2[] local)
        {
            var w = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) w[i] = transform.TransformPoint(local[i] + offset);
            return w;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2[] LocalCorners()
        {
            Vector2 h = size / 2;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
        }

        internal override void AddPieces(List<Piece2D> pieces) { pieces.Add(Piece2D.Polygon(ToWorld(LocalCorners()))); }
    }

    public class PolygonCollider2D : Collider2D
    {
        // One filled polygon (holes are not cut out).
        public Vector2[] points = new Vector2[0];

        internal override void AddPieces(List<Piece2D> pieces)
        {
            Geometry2D.AddConvexPieces(ToWorld(points), pieces);
        }
    }
}
