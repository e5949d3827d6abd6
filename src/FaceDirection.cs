/// <summary>
/// Facing or travel direction; Not means none (entering a level at its default spawn).
/// </summary>
public enum FaceDirection
{
    Not,
    LEFT,
    RIGHT,
    UP,
    DOWN,
}
