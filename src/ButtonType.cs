/// <summary>
/// Down, Up and Hold are numbered 0 to 2, and Down is the default.
/// </summary>
public enum ButtonType
{
    Down,
    Up,
    Hold,
}
