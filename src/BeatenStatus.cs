/// <summary>
/// There are six members numbered 0 to 5, with None as the default value.
/// </summary>
public enum BeatenStatus
{
    None,
    NoBeaten,
    Beaten,
    BeatenMove,
    KnockDown,
    BeatenFly,
}
