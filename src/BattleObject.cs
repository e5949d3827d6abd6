/*
 * Combat stats and damage for one entity. Init copies the base stat array, attaches a BattleBuff
 * and fills HP. GetProp reads each stat as its base times one plus its accumulated percent, and
 * AddProp changes both parts while keeping current HP in step with max HP. The static GetDamage
 * reads both sides' stats, rolls variance and crits, may queue buffs, lowers the target's CurHp,
 * heals the attacker, fires triggers and publishes OnRoleDamaged. Init must run before buffs,
 * signs or stat changes are used, since it creates the arrays and the buff component.
 */
using System;
using UnityEngine;

public class BattleObject : MonoBehaviour
{
    public event Action<DamageArgs> onDamage;

	BattleBuff buff;
    [EnumFlags]
    public BuffSignType immueSign;
    public int level;

	PlayMakerFSM playMakerFsm;

    /// <summary>
    /// Does not touch CurHp itself: the amount goes to the object's "beaten" PlayMaker FSM, which
    /// is cached on first use, and the damage is dropped when there is no such FSM. The args
    /// variable is written before the event is sent so the FSM's states can read it.
    /// </summary>
    public void SendDamage(int damage)
    {
        if (playMakerFsm == null)
        {
            playMakerFsm = PlayMakerFSM.FindFsmOnGameObject(gameObject, "beaten");
        }
        if (playMakerFsm == null)
        {
            return;
        }
        DamageArgs args = new DamageArgs(damage, 0, transform.position, Vector3.zero, FaceDirection.Not, BeatenAnimation.Ordinary, BeatenTpye.Buff);
        playMakerFsm.Fsm.GetFsmObject("damageArgs").Value = args;
        playMakerFsm.SendEvent("beaten");
    }

    public void RestoreHpEffect(int changeHp)
    {
        BeatenEffect.RestoreHpEffect(changeHp, this);
    }

    public bool HasSign(BuffSignType sign)
    {
        return buff.BattleCheckSign(sign);
    }

    int _curHp;
    public int CurHp {
        get {
            return _curHp;
        }
        set {
            // HP is kept in 0..max HP, the percent-boosted value from GetProp.
            _curHp = Mathf.Clamp(value, 0, GetProp(PropType.HP));
        }
    }
    
    public int[] Props {get; private set;}
    private int[] _originProps;
    private float[] _extraPercents;

    private CampType _camp = CampType.NONE;
    public AffectTrigger[] triggers { get; set; }

    public void Init(int[] props, CampType camp = CampType.NONE)
    {
        _camp = camp;
        Reset(props);
        buff = gameObject.GetOrAddComponent<BattleBuff>();
        // Runs after Reset so the clamp in CurHp uses the new max. It starts at the base HP, which
        // equals GetProp(HP) because Reset zeroes the percents.
        CurHp = Props[(int)PropType.HP];
    }

    /// <summary>
    /// Copies the incoming array so later AddProp calls never write into the caller's array, clears
    /// every percent bonus and drops all triggers.
    /// </summary>
    public void Reset(int[] props)
    {
        _originProps  = new int[props.Length];
        Props = new int[props.Length];
        Array.Copy(props, _originProps, props.Length);
        Array.Copy(props, Props, props.Length);
        _extraPercents = new float[props.Length];
        triggers = null;
    }

    public void HandleTriggers(AffectTriggerType type, BattleObject enemy)
    {
        if (triggers == null) return;

        for (int i = 0; i < triggers.Length; i++)
        {
            AffectTrigger trigger = triggers[i];
            // prop is a per mille chance: Range(0, 1000) yields 0..999, so prop 250 fires about
            // 25% of the time, 0 never fires and 1000 or more always fires.
            if (trigger.triggerType == type && UnityEngine.Random.Range(0, 1000) < trigger.prop)
            {
                if (trigger.target == TargetType.SELF)
                {
                    AddBuff(trigger.buffId);
                }
                else if (trigger.target == TargetType.ENEMY)
                {
                    enemy.AddBuff(trigger.buffId);
                }
                else if (trigger.target == TargetType.ENEMYS)
                {
                    var scene = SceneDataMgr.GameScene;
                    var roles = scene.GetCampRole(enemy._camp);
                    for (int j = 0; j < roles.Count; j++)
                        roles[j].GetComponent<BattleObject>().AddBuff(trigger.buffId);
                }
            }
        }
    }

    /// <summary>
    /// Same per mille roll and target handling as one HandleTriggers entry, here for a single
    /// AddBuffInfo; enemy must be non-null for ENEMY and ENEMYS targets.
    /// </summary>
    public void TryAddBuff(AddBuffInfo info, BattleObject enemy)
    {
        if (UnityEngine.Random.Range(0, 1000) < info.prop)
        {
            if (info.target == TargetType.SELF)
            {
                AddBuff(info.id);
            }
            else if (info.target == TargetType.ENEMY)
            {
                enemy.AddBuff(info.id);
            }
            else if (info.target == TargetType.ENEMYS)
            {
                var scene = SceneDataMgr.GameScene;
                var roles = scene.GetCampRole(enemy._camp);
                for (int j = 0; j < roles.Count; j++)
                    roles[j].GetComponent<BattleObject>().AddBuff(info.id);
            }
        }
    }

    public void AddBuff(int id)
    {
        buff.AddBuff(id);
    }

    public void OnDamage(DamageArgs args)
    {
        onDamage?.Invoke(args);
    }

    public int GetProp(PropType type)
    {
        int index = (int)type;
        if (Props == null || index < 0 || index >= Props.Length)
        {
            return 0;
        }

        // The result is truncated toward zero: base 1000 with percent 0.25 reads 1250. An
        // out-of-range type or an unset Props reads 0.
        return (int)(Props[index] * (1 + _extraPercents[index]));
    }

    public void AddProp(PropType type, int value, float percent)
    {
        int index = (int)type;
        int oldValue = GetProp(type);
        _extraPercents[index] += percent;

        Props[index] += value;

        if (type == PropType.HP)
        {
            // oldValue is read before both changes, so the difference is the full change in max
            // HP. With max 1000 and CurHp 500, AddProp(HP, 0, 0.2) raises max to 1200 and CurHp to
            // 700.
            CurHp += GetProp(type) - oldValue;
        }
    }

	public static int GetDamage(int index, int skillId, float coef, BattleObject battleObj, BattleObject hitObj, AttackSkill setSkill = null)
	{
		if (battleObj == null || hitObj == null)
		{
			return 0;
		}
        
        var skillConfig = GameManager.Instance.propsManager.ElementConfig;
        AttackSkill skill = null;
        // A nonzero skillId always wins; setSkill is used only when the id is 0.
        if (skillId != 0  || setSkill == null)
        {
            skill = skillConfig.GetSkillData(skillId);
        }
        else
        {
            skill = setSkill;
        }

        //防御增伤比例
        float rate = Mathf.Pow(hitObj.GetProp(PropType.DEFENSE), 2) / (Mathf.Pow(hitObj.GetProp(PropType.DEFENSE), 2) * 1.5f + hitObj.level * 600) * 0.8f;
        //攻击增伤比例
        float attack = Mathf.Max(1 - rate, 0.15f);
        //计算伤害
        var damageDelta = (attack * battleObj.GetProp(PropType.ATTACK));
        // Defense sets the reduction. Defense 100 at level 10 gives rate 10000 / (15000 + 6000) *
        // 0.8 ≈ 0.38, so about 62% of ATTACK passes. A random factor of 1.0 to 1.1 then applies.
        damageDelta *= 1f + UnityEngine.Random.value * 0.1f;
        if ( skill is DynamicAttackSkill)
        {
            var dySkill = skill as DynamicAttackSkill;
            damageDelta *= dySkill.affectInfo.damageRate;
            damageDelta += dySkill.affectInfo.damageAdd;

            // An out-of-range buff index logs an error and returns 0 before any HP change, so the
            // hit deals nothing.
            if (index >= dySkill.affectInfo.buffs.Length)
            {
                Debug.LogError("error buff 索引越界 skill id: " + skillId);
                return 0;
            }

            var buffAdd = dySkill.affectInfo.buffs[index];
            if (buffAdd.triggerType == AffectTriggerType.ON_ATTACK_ENEMY)
            {
                battleObj.TryAddBuff(buffAdd, hitObj);
            }
        }
        else if (skill is MonsterAttackSkill)
        {
            MonsterAttackSkill attackSkill = skill as MonsterAttackSkill;
            if (index >= 0 && index <= attackSkill.buffs.Length - 1)
            {
                var buffAdd = attackSkill.buffs[index];
                if (buffAdd.triggerType == AffectTriggerType.ON_ATTACK_ENEMY)
                {
                    battleObj.TryAddBuff(buffAdd, hitObj);
                }
            }

        }
        int dmgAdd = battleObj.GetProp(PropType.DAMAGE_ADDTITION) - hitObj.GetProp(PropType.DAMAGE_DERATE);
        // DAMAGE_ADDTITION minus DAMAGE_DERATE is per mille: 200 against 50 gives 1.15 times coef,
        // and the multiplier never drops below 0.1.
        damageDelta *= Mathf.Max((1 + dmgAdd * 0.001f) * coef, 0.1f);

        bool isCrit = battleObj.GetProp(PropType.CRIT_PROP) > UnityEngine.Random.Range(0, 1000);

		if (isCrit) {
            // CRIT_PROP is the per mille crit chance and CRIT_RATE the per mille bonus, so
            // CRIT_RATE 500 makes a crit deal 1.5 times.
            damageDelta *= 1 + battleObj.GetProp(PropType.CRIT_RATE) * 0.001f;
		}

        int suck = battleObj.GetProp(PropType.SUCK);
        if (suck > 0)
        {
            // Lifesteal heals SUCK per mille of the untruncated damage: 100 on 400 damage heals
            // 40, capped at max HP by CurHp.
            battleObj.CurHp += (int)(damageDelta * suck * 0.001f);
        }

		int damage = (int)damageDelta;
		// The CurHp setter stops at 0, so overkill is not carried over; the returned damage is
		// still the full rolled amount.
		hitObj.CurHp -= damage; 

		if (hitObj.CurHp <= 0) 
		{
			hitObj.CurHp = 0;
			// Kill heal is a per mille share of the attacker's boosted max HP; the CurHp clamp
			// limits it to that max.
			int killReturnHp = battleObj.GetProp(PropType.KILL_RETURN_HP);
			if(killReturnHp > 0)
			{
				float percent = killReturnHp * 0.001f;
				battleObj.CurHp += (int)(battleObj.GetProp(PropType.HP) * percent);
			}
		}

        battleObj.HandleTriggers(AffectTriggerType.ON_ATTACK_ENEMY, hitObj);

		// The ratio sent is the attacker's current HP over its max HP, taken after lifesteal and
		// kill heal.
		EventBus.SendEvent<Role, RoleDamegeEventArgs>("OnRoleDamaged", hitObj.GetComponent<Role>(),
			new RoleDamegeEventArgs(
				damage, 
				Vector3.zero, 
				(float)battleObj.CurHp / battleObj.GetProp(PropType.HP))
			);

		return damage;
	}
}
