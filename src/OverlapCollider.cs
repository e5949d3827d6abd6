using UnityEngine;

/// <summary>
/// The colliders found by UnityExtend.OverlapColliderDefault: the first num entries of result.
/// </summary>
public struct OverlapCollider
{
    public int num;
    public Collider2D[] result;
}
