/*
 * Configures one element talent: display fields, unlock rules and per-level data. Its current
 * level is read and written through DataManager under a key built from the id.
 */
using System;

using UnityEngine;

[Serializable]
public class ElementTalentData
{
    public int id;
    public Sprite icon;
    public string name;
    public string desc;
    public int displayLevel;

    public int talentLevel
    {
        // Defaults to 0 when unset. For example, id 7 uses key ElementTalent-7, so talents with
        // the same id share one level.
        get { return DataManager.GetKey("ElementTalent-" + id,  0); }
        set { DataManager.SetKey("ElementTalent-" + id, value); }
    }

    #region 解锁条件🔐
    [Tooltip("该天赋解锁需要元素等级至少达到此等级")]
    public int unlockLevel;
    [Tooltip("解锁此天赋需要另一项天赋必须有至少一点加点(id就是另一项天赋的id)")]
    public int unlockId;
    #endregion

    [Serializable]
    public struct TalentInfo
    {
        public AssetPair[] nextLevelCosts;
        public PropPair[] props;
        public AffectInfo[] affects;
    }

    public TalentInfo[] talents;
}
