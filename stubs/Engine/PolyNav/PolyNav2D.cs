// Plain stand-in of PolyNav2D (PolyNav): the nav area is this object's BoxCollider2D less the enabled PolyNavObstacles; point checks, edge points and paths round the obstacles.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
    public static PolyNav2D current { get; private set; }

    // How far path corners keep from the obstacles.
    public float inflateRadius = 0.1f;

    // How far inside the area an edge point is put.
    const float k_EdgeGap = 0.01f;

    // World outlines, counter-clockwise: the map box first when there is one, then the obstacles.
    List<Vector2[]> m_Polys = new List<Vector2[]>();
    List<Vector2> m_Min = new List<Vector2>(), m_Max = new List<Vector2>();
    bool m_HasMaster;
    List<Vector2> m_Nodes = new List<Vector2>();
    // Node-to-node sight, worked out when first needed: 0 unknown, 1 clear, 2 blocked.
    byte[,] m_Visible = new byte[0, 0];
    bool m_Dirty = true;

    void OnEnable() { current = this; m_Dirty = true; }
    void OnDisable() { if (current == this) current = null; }

    public void GenerateMap()
    {
        m_Dirty = true;
        Refresh();
    }

    public bool PointIsValid(Vector2 point)
    {
        Refresh();
        return IsValid(point);
    }

    // The valid point closest to `to` that can be reached in a straight line from `from` (so a step
    // into a wall slides along it and never jumps through an obstacle); with from == to, or an invalid
    // `from`, simply the valid point closest to `to`.
    public Vector2 GetCloserEdgePoint(Vector2 from, Vector2 to)
    {
        Refresh();
        return Closer(from, to);
    }

    // Straight when the way is clear, else the shortest way through the obstacles' inflated corners.
    // Both ends are first moved onto the area (the end as GetCloserEdgePoint(start, end) does). The
    // path starts at `start`; it is empty when `end` cannot be reached. The value is given at once,
    // on subscription.
    public IObservable<Vector2[]> FindPath(Vector2 start, Vector2 end)
    {
        Refresh();
        if (!IsValid(start)) start = Closer(start, start);
        if (!IsValid(end)) end = Closer(start, end);
        return System.Reactive.Linq.Observable.Return(Path(start, end));
    }

    // The map follows its box and obstacles as they are now; it is made again only when one has changed.
    void Refresh()
    {
        var polys = new List<Vector2[]>();
        var box = GetComponent<BoxCollider2D>();
        if (box != null) polys.Add(Geometry2D.ToCcw(box.ToWorld(box.LocalCorners())));
        foreach (var o in PolyNavObstacle.s_Enabled)
        {
            var p = o.WorldPoints();
            if (p != null) polys.Add(Geometry2D.ToCcw(p));
        }
        bool same = !m_Dirty && m_HasMaster == (box != null) && polys.Count == m_Polys.Count;
        for (int i = 0; same && i < polys.Count; i++) same = Same(polys[i], m_Polys[i]);
        if (same) return;
        m_Dirty = false;
        m_HasMaster = box != null;
        m_Polys = polys;
        m_Min.Clear();
        m_Max.Clear();
        foreach (var p in polys)
        {
            Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = -lo;
            Geometry2D.GetExtents(Piece2D.Polygon(p), ref lo, ref hi);
            m_Min.Add(lo);
            m_Max.Add(hi);
        }
        m_Nodes.Clear();
        float r = Mathf.Max(inflateRadius, k_EdgeGap);
        for (int k = m_HasMaster ? 1 : 0; k < polys.Count; k++)
        {
            var p = polys[k];
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[(i + p.Length - 1) % p.Length], b = p[i], c = p[(i + 1) % p.Length];
                if (Geometry2D.Cross(b - a, c - b) <= 0) continue;
                var node = b + Corner(a, b, c, false) * r;
                if (IsValid(node)) m_Nodes.Add(node);
            }
        }
        m_Visible = new byte[m_Nodes.Count, m_Nodes.Count];
    }

    static bool Same(Vector2[] a, Vector2[] b)
    {
        if (a.Length != b.Length) return false;
        for (int i = 0; i < a.Length; i++)
            if (a[i].x != b[i].x || a[i].y != b[i].y) return false;
        return true;
    }

    // Unit normal of edge ab of a counter-clockwise polygon: inward, or outward.
    static Vector2 Normal(Vector2 a, Vector2 b, bool inward)
    {
        var n = new Vector2(a.y - b.y, b.x - a.x).normalized;
        return inward ? n : -n;
    }

    // Direction from corner b along which both edges ab and bc are kept at least a unit away per unit moved.
    static Vector2 Corner(Vector2 a, Vector2 b, Vector2 c, bool inward)
    {
        Vector2 n1 = Normal(a, b, inward), n2 = Normal(b, c, inward), m = (n1 + n2).normalized;
        return m / Mathf.Max(0.5f, Vector2.Dot(m, n1));
    }

    bool InBox(int i, Vector2 lo, Vector2 hi)
    {
        return m_Min[i].x <= hi.x && lo.x <= m_Max[i].x && m_Min[i].y <= hi.y && lo.y <= m_Max[i].y;
    }

    bool IsValid(Vector2 p)
    {
        for (int i = 0; i < m_Polys.Count; i++)
        {
            bool inside = InBox(i, p, p) && Geometry2D.Inside(m_Polys[i], p);
            if (inside == (i == 0 && m_HasMaster)) continue;
            return false;
        }
        return true;
    }

    bool LineOfSight(Vector2 a, Vector2 b)
    {
        if ((a - b).sqrMagnitude < 1e-12f) return true;
        Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b);
        for (int k = 0; k < m_Polys.Count; k++)
        {
            if (!InBox(k, lo, hi)) continue;
            var p = m_Polys[k];
            for (int i = 0; i < p.Length; i++)
                if (Geometry2D.SegmentsCross(a, b, p[i], p[(i + 1) % p.Length])) return false;
        }
        return IsValid((a + b) / 2);
    }

    Vector2 Closer(Vector2 from, Vector2 to)
    {
        var candidates = new List<Vector2>();
        for (int k = 0; k < m_Polys.Count; k++)
        {
            var p = m_Polys[k];
            bool inward = k == 0 && m_HasMaster;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[(i + p.Length - 1) % p.Length], b = p[i], c = p[(i + 1) % p.Length];
                candidates.Add(Geometry2D.ClosestOnSegment(to, b, c) + Normal(b, c, inward) * k_EdgeGap);
                candidates.Add(b + Corner(a, b, c, inward) * k_EdgeGap);
            }
        }
        candidates.Sort((x, y) => (x - to).sqrMagnitude.CompareTo((y - to).sqrMagnitude));
        bool sight = from != to && IsValid(from);
        Vector2? nearest = null;
        foreach (var c in candidates)
        {
            if (!IsValid(c)) continue;
            if (!sight) return c;
            if (nearest == null) nearest = c;
            if (LineOfSight(from, c)) return c;
        }
        return nearest ?? to;
    }

    bool NodesSee(int i, int j)
    {
        if (m_Visible[i, j] == 0) m_Visible[i, j] = m_Visible[j, i] = LineOfSight(m_Nodes[i], m_Nodes[j]) ? (byte)1 : (byte)2;
        return m_Visible[i, j] == 1;
    }

    // A* over the visibility graph of the corner nodes plus both ends.
    Vector2[] Path(Vector2 start, Vector2 end)
    {
        if (LineOfSight(start, end)) return new[] { start, end };
        int n = m_Nodes.Count, s = n, e = n + 1;
        var points = new List<Vector2>(m_Nodes) { start, end };
        var g = new float[n + 2];
        var prev = new int[n + 2];
        var closed = new bool[n + 2];
        for (int i = 0; i < g.Length; i++) { g[i] = float.MaxValue; prev[i] = -1; }
        g[s] = 0;
        while (true)
        {
            int cur = -1;
            float bestF = float.MaxValue;
            for (int i = 0; i < g.Length; i++)
            {
                if (closed[i] || g[i] == float.MaxValue) continue;
                float f = g[i] + (points[i] - end).magnitude;
                if (f < bestF) { bestF = f; cur = i; }
            }
            if (cur < 0) return new Vector2[0];
            if (cur == e) break;
            closed[cur] = true;
            for (int j = 0; j < g.Length; j++)
            {
                if (closed[j] || j == s) continue;
                float d = g[cur] + (points[cur] - points[j]).magnitude;
                if (d >= g[j]) continue;
                bool seen = cur == s ? j != e && LineOfSight(start, m_Nodes[j]) : j == e ? LineOfSight(m_Nodes[cur], end) : NodesSee(cur, j);
                if (seen) { g[j] = d; prev[j] = cur; }
            }
        }
        var path = new List<Vector2>();
        for (int i = e; i >= 0; i = prev[i]) path.Add(points[i]);
        path.Reverse();
        return path.ToArray();
    }
}
