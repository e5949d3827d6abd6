/*
 * Holds game-wide tuning values (coin pickup motion, attribute points, default items, bone slot
 * names, revive cost, starting assets and loadout) in one ScriptableObject asset that code reaches
 * through the static Instance.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Config/CustomVars")]
public class CustomVars : ScriptableObject
{
    /// <summary>
    /// Nothing in this class assigns it, so it stays null until some code stores the loaded asset,
    /// and member reads before that throw.
    /// </summary>
    public static CustomVars Instance { get; set; }

    [FieldName("默认皮肤")]
    public string defaultSkin;

    [FieldName("捡金币旋转速度")]
    public float COIN_ROTATE_SPEED;

    [FieldName("捡金币旋转时间")]
    public float COIN_ROTATE_TIME;

    [FieldName("金币从脚下到头顶的距离")]
    public float COIN_LOCAL_FLY_DIS;

    [FieldName("金币从脚下到头顶的时间")]
    public float COIN_LOCAL_FLY_TIME;

    [FieldName("金币停留时间")]
    public float COIN_STAY_TIME;

    [Tooltip("金币掉落的范围")]
    public Vector3 COIN_DROP_SCOPE;

    [Tooltip("对话框的边框大小")]
    public Vector2 TALK_BORDER;

    [Tooltip("重置属性的消耗")]
    public AssetPair[] RESET_POINT_COSTS;

    [FieldName("人物初始属性点")]
    public int PLAYER_DEFUALT_POINT;

    [FieldName("每次升级赠送的属性点")]
    public int UP_POINT_PER_LEVEL;

    [FieldName("默认的道具")]
    public int[] DEFAULT_BATTLE_ITEMS;

    [FieldName("头骨骼名字")]
    public string[] HEAD_SLOT;

    [FieldName("武器骨骼名字")]
    public string[] WEAPON_SLOT;

    [FieldName("身体骨骼名字")]
    public string[] BODY_SLOT;

    [FieldName("死亡复活消耗钻石")]
    public int RELIVE_COST_DIAMOND;

    [Tooltip("元素技能的槽")]
    public int[] ELEMENT_SLOT_INDEXS;

    [Tooltip("默认资产")]
    [ElementName("金币", "钻石", "灵魂石")]
    public int[] DEFAULT_ASSETS;

    [Tooltip("默认的装备")]
    public int[] DEFAULT_EQUIPS;

    [Tooltip("默认装载的技能")]
    public int[] DEFAULT_SKILLS;
}
