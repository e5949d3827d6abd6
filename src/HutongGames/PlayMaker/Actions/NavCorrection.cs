/*
 * Keeps the owner on the current PolyNav2D area while the state runs: each frame, a position that
 * fails PointIsValid is replaced by the edge point GetCloserEdgePoint returns for it. OnEnter only
 * resolves the owner and finishes at once when there is none. With no current nav map nothing
 * moves.
 */
using UnityEngine;
using UniRx;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MyAction/Move")]
	public class NavCorrection : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		GameObject go;
		public override void OnEnter()
		{
			base.OnEnter();
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			if (go == null)
			{
				Finish();
				return;
			}
		}
		
		public override void OnUpdate()
		{
            PolyNav2D nav = PolyNav2D.current;
	        bool pointValid = false;
        	Vector3 currentPosition = go.transform.position;

	        if (nav != null) {
	            pointValid = nav.PointIsValid(currentPosition);
	        }

	        if(!pointValid && nav != null) {
	        	var closerEdgePoint = nav.GetCloserEdgePoint(currentPosition,currentPosition);
	            currentPosition = closerEdgePoint;
	        	go.transform.position = currentPosition;
	        }
		}
	}
}
