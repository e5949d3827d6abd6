/*
 * Listens to the target Avatar's events while the state is active and raises skillEvent on the FSM
 * when an "interrupt" event arrives and skillId is non-zero. The handler is added on entry and
 * removed on exit, so only events during the state count.
 */
using UnityEngine;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;
using HutongGames.PlayMaker.Actions;
using TelsaTor;

[ActionCategory("MyAction/Avatar")]
public class AvatarInterruptEvent : ComponentAction<Avatar>
{
    [RequiredField]
    [CheckForComponent(typeof(Avatar))]
    [Tooltip("Game Object to play the SkeletonAnimation on.")]
    public FsmOwnerDefault gameObject;
    public FsmInt skillId;
    public FsmEvent skillEvent;

    public override void OnEnter()
    {
        base.OnEnter();

        var go = Fsm.GetOwnerDefaultTarget(gameObject);
        if (!UpdateCache(go))
        {
            Finish();
            Debug.LogError("AvatarBreakEvent 参数错误");
            return;
        }

        avatar.onEvent += OnEvent;
    }

    public override void OnExit()
    {
        base.OnExit();
        if (avatar != null)
            avatar.onEvent -= OnEvent;
    }

    void OnEvent(Avatar.Event evt)
    {
        if (evt.name == "interrupt")
        {
            // A skillId of 0 suppresses the event entirely.
            if (skillId.Value == 0) return;
            Fsm.Event(skillEvent);
        }
    }
}
