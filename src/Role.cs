using System;
using UniRx;
using UnityEngine;

/// <summary>
/// A fighter in a room: its Avatar, its stats and buffs, its camp and HP bar.
/// </summary>
public class Role : MonoBehaviour
{
    public Avatar avatar;
    public BattleObject battleObj;
    public HpBar hpBar;
    public CampType roleCamp;
    [NonSerialized]
    public BattleBuff battleBuff;

    IDisposable m_Talk;
    GameObject m_Bubble;

    /// <summary>
    /// Gives the BattleObject its props and this role's camp; its BattleBuff then belongs to this
    /// role. The avatar gets its feet boxes once, the ones that traps react to.
    /// </summary>
    public virtual void Init(int[] props)
    {
        if (avatar != null && avatar.roleFeetBox == null)
        {
            avatar.InitRoleFeetBox(avatar.transform);
        }
        if (battleObj == null)
        {
            battleObj = gameObject.GetOrAddComponent<BattleObject>();
        }
        battleObj.Init(props, roleCamp);
        battleBuff = battleObj.GetComponent<BattleBuff>();
        battleBuff.role = this;
    }

    /// <summary>
    /// Shows content in a bubble over the role for duration seconds, then calls cb. A new talk
    /// replaces the one showing.
    /// </summary>
    public void Talk(string content, float duration, Action cb)
    {
        if (m_Talk != null)
        {
            m_Talk.Dispose();
            Destroy(m_Bubble);
        }
        var bubble = new GameObject("Talk");
        bubble.transform.SetParent(transform, false);
        Vector3 top = transform.position + Vector3.up;
        if (avatar != null && avatar.bodyBox != null)
        {
            top.y = avatar.bodyBox.bounds.max.y;
        }
        bubble.transform.position = top;
        bubble.AddComponent<TextMesh>().text = content;
        m_Bubble = bubble;
        m_Talk = Observable.Timer(TimeSpan.FromSeconds(duration)).Subscribe(_ =>
        {
            m_Talk = null;
            Destroy(bubble);
            if (cb != null)
            {
                cb();
            }
        }).AddTo(gameObject);
    }
}
