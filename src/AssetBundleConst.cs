using UnityEngine;

/// <summary>
/// AB包常量
/// 
/// 通过这个可以确保包名不出错。
/// </summary>
public class AssetBundleConst
{
    /// <summary>
    /// 初始化屏幕
    /// </summary>
    public const string Initialscreen = "initialscreen";

    /// <summary>
    /// 进度条
    /// </summary>
    public const string LoadingScreen = "loadingscreen";

    /// <summary>
    /// 主屏幕
    /// </summary>
    public const string MainScreen = "mainscreen";

    /// <summary>
    /// 确认框
    /// </summary>
    public const string ConfirmBox = "confirmbox";

    /// <summary>
    /// 火焰山
    /// </summary>
    public const string HuoYanShan = "huoyanshan";

    /// <summary>
    /// 玩家
    /// </summary>
    public const string Player = "player";

    /// <summary>
    /// 怪物
    /// </summary>
    public const string Monsters = "monsters";

    /// <summary>
    /// 战斗UI
    /// </summary>
    public const string BattleUI = "battleui";

    /// <summary>
    /// tips
    /// </summary>
    public const string TipsUI = "tipsui";


    /// <summary>
    /// bgm
    /// </summary>
    public const string BGM = "bgm";

    /// <summary>
    /// 音效
    /// </summary>
    public const string Audios = "audios";


    /// <summary>
    /// 战斗道具
    /// </summary>
    public const string BattleItem = "battleitem";

    /// <summary>
    /// 关卡截图
    /// </summary>
    public const string LevelSnapshots = "levelsnapshots";

    /// <summary>
    /// Buff
    /// </summary>
    public const string Buff = "buffs";

    /// <summary>
    /// 战斗道具图标
    /// </summary>
    public const string BattleItemIcon = "battleitemicon";
}
