using System;
using UnityEngine;

/// <summary>
/// Central game data asset: names, audio, levels, monsters, items, buffs, scenes and drops.
/// </summary>
[CreateAssetMenu(menuName = "Config/GameConfig")]
public class GameConfig : ScriptableObject
{
    public string playerName;
    /// <summary>
    /// 玩家名称
    /// </summary>
    public PlayerNameLib nameLib;

    /// <summary>
    /// 游戏tips
    /// </summary>
    [Multiline]
    public string[] gameTips;

    /// <summary>
    /// 背景音乐
    /// </summary>
    public AudioClip[] musics;

    /// <summary>
    /// 音效
    /// </summary>
    public AudioClip[] audios;

    /// <summary>
    /// 英雄等级数据
    /// </summary>
    public HeroLevelData[] heroLevelDatas = new HeroLevelData[0];

    /// <summary>
    /// 怪物数据
    /// </summary>
    public MonsterData[] monsters = new MonsterData[0];

    public ItemData[] items = new ItemData[0];

    public EquipData[] equips = new EquipData[0];

    public SuitData[] suits = new SuitData[0];

    /// <summary>
    /// 玩家的属性
    /// </summary>
    public PropsData[] heroProps = new PropsData[0];

    /// <summary>
    /// 毒药
    /// </summary>
    public BattlePoisonItemData poisonItemData;

    /// <summary>
    /// 地雷
    /// </summary>
    public BattleBombItemData bombItemData;

    /// <summary>
    /// 飞镖
    /// </summary>
    public BattleFlyingknifeItemData battleFlyingknifeItemDataData;

    /// <summary>
    /// 战斗影响
    /// </summary>
    public BattleAffectData[] affects = new BattleAffectData[0];

    public BuffData[] battleBuffs = new BuffData[0];

    /// <summary>
    /// icon
    /// </summary>
    public SpriteAssets assetIcons;

    /// <summary>
    /// Built lazily by BattleItemDatas and not serialized.
    /// </summary>
    private BattleItemData[] battleItemDatas;

    public SceneConfig[] SceneConfigs;

    public DropData dropData;

    // Buff数据
    [Serializable]
    public struct BuffData
    {
        /// <summary>
        /// id
        /// </summary>
        public int id;
        public BuffType type;
        /// <summary>
        /// 轮询间隔
        /// </summary>
        public float interval;
        /// <summary>
        /// Buff配置数据
        /// </summary>
        public BaseBuffData buffData;
    }

    // 角色等级属性
    [Serializable]
    public struct HeroLevelData
    {
        /// <summary>
        /// 等级需要的经验
        /// </summary>
        public int exp;

        /// <summary>
        /// 战斗力
        /// </summary>
        public int combat;
    }

    // 怪物数据
    [Serializable]
    public struct MonsterData
    {
        /// <summary>
        /// id
        /// </summary>
        public int id;
        /// <summary>
        /// 经验
        /// </summary>
        public int exp;
        /// <summary>
        /// 被击败后的掉落id
        /// </summary>
        public int dropId;

        /// <summary>
        /// 怪物等级
        /// </summary>
        public int level;

        /// <summary>
        /// 免疫的控制类型
        /// </summary>
        [EnumFlags]
        public BuffSignType immueSign;

        /// <summary>
        /// 属性[怪物_等级_属性类0]
        /// </summary>
        public int[] props;
    }

    /// <summary>
    /// Three name pools; the random name is built from them elsewhere.
    /// </summary>
    [Serializable]
    public struct PlayerNameLib
    {
        public string[] midNames;
        public string[] firstNames;
        public string[] lastNames;
    }

    [Serializable]
    public struct PropsData
    {
        public int[] props;
    }

    [Serializable]
    public struct SuitData
    {
        public string id;
        public string name;
        public int affectId;
        public int[] equips;
        public Sprite sprite;
    }

    /// <summary>
    /// 尝试掉落
    /// </summary>
    /// <param name="dropId"></param>
    public void TryDrop(int dropId ,Vector3 pos)
    {
        // An unknown dropId gives null (or a default struct) from Find, so the call can fail;
        // callers should pass ids that exist in dropData.
        Array.Find(dropData.groups , (g)=>g.id == dropId).TryDrop(pos);
    }


   

    /// <summary>
    /// 战斗道具数据
    /// </summary>
    /// <returns></returns>
    public BattleItemData[] BattleItemDatas()
    {
        if(battleItemDatas == null || battleItemDatas.Length <= 0)
        {
            // Cached on first use, so reassigning the three item fields afterwards is not seen
            // here.
            battleItemDatas = new BattleItemData[] {poisonItemData ,bombItemData , battleFlyingknifeItemDataData };
        }

        return battleItemDatas;
    }

    public ItemData GetItemData(int id)
    {
        // Items are searched before equips, so an id present in both resolves to the item.
        var data = Array.Find(items, item => item.id == id);
        if (data != null) return data;

        return Array.Find(equips, equip => equip.id == id);
    }

    public SuitData GetSuitData(string id)
    {
        for (int i = 0; i < suits.Length; i++)
        {
            if(suits[i].id == id)
            {
                return suits[i];
            }
        }
        // A missing id returns a struct with null id and zero affectId rather than failing.
        return default(SuitData);
    }

    /// <summary>
    /// 获取怪物数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public MonsterData GetMonsterData(int id)
    {
        for (int i = 0; i < monsters.Length; i++)
        {
            if(monsters[i].id == id)
            {
                return monsters[i];
            }
        }
        // A missing id returns a default struct with id 0 and null props; callers cannot tell it
        // apart from a real id 0.
        return default(MonsterData);
    }

    /// <summary>
    /// 获取Buff
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BuffData GetBattleBuff(int id)
    {
        // Missing ids yield a default BuffData with null buffData.
        return Array.Find(battleBuffs , b => b.id == id);
    }

    /// <summary>
    /// 获取道具数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BattleItemData GetBattleItemData(int id)
    {
        var items = BattleItemDatas();
        return Array.Find(items, (data) => data.id == id);
    }

    /// <summary>
    /// 获取作用数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BattleAffectData GetBattleAffectData(int id)
    {
        return Array.Find(affects, (data) => data.id == id);
    }


}
