/*
 * Runtime state of one buff on a Role. Init copies the data and sets an absolute end time, and
 * Replace swaps in new data when the buff is applied again. Update asks the role's battleBuff to
 * remove the buff once game time reaches endTime. Dispose destroys any attached effect object and
 * may run only once; a second call throws.
 */
using System;
using UnityEngine;

public class BaseBuffLogic : IBuffLogic, IDisposable
{
    public BaseBuffData buffData;
    public Role role;
    //buff 结束时间点
    public float endTime;

    private bool isDispose = false;
    protected GameObject effectGameObject;

    public virtual void Dispose()
    {
        if (isDispose)
        {
            throw new ObjectDisposedException(nameof(BaseBuffLogic) + buffData.ToString());
        }

        if (effectGameObject != null)
        {
            GameObject.Destroy(effectGameObject);
        }

        isDispose = true;
    }

    public BaseBuffData GetBuffData()
    {
        return buffData;
    }

    public virtual void Init(BaseBuffData data, Role role)
    {
        data.Init();
        buffData = data;
        this.role = role;
        endTime = Time.time + data.duration;
    }

    public virtual void Replace(float time, BaseBuffData data)
    {
        buffData = data;
        // Replace pile type restarts the timer from time, while Time stacking extends it: endTime
        // 12 plus duration 5 gives 17. Any other pile type only swaps the data.
        if (data.pileType == PileType.Replace)
        {
            endTime = time + data.duration;
        }
        else if (data.pileType == PileType.Time)
        {
            endTime += data.duration;
        }
    }

    public virtual void Update(float time)
    {
        if (time >= endTime)
            role.battleBuff.RemoveBuff<BaseBuffLogic>(this);
    }

    public virtual void Close()
    {
    }
}
