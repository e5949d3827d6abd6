/// <summary>
/// How a visited room is drawn: the sprite of its door layout and its turn in degrees.
/// </summary>
public class MapBoxInfo
{
    public int spriteIndex;
    public float EulerAnglesZ;
}
