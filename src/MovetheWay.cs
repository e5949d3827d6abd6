/// <summary>
/// Indexed 0..3 by AIReadyMove's probabilitys, in the order of its events.
/// </summary>
public enum MovetheWay
{
    Rest,
    FindPath,
    MoveAroundForTarget,
    MoveAroundForTargetAnotherSide,
}
