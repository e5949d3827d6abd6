/*
 * Copies collider objects from the owner's Avatar into same-named FSM GameObject variables when
 * the state is entered, then finishes at once. Each copy runs only when the FSM declares that
 * variable and the Avatar field is set; otherwise the variable keeps its value.
 */
using UnityEngine;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using TelsaTor;


[ActionCategory("MyAction/Avatar")]
public class AvatarInit : FsmStateAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        // The Avatar is read from the FSM owner with no null check, so the owner must carry one.
        var avatar = Owner.GetComponent<Avatar>();
        if (!Fsm.GetFsmGameObject("attackBox").IsNone && avatar.attackBox != null)
        {
            Fsm.GetFsmGameObject("attackBox").Value = avatar.attackBox.gameObject;
        }

        if (!Fsm.GetFsmGameObject("hitBox").IsNone && avatar.bodyBox != null)
        {
            Fsm.GetFsmGameObject("hitBox").Value = avatar.bodyBox.gameObject;
        }

        if (!Fsm.GetFsmGameObject("roleFeetBox").IsNone && avatar.roleFeetBox != null)
        {
            Fsm.GetFsmGameObject("roleFeetBox").Value = avatar.roleFeetBox;
        }

        if (!Fsm.GetFsmGameObject("roleJumpFeetBox").IsNone && avatar.roleJumpFeetBox != null)
        {
            Fsm.GetFsmGameObject("roleJumpFeetBox").Value = avatar.roleJumpFeetBox;
        }

        Finish();
    }
}
