// Plain stand-in of spine-unity's SkeletonUtility (Spine): turns a bounding box attachment into a PolygonCollider2D.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Adds a PolygonCollider2D whose points are the box's vertex pairs, read in order; gives null
    /// for a null box.
    /// </summary>
    public class SkeletonUtility : MonoBehaviour
    {
        public static PolygonCollider2D AddBoundingBoxAsComponent(BoundingBoxAttachment box, GameObject gameObject, bool isTrigger = true)
        {
            if (box == null) return null;
            var collider = gameObject.AddComponent<PolygonCollider2D>();
            collider.isTrigger = isTrigger;
            var points = new Vector2[box.Vertices.Length / 2];
            for (int i = 0; i < points.Length; i++) points[i] = new Vector2(box.Vertices[i * 2], box.Vertices[i * 2 + 1]);
            collider.points = points;
            return collider;
        }
    }
}
