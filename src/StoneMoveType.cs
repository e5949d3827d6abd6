/// <summary>
/// Names two axes of movement, Horizontal and Vertical, with no other members.
/// </summary>
public enum StoneMoveType
{
    Horizontal,
    Vertical,
}
