using UnityEngine;

/// <summary>
/// Base for throwable item configs. Bombs and poisons extend the sphere variant, while flying
/// knives extend this class directly, so only sphere items carry the gravity, bounce and rotation
/// fields.
/// </summary>
[System.Serializable]
public class BattleItemData
{
	public int id;
    public string name;
	//物品的图标名字
    public string iconAssetName;
    //实体物体名字
	public string assetName;
	//实体打出来的坐标相对于英雄中心的偏移值
	public Vector2 offsetPos;
    //物品投射出去的初始距离
    public int distance;
    //物体在角色前面的时候的z轴偏差深度
    public float upDepth;
    //物体在角色后面的时候的z轴偏差深度
    public float downDepth;
    //物品描述
    public string des;
}

/// <summary>
/// 球型道具配置信息
/// </summary>
[System.Serializable]
public class BattleSphereItemData : BattleItemData
{
    //掉落时重力
    public float gravity;
    //落地时弹跳的高度
    public float angles;
    //旋转速度
    public float rotateSpeed;
}

/// <summary>
/// 炸弹的配置信息
/// </summary>
[System.Serializable]
public class BattleBombItemData : BattleSphereItemData
{
    //伤害的数值
    public int damage;
}

/// <summary>
/// 毒药的配置信息
/// </summary>
[System.Serializable]
public class BattlePoisonItemData : BattleSphereItemData
{
    //存活的时间
    public float holdTime;
    //一个游戏道具，给我造成的效果
    public int BuffData;
    //对宠物的一个游戏道具
    public int buffData1;
}

/// <summary>
/// 飞镖的配置信息
/// </summary>
[System.Serializable]
public class BattleFlyingknifeItemData : BattleItemData
{
    //伤害的数值
    public int damage;
    //存活的时间
    public float holdTime;
}
