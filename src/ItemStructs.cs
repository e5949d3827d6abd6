/*
 * Serializable data shapes for config and saves: asset and prop pairs, item definitions, and
 * equipment definitions with per-level props and upgrade costs.
 */
using System;
using UnityEngine;

[Serializable]
public struct AssetPair
{
	public AssetType type;

	public int value;

	public AssetPair(AssetType type, int value)
	{
		this.type = type;
		this.value = value;
	}
}

[Serializable]
public struct PropPair
{
	public PropType type;

	public int value;

	/// <summary>
	/// Carried alongside the flat value; buffs add it, the props sums read only value.
	/// </summary>
	public float percent;

	public PropPair(PropType type, int value, float percent)
	{
		this.type = type;
		this.value = value;
		this.percent = percent;
	}
}

/// <summary>
/// 道具
/// </summary>
[Serializable]
public class ItemData
{
	// 全局ID
	public int id;
	public string name;
	public string desc;
	public ItemQuality quality;
	public Sprite sprite;
	public GameObject prefab;
	public int buffId;

	/// <summary>
	/// Virtual so that each data type rebuilds its matching entity class from saved JSON.
	/// </summary>
	public virtual ItemEntity FromJson(string json)
	{
		return JsonUtility.FromJson<ItemEntity>(json);
	}
}

/// <summary>
/// 装备
/// </summary>
[Serializable]
public class EquipData : ItemData
{
	[Serializable]
	public struct CostInfo
	{
		public int itemId;
		public int count;
	}

	[Serializable]
	public struct ImproveInfo
	{
		/// <summary>
		/// The items and amounts needed for one upgrade step.
		/// </summary>
		public CostInfo[] costs;
	}

	public Sprite icon;
	public EquipType type;
	public string equipType;
	public string suitId;
	public int unlockPrice;
	public int fullLevelAffectId;
	public int limitLevel;

	public PropData[] props;

	public ImproveInfo[] improveInfos;

	/// <summary>
	/// Yields an EquipEntity, so the saved level and timestamp come back with the item.
	/// </summary>
	public override ItemEntity FromJson(string json)
	{
		return JsonUtility.FromJson<EquipEntity>(json);
	}
}

[Serializable]
public struct PropData
{
	public PropType type;
	public int value;
	/// <summary>
	/// Added once per equipment level on top of value; PropsManager computes value plus level times
	/// increase.
	/// </summary>
	public int increase;

	public PropData(PropType type, int value, int increase)
	{
		this.type = type;
		this.value = value;
		this.increase = increase;
	}
}
