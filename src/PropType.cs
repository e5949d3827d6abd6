/// <summary>
/// The role stats, 0..11 in the order of PropInfos' names: props arrays are indexed by it.
/// </summary>
public enum PropType
{
    HP,
    ATTACK,
    DEFENSE,
    ATTACK_SPEED,
    MOVE_SPEED,
    CRIT_PROP,
    CRIT_RATE,
    WEIGHT,
    SUCK,
    KILL_RETURN_HP,
    DAMAGE_ADDTITION,
    DAMAGE_DERATE,
}
