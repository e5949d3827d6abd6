using System;
using System.Linq;

public static class CustomExtends
{
    public static bool CheckCost(this AssetPair cost)
    {
        return GameManager.Instance.itemManager.GetAsset(cost.type) >= cost.value;
    }

    public static bool CheckCosts(this AssetPair[] costs)
    {
        return Array.TrueForAll(costs, CheckCost);
    }

    public static void DoCosts(this AssetPair[] costs)
    {
        ItemManager itemManager = GameManager.Instance.itemManager;
        foreach (AssetPair cost in costs)
        {
            itemManager.AddAsset(cost.type, -cost.value);
        }
    }

    /// <summary>
    /// e.g. "100金币,2钻石".
    /// </summary>
    public static string GetAssetsString(this AssetPair[] costs)
    {
        return string.Join(",", costs.Select(cost => cost.value + AssetNames.GetUIName(cost.type)));
    }

    /// <summary>
    /// The change from one value to another in rich text: a green up arrow for a rise, a red down
    /// arrow for a fall, nothing when equal.
    /// </summary>
    public static string GetSymbolByVal(int from, int to, string deltaText)
    {
        if (to > from)
        {
            return "<color=#00ff00>↑" + deltaText + "</color>";
        }
        if (to < from)
        {
            return "<color=#ff0000>↓" + deltaText + "</color>";
        }
        return string.Empty;
    }
}
