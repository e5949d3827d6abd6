using System;
using UnityEngine;

/// <summary>
/// Sent with OnRoleDamaged: the damage dealt, where, and an HP fraction 0..1.
/// </summary>
public class RoleDamegeEventArgs : EventArgs
{
    public readonly int damage;
    public readonly Vector3 point;
    public readonly float hpPercent;

    public RoleDamegeEventArgs(int damage, Vector3 point, float hpPercent)
    {
        this.damage = damage;
        this.point = point;
        this.hpPercent = hpPercent;
    }
}
