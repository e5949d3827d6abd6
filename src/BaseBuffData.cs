/*
 * Buff settings plus one live stack count. Add raises the count up to limitPileRate and applies
 * one stack of property changes. Affect applies hp times the stack count. Remove subtracts every
 * stack's property changes in one call. Init resets the count.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class BaseBuffData
{
    public int id;
    public float duration; // 持续时间
    public bool isIncrease; // 正负面属性,正面为增益，反面为负影响

    // 特效控制
    public string effectName;
    public Vector3 effectOffsetPos;
    /// <summary>
    /// 可叠加层数 小于1则只能叠加1次，否则叠加n层
    /// </summary>
    public int layer;
    public float zoom;


    /// <summary>
    /// 叠加类型
    /// </summary>
    public PileType pileType;
    public int limitPileRate;    //最大叠加数量
    /// <summary>
    /// Current stack count; Affect and Remove scale by it.
    /// </summary>
    int pileRate;               //已叠加数量

    /// <summary>
    /// 属性加成
    /// </summary>
    public PropPair[] propChanges;

    /// <summary>
    /// 血量变化
    /// </summary>
    public int hp;

    /// <summary>
    /// 标签
    /// </summary>
    [EnumFlagsAttribute]
    public BuffSignType buffSign;   //给予什么标记，任何状态

    [EnumFlagsAttribute]
    public BuffSignType immueSign;  //自己免疫哪些标记


    /// <summary>
    /// 做一些初始化操作
    /// </summary>
    public virtual void Init()
    {
        pileRate = 0;
    }

    /// <summary>
    /// 添加BUFF影响
    /// </summary>
    public virtual void Add(BattleObject bObj)
    {
        // With limitPileRate 0 or less, nothing is ever applied. With limit 5, the sixth Add does
        // nothing.
        if (pileRate < limitPileRate)
        {
            pileRate = Mathf.Min(pileRate + 1, limitPileRate);
            ReAdd(bObj);
        }
    }

    public void ReAdd(BattleObject bObj)
    {
        if (propChanges == null)
            return;
        // Applies exactly one stack's worth and leaves the stack count unchanged.
        for (int i = 0; i < propChanges.Length; i++)
        {
            var change = propChanges[i];
            bObj.AddProp(change.type, change.value, change.percent);
        }
    }

    public virtual void Affect(BattleObject bObj)
    {
        // Example: hp -2 with 3 stacks gives -6, raised through SendDamage. Zero or positive
        // changes go to RestoreHpEffect.
        int hpchange = hp * pileRate;

        bObj.CurHp += hpchange;
        if (hpchange < 0)
            bObj.SendDamage(hpchange);
        else
        {
            bObj.RestoreHpEffect(hpchange);
        }
    }

    /// <summary>
    /// 清除一些数据 ,清除和叠加
    /// </summary>
    public virtual void Remove(BattleObject bObj)
    {
        if (propChanges == null)
            return;
        for (int i = 0; i < propChanges.Length; i++)
        {
            var change = propChanges[i];
            // Example: value 500 after 3 stacks subtracts 1500.
            bObj.AddProp(change.type, -change.value * pileRate, -change.percent * pileRate);
        }
    }
}
