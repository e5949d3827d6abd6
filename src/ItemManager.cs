/*
 * Keeps owned items as a dictionary of entities keyed by item id. Each entity is saved as JSON
 * under itemPrev plus its id, the list of owned ids under "Bag", and the worn ids under
 * "BodyEquip". Assets are ordinary bag items whose id is the AssetType value plus one. Dressing
 * fills one slot per EquipType, pushes the worn set to PropsManager and then publishes
 * BodyEquipChanged. Battle items and the chosen battle-item slots are loaded lazily and stored as
 * wrapped JSON arrays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// The count of one battle item; the whole list is serialized under a single key through
/// JsonArrayHelper.
/// </summary>
[Serializable]
public class BattleItemEntity
{
	public int id;
	public int num;
}

/// <summary>
/// 管理为背包中的道具，以及装备，
/// 添加科删除装备，以及添加实物等，当对应变化的时候需要消息通知其他模块!
/// 在游戏启动的时候会取出所有信息，在退出的时候会保存信息
/// </summary>
public class ItemManager : GameModule
{
	/// <summary>
	/// Every owned item, keyed by item id; each entry also has its own saved JSON under itemPrev
	/// plus the id.
	/// </summary>
	private Dictionary<int, ItemEntity> m_Bag = new Dictionary<int, ItemEntity>();
	/// <summary>
	/// One worn slot per EquipType value, indexed by the enum's int value; null means the slot is
	/// empty.
	/// </summary>
	private EquipEntity[] m_BodyEquips = new EquipEntity[GameUtils.GetEnumCount<EquipType>()];
	private List<BattleItemEntity> m_BattleItemList;
	/// <summary>
	/// Chosen battle item id per quick slot; null until GetCurUseBattleItem loads it.
	/// </summary>
	private int[] m_CurUseBattle;
	public static string itemPrev = "BagItem_";
	private const string BattleItemPrev = "BattleItemPrev";
	private const string CurUseBattleItem = "curUseBattleItem";
	private const int BattleItemMaxNum = 999;

	/// <summary>
	/// Raised by AddItem with the item id and its new count.
	/// </summary>
	public event Action<int, int> itemChangedCb;

	public int[] bag => m_Bag.Keys.ToArray();

	public ItemManager()
	{
	}

	public ItemEntity GetItemEntity(AssetType type)
	{
		// Asset types map to item ids shifted by one, so AssetType value 0 is item id 1. A missing
		// asset is created with count 0, so a non-null entity is always returned.
		int id = (int)(type + 1);
		if (m_Bag.TryGetValue(id, out var value))
		{
			return value;
		}
		AddAsset(type, 0);
		return m_Bag[id];
	}

	public int GetAsset(AssetType type)
	{
		// Reads without creating anything; a missing asset counts as 0.
		if (m_Bag.TryGetValue((int)(type + 1), out var value))
		{
			return value.Count;
		}
		return 0;
	}

	/// <summary>
	/// Only the in-memory count changes here. AddItem with count 0 creates, saves and announces the
	/// entry only when it does not exist yet.
	/// </summary>
	public void AddAsset(AssetType type, int count)
	{
		int id = (int)(type + 1);
		if (!m_Bag.TryGetValue(id, out var value))
		{
			value = AddItem(id, 0);
		}
		value.Count += count;
	}

	public EquipEntity GetBodyEquip(EquipType type)
	{
		return m_BodyEquips[(int)type];
	}

	public ItemEntity GetItemEntity(int id)
	{
		if (m_Bag.TryGetValue(id, out var value))
		{
			return value;
		}
		return null;
	}

	public T GetItemEntity<T>(int id) where T : ItemEntity
	{
		// This is a direct cast: a failed lookup stays null, and an entity of another type throws
		// InvalidCastException.
		return (T)GetItemEntity(id);
	}

	/// <summary>
	/// Drops the entity and its saved JSON, then rewrites the id list.
	/// </summary>
	public void RemoveItem(int id)
	{
		RemoveItemImmediately(id);
		SaveBag();
	}

	private void RemoveItemImmediately(int itemId)
	{
		m_Bag.Remove(itemId);
		DataManager.DeleteKey(itemPrev + itemId);
	}

	public ItemEntity AddItem(int id, int count = 1)
	{
		ItemData itemData = GameManager.Instance.config.GetItemData(id);
		return AddItem(itemData, count);
	}

	/// <summary>
	/// An existing entry just gains count. A new one becomes an EquipEntity for EquipData, so a
	/// later FromJson restores the same type. The id list is then saved and listeners get the new
	/// count.
	/// </summary>
	public ItemEntity AddItem(ItemData item, int count = 1)
	{
		if (!m_Bag.TryGetValue(item.id, out var value))
		{
			if (item is EquipData)
			{
				value = AddItem(item.id, new EquipEntity(item.id, (EquipData)item));
			}
			else
			{
				value = AddItem(item.id, new ItemEntity(item.id, item));
			}
		}
		value.Count += count;
		SaveBag();
		if (this.itemChangedCb != null)
		{
			this.itemChangedCb(item.id, value.Count);
		}
		return value;
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate id, so both callers check the bag first. The entity's
	/// JSON is written at the moment it is added.
	/// </summary>
	private ItemEntity AddItem(int id, ItemEntity ie)
	{
		m_Bag.Add(id, ie);
		DataManager.SetKey(itemPrev + id, ie.ToJson());
		return ie;
	}

	private void SetDress(bool dressed, EquipEntity e)
	{
		// The slot is chosen by the equip's type, so undressing empties that slot whatever it
		// held. Props are recomputed before the change is published.
		m_BodyEquips[(int)e.Equip.type] = (dressed ? e : null);
		GameManager.Instance.propsManager.SetBodyEquipProps(m_BodyEquips);
		GameMessageBroker.Publish(GameEventType.BodyEquipChanged, e.Equip);
	}

	public string CurrentSuitId()
	{
		string[] suitIds = (from be in m_BodyEquips
			where be != null
			select be.Equip.suitId).ToArray();
		// A suit id is returned only when every slot is filled and all items share one suitId. For
		// example, three slots holding suits A, A, A give A, while A, A, B or an empty slot give
		// an empty string.
		if (suitIds.Length == m_BodyEquips.Length && suitIds.GroupBy((string s) => s).Count() == 1)
		{
			return suitIds[0];
		}
		return string.Empty;
	}

	public void ImproveEquip(EquipEntity e)
	{
		e.Level++;
		DataManager.SetKey(itemPrev + e.id, e.ToJson());
	}

	/// <summary>
	/// Resolves the bag entity by id, updates its slot and the props, then rewrites the worn-id
	/// list.
	/// </summary>
	public void SetEquipDressed(bool dressed, int id, bool showChange = true)
	{
		EquipEntity equipEntity = GetItemEntity(id) as EquipEntity;
		SetDress(dressed, equipEntity);
		SaveBodyEquip(showChange);
	}

	/// <summary>
	/// Ids are saved comma-joined; for example, bag ids 3, 7 and 12 give "3,7,12". An empty bag
	/// deletes the key instead.
	/// </summary>
	private void SaveBag()
	{
		if (m_Bag.Count == 0)
		{
			DataManager.DeleteKey("Bag");
			return;
		}
		string ids = string.Empty;
		foreach (KeyValuePair<int, ItemEntity> item in m_Bag)
		{
			ids = ids + item.Value.id + ",";
		}
		// Strips the trailing comma left by the loop.
		ids = ids.Remove(ids.Length - 1);
		DataManager.SetKey("Bag", ids);
	}

	/// <summary>
	/// Same format as SaveBag, built over the non-null slots; when nothing is worn the key is
	/// deleted.
	/// </summary>
	private void SaveBodyEquip(bool showChange = true)
	{
		string ids = string.Empty;
		for (int i = 0; i < m_BodyEquips.Length; i++)
		{
			if (m_BodyEquips[i] != null)
			{
				ids = ids + m_BodyEquips[i].id + ",";
			}
		}
		if (string.IsNullOrEmpty(ids))
		{
			DataManager.DeleteKey("BodyEquip");
			return;
		}
		ids = ids.Remove(ids.Length - 1);
		DataManager.SetKey("BodyEquip", ids);
	}

	/// <summary>
	/// Bag must load before body equipment; worn items are the bag's entries of the saved ids.
	/// Re-saving drops ids whose data was skipped.
	/// </summary>
	public override void OnModuleInit(GameManager mgr)
	{
		string[] items = DataManager.GetKey("Bag", string.Empty).Split(new char[1]
		{
			','
		});
		InitBagItems(addTobag: true, items, null);
		items = DataManager.GetKey("BodyEquip", string.Empty).Split(new char[1]
		{
			','
		});
		// The loaded copy only supplies the id; the entity already in the bag is the one dressed,
		// so bag and worn slots share instances.
		InitBagItems(addTobag: false, items, delegate(ItemEntity e)
		{
			SetDress(dressed: true, GetItemEntity<EquipEntity>(e.id));
		});
		SaveBag();
		SaveBodyEquip(showChange: false);
	}

	/// <summary>
	/// For each saved id, the entry is skipped when no JSON is stored or config has no data for
	/// that id. Otherwise the entity is rebuilt through the data's FromJson, added to the bag if
	/// asked, and passed to call.
	/// </summary>
	private void InitBagItems(bool addTobag, string[] items, Action<ItemEntity> call)
	{
		foreach (string id in items)
		{
			string key = itemPrev + id;
			string json = DataManager.GetKey(key, string.Empty);
			if (string.IsNullOrEmpty(json))
			{
				continue;
			}
			ItemData itemData = GameManager.Instance.config.GetItemData(int.Parse(id));
			if (itemData == null)
			{
				continue;
			}
			ItemEntity itemEntity = itemData.FromJson(json);
			if (addTobag)
			{
				m_Bag.Add(itemEntity.id, itemEntity);
			}
			if (call != null)
			{
				call(itemEntity);
			}
		}
	}

	/// <summary>
	/// Loads only once. With no saved JSON it builds one zero-count entry per default battle item
	/// and saves that list right away.
	/// </summary>
	public List<BattleItemEntity> GetAllBattleItem()
	{
		if (m_BattleItemList == null)
		{
			string json = DataManager.GetKey(BattleItemPrev, string.Empty);
			if (string.IsNullOrEmpty(json))
			{
				m_BattleItemList = new List<BattleItemEntity>();
				for (int i = 0; i < CustomVars.Instance.DEFAULT_BATTLE_ITEMS.Length; i++)
				{
					BattleItemEntity battleItemEntity = new BattleItemEntity();
					battleItemEntity.id = CustomVars.Instance.DEFAULT_BATTLE_ITEMS[i];
					battleItemEntity.num = 0;
					m_BattleItemList.Add(battleItemEntity);
				}
				SaveBattleItem();
			}
			else
			{
				m_BattleItemList = JsonArrayHelper.getJsonArray<BattleItemEntity>(json).ToList();
			}
		}
		return m_BattleItemList;
	}

	/// <summary>
	/// Ids not in the list report 0.
	/// </summary>
	public int GetBattleItemNum(int id)
	{
		if (m_BattleItemList == null)
		{
			GetAllBattleItem();
		}
		BattleItemEntity battleItemEntity = m_BattleItemList.Find((BattleItemEntity entity) => entity.id == id);
		return (battleItemEntity != null) ? battleItemEntity.num : 0;
	}

	/// <summary>
	/// isAssignment sets the count, otherwise num is added. The result is capped at 999 but not
	/// floored; for example, 995 plus 10 stores 999. Unknown ids are ignored, with no save and no
	/// event.
	/// </summary>
	public void SetBattleItemNum(int id, int num, bool isAssignment = false)
	{
		if (m_BattleItemList == null)
		{
			GetAllBattleItem();
		}
		BattleItemEntity battleItemEntity = m_BattleItemList.Find((BattleItemEntity entity) => entity.id == id);
		if (battleItemEntity != null)
		{
			if (isAssignment)
			{
				battleItemEntity.num = num;
			}
			else
			{
				battleItemEntity.num += num;
			}
			if (battleItemEntity.num > BattleItemMaxNum)
			{
				battleItemEntity.num = BattleItemMaxNum;
			}
			SaveBattleItem();
			GameMessageBroker.Publish(GameEventType.ChangeBattleItemNum, null);
		}
	}

	/// <summary>
	/// Writes the wrapped JSON array, then PlayerPrefs.Save flushes it to disk.
	/// </summary>
	public void SaveBattleItem()
	{
		if (m_BattleItemList != null)
		{
			string value = JsonArrayHelper.arrayToJson(m_BattleItemList.ToArray());
			DataManager.SetKey(BattleItemPrev, value);
			PlayerPrefs.Save();
		}
	}

	public void SaveCurUseBattleItem()
	{
		if (m_CurUseBattle != null)
		{
			string value = JsonArrayHelper.arrayToJson(m_CurUseBattle.ToArray());
			DataManager.SetKey(CurUseBattleItem, value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// GetCurUseBattleItem must have run first so the array exists; indexes outside it are ignored.
	/// </summary>
	public void SetCurUseBattleItem(int index, int id)
	{
		if (index >= 0 && index < m_CurUseBattle.Length)
		{
			m_CurUseBattle[index] = id;
			SaveCurUseBattleItem();
		}
	}

	/// <summary>
	/// With nothing saved it returns two slots holding id 0, and does not save them.
	/// </summary>
	public int[] GetCurUseBattleItem()
	{
		if (m_CurUseBattle == null)
		{
			string json = DataManager.GetKey(CurUseBattleItem, string.Empty);
			if (string.IsNullOrEmpty(json))
			{
				m_CurUseBattle = new int[2];
				return m_CurUseBattle;
			}
			return m_CurUseBattle = JsonArrayHelper.getJsonArray<int>(json);
		}
		return m_CurUseBattle;
	}
}
