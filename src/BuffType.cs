/// <summary>
/// Sustained is 0 and the default value; Interval is 1.
/// </summary>
public enum BuffType
{
    Sustained,
    Interval,
}
