/*
 * Extends an attack skill with display data, an unlock cost and damage modifiers. IsActive asks
 * the item manager for the unlock item and compares its count. RefreshSkillAffects passes this
 * skill to the props manager.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Config/DynamicAttackSkill")]
public class DynamicAttackSkill : AttackSkill
{
    public bool display;
    public string desc;
    public string type;
    public Sprite sprite;
    public UnlockInfo unlockCost;

    public int damageAdd;
    public float damageRate;
    public AddBuffInfo[] buffs;

    [Serializable]
    public struct UnlockInfo
    {
        public int itemId;
        public int count;

        public UnlockInfo(int itemId, int count)
        {
            this.itemId = itemId;
            this.count = count;
        }
    }

    public bool IsActive
    {
        get
        {
            ItemEntity item = GameManager.Instance.itemManager.GetItemEntity<ItemEntity>(unlockCost.itemId);
            // An itemId of 0 means no unlock cost. Otherwise, owning 3 when count is 5 stays
            // locked, and a missing item counts as locked.
            return unlockCost.itemId == 0 || item != null &&!( item.Count < unlockCost.count);
        }

    }

    public void RefreshSkillAffects()
    {
        // Anything GetSkillAffectInfo returns is not kept here.
        GameManager.Instance.propsManager.GetSkillAffectInfo(this);
    }

    public struct AffectInfo
    {
        public int force;
        public int damageAdd;
        public float damageRate;
        public float moveSpeedScale;
        public AddBuffInfo[] buffs;
    }

    public AffectInfo affectInfo { get; set; }
}
