/*
 * Buff that applies one stack on creation and then applies its hp effect on a timer. The first
 * Affect runs on the next frame, and later ones run whenever interval seconds have passed in
 * Update. Dispose subtracts the property changes and cancels a pending first call.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;

/// <summary>
/// 间隔性BUFF
/// </summary>
public class IntervalBuffLogic : BaseBuffLogic
{
    /// <summary>
    /// 执行间隔
    /// </summary>
    public float interval;
    float lastAffectTime;//上次影响时间
    IDisposable _disposable;

    public override void Init(BaseBuffData data, Role role)
    {
        base.Init(data, role);
        data.Add(role.battleObj);
        lastAffectTime = Time.time;
        _disposable = Observable.NextFrame().Subscribe(unit =>
        {
            Affect();
        });
    }

    public override void Update(float time)
    {
        base.Update(time);
        // Example: interval 0.1 and last tick 1.0; a frame at 1.12 ticks and becomes the new
        // baseline, so the extra 0.02 is not carried forward.
        if (time - lastAffectTime >= interval)
        {
            lastAffectTime = time;
            Affect();
        }
    }

    void Affect()
    {
        buffData.Affect(role.battleObj);
    }

    /// <summary>
    /// 替换
    /// </summary>
    public override void Replace(float time, BaseBuffData data)
    {
        base.Replace(time, data);
        // Only PileType.Effect adds a stack on replacement.
        if (data.pileType == PileType.Effect)
        {
            //建议关闭此属性
            buffData.Add(role.battleObj);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        buffData.Remove(role.battleObj);
        // Cancels the next-frame Affect if the buff goes before it runs.
        if (_disposable != null)
            _disposable.Dispose();
    }
}
