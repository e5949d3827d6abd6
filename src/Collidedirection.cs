/// <summary>
/// Note is 0 and the default value, L is 1 and R is 2.
/// </summary>
public enum Collidedirection
{
    Note,
    L,
    R,
}
