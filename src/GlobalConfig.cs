using UnityEngine;

/// <summary>
/// Shared gameplay constants for skills, jumps, gravity, coins and starting items.
/// </summary>
public static class GlobalConfig
{
    /// <summary>
    /// 角色攻击技能ID
    /// </summary>
    public static readonly int ATTACK_SKILL_ID = 1;

    /// <summary>
    /// 角色翻滚技能ID
    /// </summary>
    public static readonly int DODGE_SKILL_ID = 2;

    /// <summary>
    /// 冲刺技能ID
    /// </summary>
    public static readonly int RUSH_SKILL_ID = 1;

    /// <summary>
    /// 下砸攻击技能
    /// </summary>
    public static readonly int JUMP_ATTACK_SKILL_ID = 4;

    public static readonly int HORSE_ATTACK_SKILL_ID = 5;


    /// <summary>
    /// 技能id技能槽偏移
    /// </summary>
    public static readonly int SKILL_SLOT_OFFSET = 5;


    public static readonly int ATTACTK_CATCH_SKILL_ID = 10;


    /// <summary>
    /// 跳跃的力度X
    /// </summary>
    public static readonly int JUMP_FORCE_X = 5;
    /// <summary>
    /// 跳跃的力度Y
    /// </summary>
    public static readonly int JUMP_FORCE_Y = 15;

    /// <summary>
    /// 跳跃攻击限制高度
    /// </summary>
    public static readonly float LIMIT_JUMP_ATTACK_HEIGHT = 0.5f;

    /// <summary>
    /// 下砸停顿的时间
    /// </summary>
    public static readonly float DOWN_STAY_TIME = 0.5f;

    /// <summary>
    /// 重力
    /// </summary>
    public static readonly float GRAVITY = -49.05f;

    #region 钱币

    /// <summary>
    /// 金币旋转速度
    /// </summary>
    public static readonly float COIN_ROTATE_SPEED = 360 * 3;

    /// <summary>
    /// 旋转时间
    /// </summary>
    public static readonly float COIN_ROTATE_TIME = 1;

    /// <summary>
    /// 金币抛出飞的距离上限
    /// </summary>
    public static readonly float COIN_LOCAL_FLY_DIS = 1.5f;

    /// <summary>
    /// 抛出飞行时间
    /// </summary>
    public static readonly float COIN_LOCAL_FLY_TIME = 0.2f;

    /// <summary>
    /// 金币停留的时间
    /// </summary>
    public static readonly float COIN_STAY_TIME = 4;

    #endregion

    /// <summary>
    /// 升级点数
    /// </summary>
    public static readonly int UP_POINT_PER_LEVEL = 1;

    /// <summary>
    /// 默认的战斗物品
    /// </summary>
    public static readonly int[] DEFAULT_BATTLE_ITEMS = {1002 ,1003 };

    public static readonly string defaultSkin = "indel";

    /// <summary>
    /// Slot paths inside the skin hierarchy; BODY_SLOT reuses the head and first weapon paths.
    /// </summary>
    public static readonly string[] HEAD_SLOT = new string[] { "body/tou2" };
    public static readonly string[] WEAPON_SLOT = new string[] { "body/wuqi", "body/wuqi2" };
    public static readonly string[] BODY_SLOT = new string[] { "body/tou2" , "body/wuqi" };
}
