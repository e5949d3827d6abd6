/*
 * Moves the owner each frame toward a point level with a target object but held holdX units to one
 * side of it, on the side the owner is on. It can keep the owner on the current 2D navmesh and
 * sends finishEvent when within 0.1 units of that point.
 */
using UnityEngine;
using HutongGames.PlayMaker;
[ActionCategory("MyAction/Move")]
public class TargetYMove : FsmStateAction {
	[RequiredField]
	public FsmOwnerDefault gameObject;
	[RequiredField]
	public FsmGameObject targetObject;
	public FsmFloat speed;
	[RequiredField]
	public FsmFloat holdX;
	public FsmBool isUpdate;
	public FsmBool isNav;
	public FsmBool isPointIsValid;
	public FsmEvent navEvent;
	public FsmEvent finishEvent;
	private GameObject go;
	private GameObject goTarget;
	private Vector3 targetPos;
	public bool isRoleSpeed;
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
		if(isRoleSpeed && battleObject == null) {
			battleObject = go.GetComponent<BattleObject>();
		}
		UpdatePos();
	}
	public override void OnUpdate() {
		DoMoveTowards();
	}

	void UpdatePos() {
		targetPos.y = targetObject.Value.transform.position.y;
		targetPos.x = targetObject.Value.transform.position.x;
		// The offset keeps the owner's side. With the target at x 5 and holdX 2, an owner at x 8
		// aims for 7 and one at x 1 aims for 3. An owner level with the target aims for the left
		// side.
		if(go.transform.position.x > targetPos.x) {
			targetPos.x = targetPos.x + holdX.Value;
		} else {
			targetPos.x = targetPos.x - holdX.Value;
		}
	}

	void DoMoveTowards() {
		// Without isUpdate the point is fixed on entry, so a moving target is not followed.
		if(isUpdate.Value) {
			UpdatePos();
		}
		Vector3 pos = go.transform.position;
		Vector3 direction = Vector3.zero;
		direction.x = targetPos.x - pos.x;
		direction.y = targetPos.y - pos.y;
		if(isRoleSpeed&&battleObject!=null) {
            speed.Value = battleObject.GetProp(PropType.MOVE_SPEED) * 0.001f;
		}
		// There is no Scale factor here, so each frame covers speed times deltaTime units toward
		// the point.
		direction = direction.normalized * speed.Value * Time.deltaTime;
		var newPos = pos + direction;
		if(isNav.Value) {
			var nav2d = PolyNav2D.current;
			bool pointIsValid = false;
			if(nav2d != null) {
				pointIsValid = nav2d.PointIsValid(newPos);
			}
			// An off-mesh step is clamped to the navmesh edge or skipped (always, while no navmesh
			// is current), and navEvent is sent in both cases.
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
		var magnitude = ((Vector2)(go.transform.position - targetPos)).magnitude;
		if(magnitude < 0.1f) {
			Fsm.Event(finishEvent);
		}
	}
}
