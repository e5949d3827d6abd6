/*
 * A Role for enemies. Awake puts its hitbox on the hit layer with the monsters tag, and Init
 * copies the immunity flags into battleObj and keeps the HP bar filled at current over max HP.
 * OnDestroy hands out kill rewards.
 */
using System;
using UniRx;
using UnityEngine;

public class Monster : Role
{
    public string monsterName;
    public string appearEffectAniName;
    public event Action<Monster> onDead;

    [NonSerialized] public ItemDropper itemDropper;
    [NonSerialized] public int dropId;

    /// <summary>
    /// Not serialized, so it must be set in code before Init copies it.
    /// </summary>
    [NonSerialized] public BuffSignType immueSign;
    public int exp;
    private void Awake()
    {
        avatar.SetHitBoxLayer(LayersMgr.HitLayer, TagMgr.Monsters);
    }

    public override void Init(int[] props)
    {
        base.Init(props);
        battleObj.immueSign = immueSign;
        // ObserveEveryValueChanged polls CurHp each frame and emits on change; 250 of 1000 fills
        // the bar to 0.25.
        battleObj.ObserveEveryValueChanged(b => b.CurHp).Subscribe(hp =>
        {
            if (hpBar != null)
            {
                hpBar.FillAmount((float)hp / battleObj.GetProp(PropType.HP));
            }
        }).AddTo(gameObject);
    }

    private void OnDestroy()
    {
        // Death work runs in OnDestroy for a monster killed (its HP at 0); one destroyed alive,
        // with its room or level, grants no experience and no kill.
        if (battleObj.CurHp > 0)
        {
            return;
        }
        // onDead listeners run before experience and kill counts are added.
        onDead?.Invoke(this);
        if (GameManager.Instance.propsManager != null)
        {
            GameManager.Instance.propsManager.AddPlayerExperience(exp);
        }
        var ui = UIModuleMgr.GetModule<BattleUIModule>();
        if (ui != null)
        {
            ui.killCount++;
            ui.expCount += exp;
        }
    }
}
