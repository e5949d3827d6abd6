/// <summary>
/// Two modes, Once and Loop, with Once as the default value.
/// </summary>
public enum TrapType
{
    Once,
    Loop,
}
