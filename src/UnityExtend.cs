using UnityEngine;

public static class UnityExtend
{
    private const int MaxOverlaps = 64;

    /// <summary>
    /// Whether the target stands within the depth band of self: at most upDepth above it and
    /// downDepth below it on y, which is the depth axis of the 2D rooms.
    /// </summary>
    public static bool CheckDepth(this Transform self, Transform target, float upDepth, float downDepth)
    {
        float depth = target.position.y - self.position.y;
        return depth <= upDepth && depth >= -downDepth;
    }

    /// <summary>
    /// The colliders overlapping this one on the hit-box layer (LayersMgr.ContactFilter2D).
    /// </summary>
    public static OverlapCollider OverlapColliderDefault(this Collider2D collider)
    {
        OverlapCollider overlap;
        overlap.result = new Collider2D[MaxOverlaps];
        overlap.num = collider.OverlapCollider(LayersMgr.ContactFilter2D, overlap.result);
        return overlap;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }

    /// <summary>
    /// Sets the local rotation about x, keeping y and z.
    /// </summary>
    public static void RotateX(this Transform transform, float angle)
    {
        Vector3 euler = transform.localEulerAngles;
        euler.x = angle;
        transform.localEulerAngles = euler;
    }

    /// <summary>
    /// Sets the local rotation about y, keeping x and z.
    /// </summary>
    public static void RotateY(this Transform transform, float angle)
    {
        Vector3 euler = transform.localEulerAngles;
        euler.y = angle;
        transform.localEulerAngles = euler;
    }

    /// <summary>
    /// Faces x toward dir (1 or -1) keeping the size, so calling it again does not flip back.
    /// </summary>
    public static void ScaleX(this Transform transform, float dir)
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * dir;
        transform.localScale = scale;
    }
}
