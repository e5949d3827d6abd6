/// <summary>
/// What a role rides: the mount's Avatar plays the rider's animations.
/// </summary>
public class Mount
{
    public Avatar avatar;
}
