/// <summary>
/// Up is 0 and the default value; Down is 1.
/// </summary>
public enum JumpType
{
    Up,
    Down,
}
