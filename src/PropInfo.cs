/*
 * Lookup tables that turn game enums into display text and colours by casting the enum to an array
 * index. Each enum's order must therefore match its array, and an out-of-range value throws
 * IndexOutOfRangeException. PropInfos also builds before-and-after rows for comparing two property
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PropInfos
{
    private struct PropInfo
    {
        public string format;
        public float rate;
        public string name;
        public PropInfo(string name, float rate, string format)
        {
            this.format = format;
            this.rate = rate;
            this.name = name;
        }
    }

    /// <summary>
    /// Twelve entries indexed by (int)PropType; rate scales the stored integer before format is
    /// applied.
    /// </summary>
    private static PropInfo[] infos = new PropInfo[]{
        new PropInfo("体力", 1,"{0}"),
        new PropInfo("攻击", 1,"{0}"),
        new PropInfo("防御", 1,"{0}"),
        new PropInfo("攻速", 0.1f,"{0:N1}%"),
        new PropInfo("移速", 0.1f,"{0:N1}%"),
        new PropInfo("暴击", 0.1f,"{0:N1}%"),
        new PropInfo("爆伤", 0.1f,"{0:N1}%"),
        new PropInfo("重量", 1f,"{0}"),
        new PropInfo("吸血", 0.1f,"{0:N1}%"),
        new PropInfo("杀回", 0.1f,"{0:N1}%"),
        new PropInfo("伤升", 0.1f,"{0:N1}%"),
        new PropInfo("伤免", 0.1f,"{0:N1}%"),
    };

    public static string GetFormat(PropType type, int val)
    {
        // Example: rate 0.1 with format {0:N1}% turns 125 into 12.5%, and rate 1 with {0} prints
        // 30 as 30.
        return string.Format(infos[(int)type].format, val* infos[(int)type].rate);
    }
    public static string GetUIName(PropType type)
    {
        return infos[(int)type].name;
    }

    public static PropCompareData[] GetComparedList(PropPair[] t1, PropPair[] t2)
    {
        List<PropCompareData> ret = new List<PropCompareData>();
        // Every t1 entry gets a row holding t2's value for the same type; if t2 lacks that type,
        // Array.Find yields default(PropPair).
        for (int i = 0; i < t1.Length; i++)
        {
            PropPair iPair1 = t1[i];
            var iPair2 = Array.Find(t2, (tt2) => tt2.type == iPair1.type);
            ret.Add(new PropCompareData(iPair1.type, iPair1.value, iPair2.value));
        }
        for (int i = 0; i < t2.Length; i++) //判断还没有在原装备上的属性
        {
            PropPair iPair2 = t2[i];
            var idx1 = Array.FindIndex(t1, (tt1) => tt1.type == iPair2.type);
            if (idx1 == -1)
            {
                // Types found only in t2 are appended with fromVal 0. Example: t1 {A 10} and t2 {A
                // 12, B 5} give (A, 10, 12) then (B, 0, 5).
                ret.Add(new PropCompareData(iPair2.type, 0, iPair2.value));
            }
        }
        return ret.ToArray();
    }
}

public struct PropCompareData
{
    public PropType type;
    public int fromVal;
    public int toVal;

    public PropCompareData(PropType type, int fromVal, int toVal)
    {
        this.type = type;
        this.fromVal = fromVal;
        this.toVal = toVal;
    }
}

public static class QualityNames
{
    /// <summary>
    /// names, colorNames and colors are parallel arrays of five entries each, indexed by
    /// (int)ItemQuality.
    /// </summary>
    private static string[] names = new string[] { "普通", "优秀", "精良", "史诗", "传说" };
    public static string GetColorName(ItemQuality grade)
    {
        return colorNames[(int)grade];
    }

    public static Color GetColor(ItemQuality grade)
    {
        return colors[(int)grade];
    }

    public static string GetName(ItemQuality grade)
    {
        return names[(int)grade];
    }

    private static string[] colorNames = new string[] { "white", "green", "blue", "purple", "orange" };
    /// <summary>
    /// Channels are 0–255 values divided down to the 0–1 range.
    /// </summary>
    private static Color[] colors = new Color[] { Color.white, new Color(37 / 255f, 244 / 255f, 86 / 255f), new Color(46 / 255f, 178 / 255f, 233 / 255f), new Color(233 / 255f, 46 / 255f, 231 / 255f), new Color(243 / 255f, 166 / 255f, 0 / 255f) };
}

public class AssetNames
{
    /// <summary>
    /// Parallel arrays indexed by (int)AssetType; Get reads names and GetUIName reads UINames.
    /// </summary>
    private static string[] names = new string[] { "Coin", "Diamond", "Enegy" };
    private static string[] UINames = new string[] { "金币", "钻石", "元素能量" };

    public static string Get(AssetType asset)
    {
        return names[(int)asset];
    }

    public static string GetUIName(AssetType type)
    {
        return UINames[(int)type];
    }
}

public static class EvalutateInfo
{
    public static bool IsLessThan(EvalutateType type)
    {
        // Returns true only for TIME, HIT_COUNT and DRINK_COUNT; every other type gives false.
        return type == EvalutateType.TIME || type == EvalutateType.HIT_COUNT || type == EvalutateType.DRINK_COUNT;
    }

    /// <summary>
    /// Eight templates indexed by (int)EvalutateType. GetFormat returns them unformatted, so the
    /// caller still has to fill {0}, and the first template has no placeholder.
    /// </summary>
    private static string[] names = new string[] { "通关关卡", "通关时间小于{0}秒", "唐僧血量大于{0}%", "悟空血量大于{0}%", "受击次数小于{0}次", "喝血次数小于{0}次", "最大连击大于{0}次" , "宝石数大于{0}%"};

    public static string GetFormat(EvalutateType type)
    {
        return names[(int)type];
    }
}
