// Plain stand-in of PolyNavObstacle (PolyNav): an enabled obstacle cuts its collider's shape out of the PolyNav2D map.
using System.Collections.Generic;
using UnityEngine;

public class PolyNavObstacle : MonoBehaviour
{
    public enum ShapeType { Polygon, Box }

    public ShapeType shapeType = ShapeType.Polygon;

    internal static readonly List<PolyNavObstacle> s_Enabled = new List<PolyNavObstacle>();

    void OnEnable() { s_Enabled.Add(this); }
    void OnDisable() { s_Enabled.Remove(this); }

    // The box's corners in its local space (offset included), counter-clockwise from the bottom left:
    // [0] bottom left, [1] bottom right, [2] top right, [3] top left (BoxColliderPos heads for [0]/[1]
    // from below and [3]/[2] from above).
    public static Vector2[] GetBoxCollider2D(BoxCollider2D box)
    {
        var c = box.LocalCorners();
        for (int i = 0; i < c.Length; i++) c[i] += box.offset;
        return c;
    }

    // The obstacle's world outline (x, y), read from its collider now; null when it has none.
    internal Vector2[] WorldPoints()
    {
        var box = GetComponent<BoxCollider2D>();
        var poly = GetComponent<PolygonCollider2D>();
        Vector2[] w = shapeType == ShapeType.Box && box != null ? box.ToWorld(box.LocalCorners())
            : poly != null ? poly.ToWorld(poly.points)
            : box != null ? box.ToWorld(box.LocalCorners()) : null;
        return w == null || w.Length < 3 ? null : w;
    }
}
