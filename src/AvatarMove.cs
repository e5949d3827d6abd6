/*
 * Moves the target's transform by the Avatar's deltaPosition each time the Avatar raises
 * onAvatarMove while the state is active. With isNav set, a step that would leave the current
 * PolyNav2D area is pulled back to an edge point.
 */
using UnityEngine;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;
using HutongGames.PlayMaker.Actions;
using TelsaTor;


[ActionCategory("MyAction/Avatar")]
public class AvatarMove : ComponentAction<Avatar>
{
    [RequiredField]
    [CheckForComponent(typeof(Avatar))]
    [Tooltip("Game Object to play the SkeletonAnimation on.")]
    public FsmOwnerDefault gameObject;
    public FsmBool isNav;
    [Tooltip("有时候只想订阅，不想移动.")]
    public FsmBool isMove;
    Vector3 allPos;

    public override void OnEnter()
    {
        var go = Fsm.GetOwnerDefaultTarget(gameObject);
        if (!UpdateCache(go))
        {
            Finish();
            return;
        }

        avatar.onAvatarMove += OnAvatarMove;
    }
    public override void OnExit()
    {
        base.OnExit();
        if (avatar != null)
            avatar.onAvatarMove -= OnAvatarMove;
    }

    void OnAvatarMove()
	{
        if (!isMove.Value
            || avatar.deltaPosition == Vector3.zero) return;


        var pos = Owner.transform.position;
        // Example: position (1,0,0) plus delta (0.5,0,0) gives the candidate position (1.5,0,0).
        var newPos = pos + avatar.deltaPosition;

		if (isNav.Value)
		{
	        var nav = PolyNav2D.current;
	        // With no current nav map, the unclamped position is used.
	        if (nav != null && !nav.PointIsValid(newPos))
	            newPos = nav.GetCloserEdgePoint(pos, newPos);
		}

        Owner.transform.position = newPos;
    }
}
