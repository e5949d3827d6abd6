/*
 * Tracks player progression saved through DataManager: name, level, experience, spendable points
 * and points spent per prop type. Totals combine three sources. The first is a hero base table
 * indexed by points spent. The second is worn-equipment bonuses that ItemManager pushes through
 * SetBodyEquipProps. The third is element level and talent bonuses from the ElementConfig loaded
 * in OnModuleInit. Changes to spent points or equipment publish PlayerPropsChanged with the new
 * totals. Player data loads in OnAllModuleInitComplete, and defaults are created when no save
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 管理属性：
/// 自身属性
/// 自身技能及石头
/// 配饰系统
/// </summary>
public class PropsManager : GameModule
{
	/// <summary>
	/// Loaded from Resources in OnModuleInit; the element and talent methods read and raise its
	/// levels in place.
	/// </summary>
	private ElementConfig _elementConfig;
	public ElementType[] unlockeds;

	public PropsManager()
	{
	}

	/// <summary>
	/// Slot id 0 deletes the key, so reading it back also gives 0.
	/// </summary>
	public void LoadSkill(int slot, int id)
	{
		Debug.Log(slot + " " + id);
		switch (id)
		{
		case 0:
			DataManager.DeleteKey("LoadedSkill-" + slot);
			break;
		default:
			DataManager.SetKey("LoadedSkill-" + slot, id);
			break;
		}
	}

	public int GetSkillLoaded(int slot)
	{
		return DataManager.GetKey("LoadedSkill-" + slot, 0);
	}

	public ElementConfig ElementConfig => _elementConfig;

	/// <summary>
	/// The last talents entry is the max level: there the error is logged and nothing changes,
	/// with no callback.
	/// </summary>
	public void IncreaseElementTalent(int id, Action<bool> cb)
	{
		ElementTalentData elementTalent = _elementConfig.GetElementTalent(id);
		if (elementTalent.talentLevel == elementTalent.talents.Length - 1)
		{
			Debug.LogError("已达到最高等级,请执行安全检查");
			return;
		}
		// Costs come from the current level's entry. Only when they are affordable are they paid
		// and the level raised, and the callback receives that result.
		AssetPair[] costs = elementTalent.talents[elementTalent.talentLevel].nextLevelCosts;
		bool bEnough = costs.CheckCosts();
		if (bEnough)
		{
			costs.DoCosts();
			elementTalent.talentLevel++;
		}
		if (cb != null)
		{
			cb(bEnough);
		}
	}

	/// <summary>
	/// Same flow as the talent upgrade, but on the overall element level; at the last entry it
	/// logs and returns.
	/// </summary>
	public void IncreaseElement(Action<bool> cb)
	{
		if (_elementConfig.elementLevel == _elementConfig.elementIncreases.Length - 1)
		{
			Debug.LogError("已达到最高等级,请执行安全检查");
			return;
		}
		// The current element level entry's costs pay for reaching the next level.
		AssetPair[] costs = _elementConfig.elementIncreases[_elementConfig.elementLevel].costs;
		bool bEnough = costs.CheckCosts();
		if (bEnough)
		{
			costs.DoCosts();
			_elementConfig.elementLevel++;
		}
		if (cb != null)
		{
			cb(bEnough);
		}
	}

	/// <summary>
	/// Sums flat values per PropType from the current element level entry and from each talent's
	/// current entry.
	/// </summary>
	public int[] GetElementProps()
	{
		int[] elementProps = new int[GameUtils.GetEnumCount<PropType>()];
		PropPair[] props = _elementConfig.elementIncreases[_elementConfig.elementLevel].props;
		for (int i = 0; i < props.Length; i++)
		{
			elementProps[(int)props[i].type] += props[i].value;
		}
		for (int j = 0; j < _elementConfig.elementTalents.Length; j++)
		{
			ElementTalentData elementTalentData = _elementConfig.elementTalents[j];
			ElementTalentData.TalentInfo talentInfo = elementTalentData.talents[elementTalentData.talentLevel];
			for (int k = 0; k < talentInfo.props.Length; k++)
			{
				elementProps[(int)talentInfo.props[k].type] += talentInfo.props[k].value;
			}
		}
		return elementProps;
	}

	/// <summary>
	/// For each talent, the first affect aimed at this skill's id adds its speed, damage, force and
	/// buffs. The skill's own buffs, damage rate and damage add are added after that, so talent
	/// buffs come first in the array. The result replaces dSkill.affectInfo.
	/// </summary>
	public void GetSkillAffectInfo(DynamicAttackSkill dSkill)
	{
		DynamicAttackSkill.AffectInfo affectInfo = new DynamicAttackSkill.AffectInfo();
		List<AddBuffInfo> buffs = new List<AddBuffInfo>();
		for (int i = 0; i < _elementConfig.elementTalents.Length; i++)
		{
			ElementTalentData elementTalentData = _elementConfig.elementTalents[i];
			ElementTalentData.TalentInfo talentInfo = elementTalentData.talents[elementTalentData.talentLevel];
			int affectIndex = Array.FindIndex(talentInfo.affects, (AffectInfo af) => af.affectSkillId == dSkill.id);
			if (affectIndex != -1)
			{
				AffectInfo talentAffect = talentInfo.affects[affectIndex];
				affectInfo.moveSpeedScale += talentAffect.moveSpeedScale;
				affectInfo.damageAdd += talentAffect.damageAdd;
				affectInfo.damageRate += talentAffect.damageRate;
				affectInfo.force += talentAffect.force;
				if (talentAffect.buffs.Length > 0)
				{
					buffs.AddRange(talentAffect.buffs);
				}
			}
		}
		buffs.AddRange(dSkill.buffs);
		affectInfo.buffs = buffs.ToArray();
		affectInfo.damageRate += dSkill.damageRate;
		affectInfo.damageAdd += dSkill.damageAdd;
		dSkill.affectInfo = affectInfo;
	}

	public float ExpPercent
	{
		get
		{
			// Progress within the current level; for example, 25 of 100 needed gives 0.25.
			return (float)PlayerExperience / (float)PlayerLevelData.exp;
		}
	}

	public Career PlayerCareer
	{
		get
		{
			return (Career)DataManager.GetKey("PlayerCareer", 0);
		}
		set
		{
			DataManager.SetKey("PlayerCareer", (int)value);
		}
	}

	public string PlayerName
	{
		get
		{
			return DataManager.GetKey("PlayerName", string.Empty);
		}
		set
		{
			DataManager.SetKey("PlayerName", value);
		}
	}

	public int PlayerLevel
	{
		get
		{
			return DataManager.GetKey("PlayerLevel", 1);
		}
		set
		{
			DataManager.SetKey("PlayerLevel", value);
		}
	}

	public int PlayerExperience
	{
		get
		{
			return DataManager.GetKey("PlayerExperience", 1);
		}
		set
		{
			DataManager.SetKey("PlayerExperience", value);
		}
	}

	public int CurrentLevelId
	{
		get
		{
			return DataManager.GetKey("CurrentLevelId", 0);
		}
		set
		{
			DataManager.SetKey("CurrentLevelId", value);
		}
	}

	/// <summary>
	/// Levels are 1-based, so level 1 reads entry 0.
	/// </summary>
	public GameConfig.HeroLevelData PlayerLevelData => GameManager.Instance.config.heroLevelDatas[PlayerLevel - 1];

	public int RestPropPoint
	{
		get
		{
			return DataManager.GetKey("RestPropPoint", 0);
		}
		// Changed only by level-ups, refunds, point spending and InitPlayer.
		private set
		{
			DataManager.SetKey("RestPropPoint", value);
		}
	}

	public int LastLevel
	{
		get
		{
			return DataManager.GetKey("LastLevel", 1);
		}
		set
		{
			// Values below 1 are stored as 1.
			DataManager.SetKey("LastLevel", (value >= 1) ? value : 1);
		}
	}

	/// <summary>
	/// Refunds every spent point; for example, 2 and 3 spent with 1 left gives 6 left. The spend
	/// array is then zeroed, saved, and the new totals are published.
	/// </summary>
	public void ResetProp()
	{
		RestPropPoint = m_PlayerAddProps.Sum() + RestPropPoint;
		Array.Clear(m_PlayerAddProps, 0, m_PlayerAddProps.Length);
		DataManager.SetKey("PlayerProps", JsonArrayHelper.arrayToJson(m_PlayerAddProps));
		GameMessageBroker.Publish(GameEventType.PlayerPropsChanged, GetTotalProps());
	}

	public bool HasAddtionPoint()
	{
		// True when any prop type has points spent on it.
		return m_PlayerAddProps.Where((int x) => x > 0).Count() > 0;
	}

	public void AddProp(PropType type, int value)
	{
		int points = m_PlayerAddProps[(int)type] + value;
		// Spent points per type are also the row index into heroProps in GetTotalProps, so a
		// result that would reach heroProps.Length is refused. With 10 rows, 9 spent plus 1 is
		// rejected.
		if (points + 1 > GameManager.Instance.config.heroProps.Length)
		{
			return;
		}
		RestPropPoint -= value;
		m_PlayerAddProps[(int)type] = points;
		DataManager.SetKey("PlayerProps", JsonArrayHelper.arrayToJson(m_PlayerAddProps));
		GameMessageBroker.Publish(GameEventType.PlayerPropsChanged, GetTotalProps());
	}

	public int GetProp(PropType type)
	{
		return m_PlayerAddProps[(int)type];
	}

	/// <summary>
	/// Points spent per PropType, saved as a JSON array under PlayerProps.
	/// </summary>
	private int[] m_PlayerAddProps = new int[GameUtils.GetEnumCount<PropType>()];
	/// <summary>
	/// Summed worn-equipment bonus per PropType, rebuilt whole by SetBodyEquipProps.
	/// </summary>
	private int[] m_BodyEquipProps = new int[GameUtils.GetEnumCount<PropType>()];

	public void SetBodyEquipProps(EquipEntity[] equips)
	{
		// Rebuilt from scratch on each call, so equipment taken off leaves no bonus behind.
		Array.Clear(m_BodyEquipProps, 0, m_BodyEquipProps.Length);
		for (int i = 0; i < equips.Length; i++)
		{
			EquipEntity equipEntity = equips[i];
			if (equipEntity == null)
			{
				continue;
			}
			UpdateProps(equipEntity.Equip.props, equipEntity.Level);
		}
		GameMessageBroker.Publish(GameEventType.PlayerPropsChanged, GetTotalProps());
	}

	private void UpdateProps(PropData[] props, int level)
	{
		foreach (PropData propData in props)
		{
			// Each level adds increase on top of value; for example, value 10 with increase 3 at
			// level 2 adds 16.
			int bonus = level * propData.increase;
			m_BodyEquipProps[(int)propData.type] += propData.value + bonus;
		}
	}

	/// <summary>
	/// Carries overflow across several levels; an exp entry of 0 stops the climb and discards
	/// leftover exp. Example: exp 5, need 10 then 20, gain 30 climbs two levels and keeps 5.
	/// </summary>
	public void AddPlayerExperience(int value)
	{
		GameConfig.HeroLevelData[] heroLevelDatas = GameManager.Instance.config.heroLevelDatas;
		int level = PlayerLevel;
		// At or past the table length nothing changes, not even stored experience.
		if (level >= heroLevelDatas.Length)
		{
			return;
		}
		int levelExp = heroLevelDatas[level - 1].exp;
		int playerLevel = PlayerLevel;
		int experience = PlayerExperience;
		experience += value;
		while (experience >= levelExp)
		{
			level++;
			experience -= levelExp;
			levelExp = heroLevelDatas[level - 1].exp;
			if (levelExp == 0)
			{
				break;
			}
		}
		if (levelExp == 0)
		{
			experience = 0;
		}
		if (level > playerLevel)
		{
			// Each level gained grants UP_POINT_PER_LEVEL spendable points.
			RestPropPoint += (level - playerLevel) * CustomVars.Instance.UP_POINT_PER_LEVEL;
		}
		PlayerExperience = experience;
		if (PlayerLevel != level)
		{
			PlayerLevel = level;
		}
	}

	public int[] GetTotalProps()
	{
		GameConfig.PropsData[] heroProps = GameManager.Instance.config.heroProps;
		int[] totalProps = new int[GameUtils.GetEnumCount<PropType>()];
		int[] elementProps = GetElementProps();
		for (int i = 0; i < m_PlayerAddProps.Length; i++)
		{
			// The base value comes from the heroProps row picked by points spent in that type,
			// column i. For example, 2 points in type 0 reads heroProps[2].props[0], and equipment
			// and element bonuses are then added.
			totalProps[i] = heroProps[m_PlayerAddProps[i]].props[i] + m_BodyEquipProps[i] + elementProps[i];
		}
		return totalProps;
	}

	public void SetLevelGrade(int level, int grade)
	{
		// One saved grade per level, keyed by the level number.
		string key = $"LevelGrade-{level}";
		DataManager.SetKey(key, grade);
	}

	public int GetLevelGrade(int level)
	{
		string key = $"LevelGrade-{level}";
		return DataManager.GetKey(key, 0);
	}

	public override void OnModuleInit(GameManager mgr)
	{
		// Only config loads here; player data waits for OnAllModuleInitComplete.
		_elementConfig = Resources.Load<ElementConfig>("ElementConfig");
	}

	public override void OnAllModuleInitComplete(GameManager mgr)
	{
		// Player loading is deferred to this hook, and InitPlayer calls into the item manager.
		LoadPlayer();
	}

	/// <summary>
	/// Starts a fresh save: stats and the spend array are reset, and each default equip is added
	/// and dressed. Default assets are granted by AssetType index, and default skills are loaded
	/// into slots by index.
	/// </summary>
	public void InitPlayer(string name)
	{
		PlayerName = name;
		RestPropPoint = CustomVars.Instance.PLAYER_DEFUALT_POINT;
		PlayerLevel = 1;
		PlayerExperience = 0;
		m_PlayerAddProps = new int[GameUtils.GetEnumCount<PropType>()];
		DataManager.SetKey("PlayerProps", JsonArrayHelper.arrayToJson(m_PlayerAddProps));
		ItemManager itemManager = GameManager.Instance.itemManager;
		for (int i = 0; i < CustomVars.Instance.DEFAULT_EQUIPS.Length; i++)
		{
			int id = itemManager.AddItem(CustomVars.Instance.DEFAULT_EQUIPS[i]).id;
			itemManager.SetEquipDressed(true, id);
		}
		for (int j = 0; j < CustomVars.Instance.DEFAULT_ASSETS.Length; j++)
		{
			itemManager.AddAsset((AssetType)j, CustomVars.Instance.DEFAULT_ASSETS[j]);
		}
		for (int k = 0; k < CustomVars.Instance.DEFAULT_SKILLS.Length; k++)
		{
			int skillId = CustomVars.Instance.DEFAULT_SKILLS[k];
			LoadSkill(k, skillId);
		}
	}

	private void LoadPlayer()
	{
		if (DataManager.HasKey("PlayerName"))
		{
			// A stored PlayerName marks an existing save; without it a player named "default" is
			// created. Missing PlayerProps falls back to a zero spend per type.
			m_PlayerAddProps = JsonArrayHelper.getJsonArray<int>(DataManager.GetKey("PlayerProps", JsonArrayHelper.arrayToJson(new int[GameUtils.GetEnumCount<PropType>()])));
		}
		else
		{
			InitPlayer("default");
		}
	}
}
