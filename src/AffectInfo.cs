using System;

/// <summary>
/// What a talent adds to the skill affectSkillId.
/// </summary>
[Serializable]
public struct AffectInfo
{
    public int affectSkillId;
    public int force;
    public int damageAdd;
    public float damageRate;
    public float moveSpeedScale;
    public AddBuffInfo[] buffs;
}
