/// <summary>
/// Single, Line and Sphere are numbered 0 to 2, and Single is the default.
/// </summary>
public enum ExcavatorReleaseType
{
    Single,
    Line,
    Sphere,
}
