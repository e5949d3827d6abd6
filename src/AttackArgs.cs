using System;

/// <summary>
/// One hit of an AttackSkill: damage 0 or less means work it out from the stats (with
/// damageCoef and the skill's buff at buffIndex); the target must be within depthUp/depthDown.
/// </summary>
[Serializable]
public class AttackArgs
{
    public int damage;
    public int force;
    public float depthUp;
    public float depthDown;
    public int buffIndex;
    public float damageCoef;
}
