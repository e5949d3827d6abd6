/// <summary>
/// Stored as an int under "PlayerCareer"; 0 when never set.
/// </summary>
public enum Career
{
    Default,
}
