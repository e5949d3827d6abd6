/*
 * Moves the owner each frame toward a target object's position in the XY plane, optionally kept on
 * the current 2D navmesh. It sends finishEvent when within 0.1 units of the target or when
 * holdTime runs out. The target point is read on entry and, with isUpdateTarget, again every
 * frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
[ActionCategory("MyAction/Move")]
public class TargetMove : FsmStateAction {
	[RequiredField]
	public FsmOwnerDefault gameObject;
	[RequiredField]
	public FsmGameObject targetObject;
	public FsmFloat speed;
	public bool isRoleSpeed;
	public FsmBool isNav;
	public FsmBool isPointIsValid;
	public FsmEvent navEvent;
	public FsmEvent finishEvent;
	public FsmFloat holdTime;
	private GameObject go;
	private GameObject goTarget;
	private Vector3 targetPos;
	public FsmFloat Scale = 1;
	public FsmBool AutoAvatarDirection = false;
	public FsmBool isUpdateTarget = true;
	public FsmVector2 speedScale = new FsmVector2(Vector2.one);
	Avatar curAvatar;
	private float timer;
    private BattleObject battleObject;
	/// <summary>
	/// OnEnter
	/// </summary>
	public override void OnEnter() {
		base.OnEnter();
		go = Fsm.GetOwnerDefaultTarget(gameObject);
		if(go == null) {
			Finish();
			return;
		}
		// Components are fetched only while the cached reference is null, so later entries reuse
		// them.
		if(isRoleSpeed && battleObject == null) {
			battleObject = go.GetComponent<BattleObject>();
		}
		if(AutoAvatarDirection.Value && curAvatar == null) {
			curAvatar = go.GetComponent<Avatar>();
		}
		timer = 0;
		UpdatePos();
	}
	public override void OnUpdate() {
		DoMoveTowards();
	}

	void UpdatePos() {
		targetPos = targetObject.Value.transform.position;
	}

	void DoMoveTowards() {
		if(holdTime.Value > 0) {
			timer += Time.deltaTime;
			// On timeout the action finishes and sends finishEvent without moving that frame.
			if(timer >= holdTime.Value) {
				Finish();
				Fsm.Event(finishEvent);
				return;

			}
		}
		if(isUpdateTarget.Value)
			UpdatePos();
		Vector3 pos = go.transform.position;
		if(AutoAvatarDirection.Value && curAvatar != null) {
			// The skeleton is flipped while the owner is left of the target, and unflipped when
			// level with or right of it.
			curAvatar.skel.skeleton.FlipX = pos.x >= targetPos.x ? false : true;
		}
		if(isRoleSpeed && battleObject!=null) {
            // The role's move speed is scaled by 0.001 and written back into speed, so 3000
            // becomes 3.
            speed.Value = battleObject.GetProp(PropType.MOVE_SPEED) * 0.001f;
		}
		Vector3 direction = Vector3.zero;
		direction.x = targetPos.x - pos.x;
		direction.y = targetPos.y - pos.y;
		// From (0,0) toward (3,4) at speed 2, Scale 1 and deltaTime 0.5, the step is (0.6,0.8)
		// before speedScale multiplies each axis.
		direction = direction.normalized * speed.Value * Scale.Value * Time.deltaTime;
		direction.x *=speedScale.Value.x;
        direction.y *=speedScale.Value.y;
		var newPos = pos + direction;
		if(isNav.Value) {
			var nav2d = PolyNav2D.current;
			bool pointIsValid = false;
			if(nav2d != null) {
				pointIsValid = nav2d.PointIsValid(newPos);
			}
			// When the step leaves the navmesh, the owner either slides to the nearest edge point
			// or stays put (always, while no navmesh is current); either way navEvent fires.
			if(isPointIsValid.Value&&!pointIsValid&&nav2d != null) {
                newPos = nav2d.GetCloserEdgePoint(pos, newPos);
				go.transform.position = newPos;
			} else if(pointIsValid) {
				go.transform.position = newPos;
			}
			if(!pointIsValid)
				Fsm.Event(navEvent);
		} else {
			go.transform.position = newPos;
		}

		// Arrival ignores z and is measured after this frame's move.
		var magnitude = ((Vector2)(go.transform.position - targetPos)).magnitude;
		if(magnitude < 0.1f) {
			Fsm.Event(finishEvent);
		}
	}
}
