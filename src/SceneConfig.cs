using System;

/// <summary>
/// One level: its room grid (boxPos = columns x rows), start and exit rooms (one-based), and the
/// room candidates per cell. Unlocked means cleared and is kept in the saved data.
/// </summary>
[Serializable]
public class SceneConfig
{
    public int id;
    public string name;
    public string desc;
    /// <summary>
    /// Index of the level's icon in the sign sprites.
    /// </summary>
    public int sign;
    public int previoursId;
    public int exp;
    public ScenePos boxPos;
    public ScenePos startPos;
    public ScenePos endPos;
    public SceneMap[] SceneMap;

    /// <summary>
    /// The rolled room name per cell [y, x], made when the level starts.
    /// </summary>
    [NonSerialized]
    public string[,] mapName;

    public bool Unlocked
    {
        get { return DataManager.GetKey("SceneUnlocked-" + id, false); }
        set { DataManager.SetKey("SceneUnlocked-" + id, value); }
    }
}
