/// <summary>
/// What a buff added again does: Replace restarts its timer, Time extends it, Effect adds a stack.
/// </summary>
public enum PileType
{
    Replace,
    Time,
    Effect,
}
