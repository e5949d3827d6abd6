/// <summary>
/// Two trigger kinds, Triger and Destroy, valued 0 and 1.
/// </summary>
public enum TrapTriggerType
{
    Triger,
    Destroy,
}
