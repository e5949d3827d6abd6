/*
 * Buff that applies one stack of property changes when created and another on each PileType.Effect
 * replacement; Dispose subtracts all stacks at once.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;

/// <summary>
/// 持续性BUFF    属性变化类型
/// </summary>
public class SustainBuffLogic : BaseBuffLogic
{
    public override void Init(BaseBuffData data, Role role)
    {
        base.Init(data, role);
        Process();
    }

    public override void Replace(float time, BaseBuffData data)
    {
        base.Replace(time, data);
        if (data.pileType == PileType.Effect)
        {
            Process();
        }
    }

    void Process()
    {
        buffData.Add(role.battleObj);
    }

    public override void Dispose()
    {
        base.Dispose();
        buffData.Remove(role.battleObj);
    }
}
