/// <summary>
/// Marks a room trap.
/// </summary>
public interface ITrap
{
}
