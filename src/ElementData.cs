using System;

/// <summary>
/// One element level: the cost to reach the next one and the props it gives.
/// </summary>
[Serializable]
public class ElementData
{
    public AssetPair[] costs;
    public PropPair[] props;
}
