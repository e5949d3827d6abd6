/*
 * Payload types for combat: RestoreHpArgs carries a heal amount and a position, and DamageArgs is
 * an immutable hit description whose optional arguments default to an ordinary skill hit facing
 * left.
 */
using UnityEngine;

public class RestoreHpArgs
{
	public int restoreNum;
	public Vector3 point;
}

/// <summary>
/// Deriving from UnityEngine.Object lets BattleObject.SendDamage store an instance in a PlayMaker
/// FsmObject variable.
/// </summary>
public class DamageArgs : Object
{
	public readonly int damage;
	public readonly int force;
	public readonly  Vector3 attackerPoint;
	public readonly Vector3 point;
    public readonly FaceDirection forcedDirection;
    public readonly BeatenAnimation beatenAnimation;
    public readonly BeatenTpye beatenTpye;

    public DamageArgs(int damage, int force, Vector3 attackerPoint, Vector3 point, FaceDirection forcedDirection = FaceDirection.LEFT, BeatenAnimation beatenAnimation = BeatenAnimation.Ordinary,BeatenTpye beatenTpye = BeatenTpye.Skill)
    {
        this.damage = damage;
        this.force = force;
        this.attackerPoint = attackerPoint;
        this.point = point;
        this.forcedDirection = forcedDirection;
        this.beatenAnimation = beatenAnimation;
        this.beatenTpye = beatenTpye;
    }
}
