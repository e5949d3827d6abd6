/*
 * Serializable record of one buff to grant: the trigger that fires it, the buff id, a chance
 * value, and which target receives it.
 */
using System;
using TriggerType = AffectTriggerType;
using UnityEngine;

[Serializable]
public struct AddBuffInfo
{
    public AffectTriggerType triggerType;
    public int id;
    public int prop; //触发概率
    public TargetType target;

    public AddBuffInfo(AffectTriggerType triggerType, int id, int prop, TargetType target)
    {
        this.triggerType = triggerType;
        this.id = id;
        this.prop = prop;
        this.target = target;
    }
}
