/*
 * Requests a PolyNav2D path from the owner to targetObject. When the observable delivers it, the
 * points are stored as boxed Vector2 values in posList and finishEvent is sent.
 */
using UnityEngine;
using UniRx;
using System;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MyAction/Move")]
	public class NavPath : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject targetObject;
		[ArrayEditor(VariableType.Vector3, "", 0, 0, 65536)]
		public FsmArray posList;

		[Tooltip("播放完成后的事件")]
		public FsmEvent finishEvent;
		
		IDisposable findPathDisposable;
		
		public override void OnEnter()
		{
			base.OnEnter();
			UpdateTargetPos();
		}
		
		void UpdateTargetPos() {
			var observable = PolyNav2D.current.FindPath(Owner.transform.position,targetObject.Value.transform.position);
			findPathDisposable = observable.Subscribe(SetPath);
		}

		void SetPath(Vector2[] path) {
			var container = new object[path.Length];
			for(int i = 0;i < path.Length;i++) {
				container[i] = path[i];
			}
			if(posList == null) {
				posList = new HutongGames.PlayMaker.FsmArray();
			}
			posList.Values = container;
			Fsm.Event(finishEvent);
		}

		public override void OnExit()
		{
			base.OnExit();
			// Disposing the kept subscription on exit stops a path that arrives after the state is
			// left from being written or sending finishEvent.
			if(findPathDisposable != null) {
				findPathDisposable.Dispose();
			}
		}
	}
}
