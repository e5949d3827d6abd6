// Plain stand-in of UnityEngine.CompositeCollider2D (Physics2D): the outline paths of the union of the colliders merged into it (usedByComposite).
using System.Collections.Generic;

namespace UnityEngine
{
    public class CompositeCollider2D : Collider2D
    {
        // Unity's default vertexDistance: closer vertices are merged.
        const float k_Weld = 0.0005f;

        List<Vector2[]> m_Sources = new List<Vector2[]>();
        List<Vector2[]> m_Paths = new List<Vector2[]>();

        public int pathCount { get { return Paths().Count; } }
        public int GetPathPointCount(int index) { return Paths()[index].Length; }

        public int GetPath(int index, Vector2[] points)
        {
            var path = Paths()[index];
            int n = Mathf.Min(points.Length, path.Length);
            System.Array.Copy(path, points, n);
            return n;
        }

        List<Collider2D> Merged()
        {
            var list = new List<Collider2D>();
            foreach (var c in GetComponentsInChildren<Collider2D>(true))
                if (c.usedByComposite && c.enabled && !(c is CompositeCollider2D) && c.GetComponentInParent<CompositeCollider2D>() == this) list.Add(c);
            return list;
        }

        // The union is made again only when a merged shape has changed; paths are in this collider's local space.
        List<Vector2[]> Paths()
        {
            var sources = new List<Vector2[]>();
            foreach (var c in Merged())
            {
                var polys = new List<Vector2[]>();
                if (c is PolygonCollider2D pc) polys.Add(pc.points);
                else if (c is BoxCollider2D bc) polys.Add(bc.LocalCorners());
                foreach (var p in polys)
                {
                    var q = new Vector2[p.Length];
                    for (int i = 0; i < p.Length; i++)
                        q[i] = offset + (c.gameObject == gameObject ? p[i] + c.offset : (Vector2)transform.InverseTransformPoint(c.transform.TransformPoint(p[i] + c.offset)));
                    sources.Add(q);
                }
            }
            if (!Same(sources, m_Sources))
            {
                m_Sources = sources;
                m_Paths = Geometry2D.Union(sources, k_Weld);
            }
            return m_Paths;
        }

        static bool Same(List<Vector2[]> a, List<Vector2[]> b)
        {
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].Length != b[i].Length) return false;
                for (int j = 0; j < a[i].Length; j++)
                    if (a[i][j].x != b[i][j].x || a[i][j].y != b[i][j].y) return false;
            }
            return true;
        }

        /// <summary>
        /// Overlap tests use the filled shapes of the merged colliders, whereas a Unity composite
        /// with its default Outlines geometry collides only along its outline edges.
        /// </summary>
        internal override void AddPieces(List<Piece2D> pieces)
        {
            foreach (var c in Merged()) c.AddPieces(pieces);
        }
    }
}
