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

    Vector2[] m_Master;
    List<Vector2[]> m_Obstacles = new List<Vector2[]>();
    List<Vector2> m_Nodes = new List<Vector2>();
    bool[,] m_Visible;
    bool m_Dirty = true;

    static PolyNav2D() { PlayerLoop.OnReset += () => current = null; }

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

    // Straight when the way is clear, else the shortest way through the obstacles' inflated corners;
    // both ends are first moved onto the area. The path starts at `start`; it is empty when `end`
    // cannot be reached. The value is given at once, on subscription.
    public IObservable<Vector2[]> FindPath(Vector2 start, Vector2 end)
    {
        Refresh();
        if (!IsValid(start)) start = Closer(start, start);
        if (!IsValid(end)) end = Closer(end, end);
        return System.Reactive.Linq.Observable.Return(Path(start, end));
    }

    void Refresh()
    {
        var box = GetComponent<BoxCollider2D>();
        var master = box != null ? Geometry2D.ToCcw(box.ToWorld(box.LocalCorners())) : null;
        var obstacles = new List<Vector2[]>();
        foreach (var o in PolyNavObstacle.s_Enabled)
        {
            var p = o.WorldPoints();
            if (p != null) obstacles.Add(Geometry2D.ToCcw(p));
        }
        bool same = !m_Dirty && Same(master, m_Master) && obstacles.Count == m_Obstacles.Count;
        for (int i = 0; same && i < obstacles.Count; i++) same = Same(obstacles[i], m_Obstacles[i]);
        if (same) return;
        m_Dirty = false;
        m_Master = master;
        m_Obstacles = obstacles;
        m_Visible = null;
        m_Nodes.Clear();
        float r = Mathf.Max(inflateRadius, k_EdgeGap);
        foreach (var p in obstacles)
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[(i + p.Length - 1) % p.Length], b = p[i], c = p[(i + 1) % p.Length];
                if (Geometry2D.Cross(b - a, c - b) <= 0) continue;
                var node = b + Corner(a, b, c, false) * r;
                if (IsValid(node)) m_Nodes.Add(node);
            }
    }

    static bool Same(Vector2[] a, Vector2[] b)
    {
        if (a == null || b == null) return a == b;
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
        return m / Mathf.Max(0.5f, Geometry2D.Dot(m, n1));
    }

    bool IsValid(Vector2 p)
    {
        if (m_Master != null && !Geometry2D.Inside(m_Master, p)) return false;
        foreach (var o in m_Obstacles) if (Geometry2D.Inside(o, p)) return false;
        return true;
    }

    IEnumerable<Vector2[]> Polygons()
    {
        if (m_Master != null) yield return m_Master;
        foreach (var o in m_Obstacles) yield return o;
    }

    bool LineOfSight(Vector2 a, Vector2 b)
    {
        if ((a - b).sqrMagnitude < 1e-12f) return true;
        foreach (var p in Polygons())
            for (int i = 0; i < p.Length; i++)
                if (Geometry2D.SegmentsCross(a, b, p[i], p[(i + 1) % p.Length])) return false;
        return IsValid((a + b) / 2);
    }

    Vector2 Closer(Vector2 from, Vector2 to)
    {
        var candidates = new List<Vector2>();
        foreach (var p in Polygons())
        {
            bool inward = p == m_Master;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[(i + p.Length - 1) % p.Length], b = p[i], c = p[(i + 1) % p.Length];
                candidates.Add(Geometry2D.ClosestOnSegment(to, b, c) + Normal(b, c, inward) * k_EdgeGap);
                candidates.Add(b + Corner(a, b, c, inward) * k_EdgeGap);
            }
        }
        bool sight = from != to && IsValid(from);
        Vector2 best = to, bestSeen = to;
        float dist = float.MaxValue, distSeen = float.MaxValue;
        foreach (var c in candidates)
        {
            if (!IsValid(c)) continue;
            float d = (c - to).sqrMagnitude;
            if (d < dist) { dist = d; best = c; }
            if (sight && d < distSeen && LineOfSight(from, c)) { distSeen = d; bestSeen = c; }
        }
        return distSeen < float.MaxValue ? bestSeen : best;
    }

    // A* over the visibility graph of the corner nodes plus both ends.
    Vector2[] Path(Vector2 start, Vector2 end)
    {
        if (LineOfSight(start, end)) return new[] { start, end };
        int n = m_Nodes.Count;
        if (m_Visible == null)
        {
            m_Visible = new bool[n, n];
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                    m_Visible[i, j] = m_Visible[j, i] = LineOfSight(m_Nodes[i], m_Nodes[j]);
        }
        var points = new List<Vector2>(m_Nodes) { start, end };
        int s = n, e = n + 1;
        var toEnd = new bool[n];
        for (int i = 0; i < n; i++) toEnd[i] = LineOfSight(m_Nodes[i], end);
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
                bool seen = cur == s ? (j == e || LineOfSight(start, m_Nodes[j])) : j == e ? toEnd[cur] : m_Visible[cur, j];
                if (!seen) continue;
                float d = g[cur] + (points[cur] - points[j]).magnitude;
                if (d < g[j]) { g[j] = d; prev[j] = cur; }
            }
        }
        var path = new List<Vector2>();
        for (int i = e; i >= 0; i = prev[i]) path.Add(points[i]);
        path.Reverse();
        return path.ToArray();
    }
}
