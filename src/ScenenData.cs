using System.Collections.Generic;

/// <summary>
/// What a visited room keeps, by SceneItemController id: alive or destroyed, and saved Data.
/// </summary>
public class ScenenData
{
    public Dictionary<int, bool> destroyDic;
    public Dictionary<int, object> statusDic;
}
