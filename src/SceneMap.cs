using System;

/// <summary>
/// The room candidates of one grid cell (x, y one-based); one name is rolled by the weights in
/// probabilitys (out of 100).
/// </summary>
[Serializable]
public class SceneMap
{
    public string[] mapNames;
    public int[] probabilitys;
    public int x;
    public int y;
}
