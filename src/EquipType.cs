/// <summary>
/// One body slot per value, in CustomVars' slot order (HEAD_SLOT, WEAPON_SLOT, BODY_SLOT).
/// </summary>
public enum EquipType
{
    HEAD,
    WEAPON,
    BODY,
}
