using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// The hero. Its stats come from PropsManager and its skills from ElementConfig, each with its
/// own cooldown.
/// </summary>
public class Player : Role
{
    public static Player current;

    readonly Dictionary<int, float> m_CdEndTimes = new Dictionary<int, float>();

    void Awake()
    {
        current = this;
        roleCamp = CampType.PLAYER;
        Init(GameManager.Instance.propsManager.GetTotalProps());
        battleObj.level = GameManager.Instance.propsManager.PlayerLevel;
        battleObj.ObserveEveryValueChanged(b => b.CurHp).Subscribe(hp =>
        {
            int max = battleObj.GetProp(PropType.HP);
            GameMessageBroker.Publish(GameEventType.PlayerHpRefreshed, max > 0 ? (float)hp / max : 0f);
        }).AddTo(gameObject);
        GameMessageBroker.Receive(GameEventType.PlayerRelive).Subscribe(_ => Relive()).AddTo(gameObject);
    }

    /// <summary>
    /// Runs after the battle UI module that SceneDataMgr opens in the same frame, so it hears
    /// OnPlayerInited.
    /// </summary>
    void Start()
    {
        if (avatar != null)
        {
            avatar.SetHitBoxLayer(LayersMgr.HitLayer, TagMgr.Player);
        }
        EventBus.SendEvent<Player>(EventType.OnPlayerInited, this);
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

    void Relive()
    {
        battleObj.CurHp = battleObj.GetProp(PropType.HP);
        var fsms = GetComponents<PlayMakerFSM>();
        for (int i = 0; i < fsms.Length; i++)
        {
            fsms[i].SendEvent("relive");
        }
    }

    public AttackSkill GetSkill(int skillId)
    {
        return GameManager.Instance.propsManager.ElementConfig.GetSkillData(skillId);
    }

    /// <summary>
    /// Seconds left before the skill can be cast again; 0 when ready.
    /// </summary>
    public float GetSkillReaminCd(int skillId)
    {
        float endTime;
        if (!m_CdEndTimes.TryGetValue(skillId, out endTime))
        {
            return 0;
        }
        return Mathf.Max(0, endTime - Time.time);
    }

    /// <summary>
    /// A known skill that is ready; while castingSkillId is cast it must also have a higher
    /// priority to interrupt it.
    /// </summary>
    public bool CanUseSkill(int skillId, int castingSkillId)
    {
        var skill = GetSkill(skillId);
        if (skill == null || GetSkillReaminCd(skillId) > 0)
        {
            return false;
        }
        var casting = castingSkillId == 0 ? null : GetSkill(castingSkillId);
        return casting == null || skill.priority > casting.priority;
    }

    /// <summary>
    /// Starts the skill's cooldown; false when the skill is unknown or still cooling down.
    /// </summary>
    public bool CastSkill(int id)
    {
        if (!CanUseSkill(id, 0))
        {
            return false;
        }
        m_CdEndTimes[id] = Time.time + GetSkill(id).cd;
        return true;
    }
}
