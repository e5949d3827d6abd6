// Plain stand-in of Box2D's shape maths (Physics2D): convex pieces, overlap tests (SAT), point-in-polygon, triangulation and polygon union.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A convex world-space piece of a collider.
    internal struct Piece2D
    {
        public Vector2[] poly;

        public static Piece2D Polygon(Vector2[] p) { return new Piece2D { poly = p }; }
    }

    internal static class Geometry2D
    {
        public static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        public static float SignedArea(IList<Vector2> p)
        {
            float a = 0;
            for (int i = 0; i < p.Count; i++) a += Cross(p[i], p[(i + 1) % p.Count]);
            return a * 0.5f;
        }

        public static Vector2[] ToCcw(Vector2[] p)
        {
            if (SignedArea(p) >= 0) return p;
            var r = (Vector2[])p.Clone();
            Array.Reverse(r);
            return r;
        }

        // Crossing-number test; points on the boundary may fall either way.
        public static bool Inside(IList<Vector2> poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        public static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = Vector2.Dot(ab, ab);
            float t = len > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0;
            return a + ab * t;
        }

        public static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b) { return (p - ClosestOnSegment(p, a, b)).magnitude; }

        // True when segments ab and cd cross at a point inside both (touching ends do not count).
        public static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            return d1 * d2 < 0 && d3 * d4 < 0;
        }

        public static bool IsConvex(Vector2[] p)
        {
            int sign = 0;
            for (int i = 0; i < p.Length; i++)
            {
                float c = Cross(p[(i + 1) % p.Length] - p[i], p[(i + 2) % p.Length] - p[(i + 1) % p.Length]);
                if (Mathf.Abs(c) < 1e-9f) continue;
                int s = c > 0 ? 1 : -1;
                if (sign != 0 && s != sign) return false;
                sign = s;
            }
            return true;
        }

        // Convex pieces of a simple polygon: itself when convex, else its ear-clipped triangles.
        public static void AddConvexPieces(Vector2[] poly, List<Piece2D> pieces)
        {
            if (poly == null || poly.Length < 3) return;
            if (IsConvex(poly)) { pieces.Add(Piece2D.Polygon(poly)); return; }
            var v = new List<Vector2>(ToCcw(poly));
            int guard = v.Count * v.Count;
            while (v.Count > 3 && guard-- > 0)
            {
                for (int i = 0; i < v.Count; i++)
                {
                    Vector2 a = v[(i + v.Count - 1) % v.Count], b = v[i], c = v[(i + 1) % v.Count];
                    if (Cross(b - a, c - b) <= 0) continue;
                    bool ear = true;
                    foreach (var q in v)
                        if (q != a && q != b && q != c && Inside(new[] { a, b, c }, q)) { ear = false; break; }
                    if (!ear) continue;
                    pieces.Add(Piece2D.Polygon(new[] { a, b, c }));
                    v.RemoveAt(i);
                    break;
                }
            }
            if (v.Count == 3) pieces.Add(Piece2D.Polygon(v.ToArray()));
        }

        public static void GetExtents(Piece2D p, ref Vector2 min, ref Vector2 max)
        {
            foreach (var v in p.poly) { min = Vector2.Min(min, v); max = Vector2.Max(max, v); }
        }

        // Touching counts as overlapping.
        public static bool Overlap(Piece2D a, Piece2D b)
        {
            // No skin radius is added, so pieces must actually touch to count as overlapping;
            // Box2D pads each polygon by a small radius, so Unity's queries also report shapes
            // lying just apart.
            return !HasSeparatingAxis(a.poly, b.poly) && !HasSeparatingAxis(b.poly, a.poly);
        }

        static bool HasSeparatingAxis(Vector2[] a, Vector2[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                Vector2 e = a[(i + 1) % a.Length] - a[i];
                var axis = new Vector2(-e.y, e.x);
                if (axis == Vector2.zero) continue;
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                foreach (var v in a) { float d = Vector2.Dot(v, axis); minA = Mathf.Min(minA, d); maxA = Mathf.Max(maxA, d); }
                foreach (var v in b) { float d = Vector2.Dot(v, axis); minB = Mathf.Min(minB, d); maxB = Mathf.Max(maxB, d); }
                if (maxA < minB || maxB < minA) return true;
            }
            return false;
        }

        // Outline of the union of simple polygons: vertices closer than eps are welded, every edge is split where
        // it meets another polygon, and a piece is kept when it lies outside all the others (of two coincident
        // pieces running the same way one is kept; of two running opposite ways, an inner seam, none). The kept
        // pieces are chained into closed paths: outer ones counter-clockwise, holes clockwise.
        public static List<Vector2[]> Union(List<Vector2[]> input, float eps)
        {
            var weld = new List<Vector2>();
            var polys = new List<Vector2[]>();
            foreach (var src in input)
            {
                var p = new List<Vector2>();
                foreach (var v in src)
                {
                    var w = Weld(weld, v, eps);
                    if (p.Count == 0 || p[p.Count - 1] != w) p.Add(w);
                }
                while (p.Count > 1 && p[0] == p[p.Count - 1]) p.RemoveAt(p.Count - 1);
                if (p.Count >= 3 && Mathf.Abs(SignedArea(p)) > eps * eps) polys.Add(ToCcw(p.ToArray()));
            }

            var lo = new Vector2[polys.Count];
            var hi = new Vector2[polys.Count];
            for (int i = 0; i < polys.Count; i++)
            {
                lo[i] = new Vector2(float.MaxValue, float.MaxValue);
                hi[i] = -lo[i];
                GetExtents(Piece2D.Polygon(polys[i]), ref lo[i], ref hi[i]);
                lo[i] -= new Vector2(eps, eps);
                hi[i] += new Vector2(eps, eps);
            }
            var segs = new List<(Vector2 a, Vector2 b)>();
            var near = new List<int>();
            for (int i = 0; i < polys.Count; i++)
            {
                var P = polys[i];
                near.Clear();
                for (int j = 0; j < polys.Count; j++)
                    if (j != i && lo[j].x <= hi[i].x && lo[i].x <= hi[j].x && lo[j].y <= hi[i].y && lo[i].y <= hi[j].y) near.Add(j);
                for (int e = 0; e < P.Length; e++)
                {
                    Vector2 a = P[e], b = P[(e + 1) % P.Length], ab = b - a;
                    float len = ab.magnitude;
                    var ts = new List<float> { 0, 1 };
                    foreach (int j in near)
                    {
                        var Q = polys[j];
                        for (int f = 0; f < Q.Length; f++)
                        {
                            Vector2 c = Q[f], d = Q[(f + 1) % Q.Length];
                            if (SegmentsCross(a, b, c, d)) ts.Add(Cross(c - a, d - c) / Cross(ab, d - c));
                            if (SegmentDistance(c, a, b) < eps) ts.Add(Vector2.Dot(c - a, ab) / (len * len));
                        }
                    }
                    ts.Sort();
                    for (int k = 0; k + 1 < ts.Count; k++)
                    {
                        if ((ts[k + 1] - ts[k]) * len < eps) continue;
                        Vector2 p = a + ab * ts[k], q = a + ab * ts[k + 1];
                        if (KeepPiece(polys, near, i, p, q, eps)) segs.Add((p, q));
                    }
                }
            }

            var paths = new List<Vector2[]>();
            var used = new bool[segs.Count];
            for (int s = 0; s < segs.Count; s++)
            {
                if (used[s]) continue;
                used[s] = true;
                var path = new List<Vector2> { segs[s].a };
                Vector2 end = segs[s].b;
                while ((end - path[0]).magnitude >= eps)
                {
                    int next = -1;
                    for (int n = 0; n < segs.Count && next < 0; n++)
                        if (!used[n] && (segs[n].a - end).magnitude < eps) next = n;
                    if (next < 0) { path = null; break; }
                    used[next] = true;
                    path.Add(segs[next].a);
                    end = segs[next].b;
                }
                if (path == null) continue;
                for (int k = path.Count - 1; k >= 0 && path.Count > 2; k--)
                {
                    Vector2 prev = path[(k + path.Count - 1) % path.Count], next = path[(k + 1) % path.Count];
                    if (SegmentDistance(path[k], prev, next) < eps * 0.5f) path.RemoveAt(k);
                }
                if (path.Count >= 3) paths.Add(path.ToArray());
            }
            return paths;
        }

        static Vector2 Weld(List<Vector2> weld, Vector2 v, float eps)
        {
            foreach (var w in weld) if ((w - v).magnitude < eps) return w;
            weld.Add(v);
            return v;
        }

        static bool KeepPiece(List<Vector2[]> polys, List<int> near, int i, Vector2 p, Vector2 q, float eps)
        {
            Vector2 m = (p + q) * 0.5f, dir = q - p;
            foreach (int j in near)
            {
                var Q = polys[j];
                bool onEdge = false;
                for (int f = 0; f < Q.Length; f++)
                {
                    Vector2 c = Q[f], d = Q[(f + 1) % Q.Length];
                    if (SegmentDistance(m, c, d) >= eps) continue;
                    onEdge = true;
                    if (Vector2.Dot(d - c, dir) < 0 || j < i) return false;
                }
                if (!onEdge && Inside(Q, m)) return false;
            }
            return true;
        }
    }
}
