/// <summary>
/// ON_ATTACK_ENEMY is the only member, value 0 and the default.
/// </summary>
public enum AffectTriggerType
{
    ON_ATTACK_ENEMY,
}
