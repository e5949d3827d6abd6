/*
 * Keeps a role's active buffs, at most one per id. AddBuff by id loads the config and applies the
 * sign rules. It then builds a sustained or interval buff logic, or replaces the existing one with
 * that id. Update ticks every buff each frame. Removal disposes a buff before dropping it, and
 * destruction disposes them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Role))]
public class BattleBuff : MonoBehaviour
{
    readonly List<IBuffLogic> buffs = new List<IBuffLogic>();
    public Role role { get; set; }

    /// <summary>
    /// 清除所有BUFF
    /// </summary>
    public void ClearAllBuffs()
    {
        // Disposes every buff the same way object destruction does.
        OnDestroy();
    }

    void OnDestroy()
    {
        int count = buffs.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            var buff = buffs[i];
            buff.Dispose();
        }
        buffs.Clear();
    }

    public void AddBuff(int id)
    {
        Debug.Log("add buff : " + id);
        var config = GameManager.Instance.config.GetBattleBuff(id);
        // Sign checks may already remove conflicting buffs here, even when the config type is
        // neither Sustained nor Interval and no buff is then added.
        if (CheckAndProcessBuffSign(config.buffData))        
        {            
        if (config.type == BuffType.Sustained)
        {
            AddBuff<SustainBuffLogic>(config.buffData);
        }
        else if (config.type == BuffType.Interval)
        {
                AddBuff<IntervalBuffLogic>(config.buffData).interval = config.interval;
        }
    }
    }

    /// <summary>
    /// 获取所有BUFF
    /// </summary>
    public List<IBuffLogic> Buffs
    {
        get
        {           
            return buffs;
        }
    }

    public bool BattleCheckSign(BuffSignType sign)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            // True when any buff's sign shares a bit with sign; an empty sign always gives false.
            if ((buffs[i].GetBuffData().buffSign & sign) != 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Rejects the buff when the role is immune to any of its signs, or when an existing buff is
    /// immune to them. It also rejects a non-increase buff while an existing buff carries
    /// YourDaddy. If accepted, existing buffs it is immune to are removed, and so are non-increase
    /// ones when it carries YourDaddy.
    /// </summary>
    bool CheckAndProcessBuffSign(BaseBuffData buff)
    {
        var accepted = true;
        var roleImmueSign = role.GetComponent<BattleObject>().immueSign;
        Debug.Log(roleImmueSign + " " + buff.buffSign  );
        if ((roleImmueSign & buff.buffSign) != 0)
        {
            accepted = false;
        }
        else
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var existing = buffs[i];
                if ((existing.GetBuffData().immueSign & buff.buffSign) != 0 || 
                    ((existing.GetBuffData().buffSign & BuffSignType.YourDaddy) != 0 && !buff.isIncrease))
                {
                    accepted = false;
                    break;
                }
            }
        }

        if (accepted)
        {
            // Gathered first because RemoveBuff changes the list being scanned.
            var toRemove = new List<IBuffLogic>();
            for (int i = 0; i < buffs.Count; i++)
            {
                var existing = buffs[i];
                if ((buff.immueSign & existing.GetBuffData().buffSign) != 0 ||
                    ((buff.buffSign & BuffSignType.YourDaddy) != 0 && !existing.GetBuffData().isIncrease))
                {
                    toRemove.Add(existing);
                }
            }

            int count = toRemove.Count;
            for (int i = 0; i < count; i++)
            {
                RemoveBuff(toRemove[i]);
            }
        }
        return accepted;
    }

    /// <summary>
    /// 测试添加BUFF
    /// </summary>
    public void TestAddBuff()
    {
        // Sample buffs: id 1 deals -2 hp per stack every 0.1 seconds; id 2 changes four stats.
        BaseBuffData data = new BaseBuffData();
        data.duration = 10;
        data.limitPileRate = 5;
        data.hp = -2;
        data.id = 1;
        AddBuff<IntervalBuffLogic>(data).interval = .1f;

        BaseBuffData data2 = new BaseBuffData();
        data2.duration = 10;
        data2.limitPileRate = 5;
        data2.effectName = "testBuff";
        data2.id = 2;
        data2.propChanges = new PropPair[]{
            new PropPair(PropType.ATTACK, 500, .5f),
            new PropPair(PropType.HP, 100, .5f),
            new PropPair(PropType.MOVE_SPEED, 600, .5f),
            new PropPair(PropType.ATTACK_SPEED, -500, .5f),
        };
        AddBuff<SustainBuffLogic>(data2);

    }

    /// <summary>
    /// 添加BUFF
    /// </summary>
    public TBuffLogic AddBuff<TBuffLogic>(BaseBuffData buff) where TBuffLogic : IBuffLogic
    {
        // A buff with the same id is replaced in place instead of being added again.
        var buffLogic = buffs.Find(info => info.GetBuffData().id == buff.id);
        if (buffLogic != null)
        {
            buffLogic.Replace(Time.time, buff);
        }
        else
        {
            var created = Activator.CreateInstance<TBuffLogic>();
            buffs.Add(created);
            // Added to the list before Init runs.
            created.Init(buff, role);
            buffLogic = created;
        }
        return (TBuffLogic)buffLogic;
    }

    public void ReAdd(BattleObject bobj)
    {
        // Applies one stack of every buff's property changes again, whatever their stack counts.
        for (int i = 0; i < buffs.Count; i++)
        {
            var data = buffs[i].GetBuffData();
            if (data != null)
                data.ReAdd(bobj);
        }
    }

    void Update()
    {
        var time = Time.time;

        // From the end, so a buff that expires and leaves the list skips none after it.
        for (var i = buffs.Count - 1; i >= 0; i--)
        {
            var buff = buffs[i];
            buff.Update(time);
        }
    }

    public void RemoveBuff<T>(T buffLogic) where T : IBuffLogic
    {
        // Disposed first so its changes are undone while it is still in the list.
        if (buffLogic != null)
        {
            Debug.Log("remove buff : " + buffLogic.GetBuffData().id);
            buffLogic.Dispose();
            buffs.Remove(buffLogic);
        }
    }

    public void RemoveBuff(int id)
    {
        // An unknown id finds null, so nothing is removed.
        var buffLogic = buffs.Find(info => info.GetBuffData().id == id);
        RemoveBuff(buffLogic);
    }
}
