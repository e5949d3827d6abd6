/// <summary>
/// Skill is 0 and the default value; Buff is 1.
/// </summary>
public enum BeatenTpye
{
    Skill,
    Buff,
}
