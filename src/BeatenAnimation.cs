/// <summary>
/// Ordinary is 0 and the default value; Strong is 1.
/// </summary>
public enum BeatenAnimation
{
    Ordinary,
    Strong,
}
