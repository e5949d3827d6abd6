/// <summary>
/// A mini-map room: Show = visited, Hide = not seen yet, Unknown = seen beside a visited room,
/// EndPos = the exit room.
/// </summary>
public enum MapBoxStatus
{
    Show,
    Hide,
    Unknown,
    EndPos,
}
