/*
 * Spawns UI icons under this object that start with a random velocity and then curve toward a coin
 * or equipment target. On arrival it passes each icon's count to the matching callback and
 * destroys the icon. Emit calls add records to a list, and Update steps every record in both lists
 * each frame until it arrives.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 收集图标飞过来的效果
/// </summary>
public class CollectEffect: MonoBehaviour
{
    public float maxEmitSpeed;
    public float accelSpeed;

    public Sprite coinSprite;
    public Transform coinTarget;
    public Sprite equipSprite;
    public Transform equipTarget;

    public Action<int> coinCallback;
    public Action<int> equipCallback;

    private  class Record
    {
        public Transform trans;
        public Vector3 speed;

        /// <summary>
        /// Amount passed to the callback when this icon arrives.
        /// </summary>
        public int count;

        public Record(Transform trans, Vector3 speed, int count)
        {
            this.trans = trans;
            this.speed = speed;
            this.count = count;
        }
    }
    private List<Record> coins = new List<Record>(); 
    private List<Record> equips = new List<Record>(); 

    public void EmitCoins(int count, Vector3 position)
    {
        coins.Add(CreateRecord(coinSprite, position, count));
    }

    public void EmitEquips(int count, Vector3 position)
    {
        equips.Add(CreateRecord(equipSprite, position, count));
    }


    void Update()
    {
        if (coins.Count > 0)
        {
            DoFly(coins, coinTarget.position, coinCallback);
        }

        if (equips.Count > 0)
        {
            DoFly(equips,equipTarget.position, equipCallback);
        }
    }

    private void DoFly(List<Record> list, Vector3 target, Action<int> cb)
    {
        for (var i = 0; i < list.Count; ++i)
        {
            if (FlyStep(list[i], target))
            {
                if (cb != null)
                    cb(list[i].count);

                Destroy(list[i].trans.gameObject);
                if (list.Count > 1)
                {
                    // Swap-and-pop removal: the last record fills slot i, and i is stepped back so
                    // that record is still checked this frame; list order is not kept.
                    list[i] = list[list.Count - 1];
                }
                list.RemoveAt(list.Count - 1);
                --i;
            }
        }
    }

    private Record CreateRecord(Sprite sprite, Vector3 position, int count)
    {
        GameObject go = new GameObject();
        
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        var img = go.AddComponent<Image>();
        img.sprite = sprite;
        img.SetNativeSize();

        // Each velocity component is drawn between minus and plus maxEmitSpeed, so the icons burst
        // outward before curving toward the target.
        var speed = new Vector3(UnityEngine.Random.Range(-maxEmitSpeed, maxEmitSpeed), UnityEngine.Random.Range(-maxEmitSpeed, maxEmitSpeed), 0);

        go.transform.localPosition = position;
        return new Record(img.transform, speed, count);
    }

    private bool FlyStep(Record c, Vector3 target)
    {
        var cur = c.trans.position;
        var dir = target - cur;
        dir.z = 0;
        var dist = dir.magnitude;
        // An icon counts as arrived within 20 units in x and y; depth is ignored.
        if (dist < 20)
        {
            return true;
        }

        // Adds accelSpeed times deltaTime along the unit direction, then keeps 90% of the velocity
        // each frame as damping that is not scaled by deltaTime.
        c.speed += dir * (accelSpeed * Time.deltaTime / dist);
        c.speed *= 0.9f;

        cur += c.speed*Time.deltaTime;
        c.trans.position = cur;
        return false;
    }
}
