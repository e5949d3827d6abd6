/*
 * A bag entity for equipment. It adds an upgrade level that starts at 0 and a creation timestamp,
 * and both are serialized with the item's JSON.
 */
using UnityEngine;

/// <summary>
/// 玩家身上的装备实例，具有不同等级
/// </summary>
public sealed class EquipEntity : ItemEntity
{
	[SerializeField]
	private int m_Level;
	[SerializeField]
	private int m_Timestamp;

	public EquipEntity()
	{
	}

	public EquipEntity(int id, EquipData item)
		: base(id, item)
	{
		m_Level = 0;
		m_Timestamp = GameUtils.GetNow();
	}

	public EquipData Equip => Item as EquipData;

	public int Level
	{
		get
		{
			return m_Level;
		}
		set
		{
			m_Level = value;
		}
	}

	public int Timestamp => m_Timestamp;
}
