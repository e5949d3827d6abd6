/*
 * Runs a projectile volley: it flies the GameObjects held in FSM variables "l" and "r" up to y 20
 * over one second and destroys them. When "r" lands, it starts a timer that drops Maxnum copies of
 * the rocket prefab, one every intervalTime seconds. Each copy's "main" FSM gets a landing point
 * in initPos and the owner's BattleObject, then the "Down" event. The type picks the landing
 * points: the target's current position, a horizontal line, or a circle around the target. The
 * timer is bound to the owner and the action never calls Finish.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using HutongGames.PlayMaker;

	[ActionCategory("MyAction/Avatar")]
	public class GoblinExcavatorRelease: FsmStateAction
	{
		[RequiredField]
		public FsmGameObject target;

		[RequiredField]
		public FsmGameObject rocket;
		[ObjectType(typeof(ExcavatorReleaseType))]
		public FsmEnum type;
		/// <summary>
		/// Also the size of the line and circle arrays; must be positive, as the circle divides 360
		/// by it.
		/// </summary>
		public FsmInt Maxnum = 8;
		public FsmFloat intervalTime;
		public override void OnEnter ()
		{
			var r = Fsm.GetFsmGameObject ("r").Value;
			var l = Fsm.GetFsmGameObject ("l").Value;
			l.transform.DOMoveY (20, 1).SetEase (Ease.InCirc).OnComplete (()=>{
				GameObject.Destroy(l);
			});
			// Only r's completion starts the volley, so the first drop comes about one second plus
			// intervalTime after entry.
			r.transform.DOMoveY (20, 1).SetEase (Ease.InCirc).OnComplete (()=>{
				GameObject.Destroy(r);
				Create();
			});
				
		}
		void GetRelease(Vector3 landingPos)
		{
			var projectile = GameObject.Instantiate (this.rocket.Value);
			projectile.transform.SetParent (SceneDataMgr.GameScene.transform, false);
			var fsm = PlayMakerFSM.FindFsmOnGameObject (projectile, "main");
			//初始化位置
			if (fsm != null) {
				fsm.Fsm.GetFsmVector3 ("initPos").Value = landingPos;
				BattleObject battleObject = base.Owner.GetComponent<BattleObject> ();
				fsm.Fsm.GetFsmObject ("battleObj").Value = battleObject;
				fsm.Fsm.Event ("Down");
			}
		}
		void Create()
		{
			Func<Vector3[]> linePositions = () => {
				Vector3[] positionArray = new Vector3[this.Maxnum.Value];
				// Points are 1.5 units apart and centred on the target's x: Maxnum 8 gives
				// halfWidth 5.25, so offsets run -5.25, -3.75 … 5.25.
				float halfWidth = ((this.Maxnum.Value-1) / 2f)* 1.5f;
				Vector3 firstPoint = new Vector3(this.target.Value.transform.position.x  - halfWidth, this.target.Value.transform.position.y, 0);
				for (int i = 0; i < positionArray.Length; i++) {
					positionArray[i] = new Vector3(firstPoint.x + i* 1.5f, firstPoint.y, 0);
				}
				return positionArray;
			};
			Func<Vector3[]> spherePositions = () => {
				//画圆点坐标
				Vector3[] positionArray = new Vector3[this.Maxnum.Value];
				// Integer degrees: Maxnum 8 gives 45 per step, while 7 gives 51, so the last point
				// sits at 306 degrees.
				var between = 360/this.Maxnum.Value;  //每个多少度
				var degree = 0;  //从哪个度数开始
				Vector3 positionOfCenter = target.Value.transform.position;  //圆心位置为目标位置
				for (int i = 0; i < this.Maxnum.Value; i++) {
					float radian = degree / 180f * Mathf.PI;  //角度转弧度
					// Radius 1.5, starting at 0 degrees to the right and turning counterclockwise
					// in the XY plane.
					float pointX = positionOfCenter.x + 1.5f * Mathf.Cos(radian);
					float pointY = positionOfCenter.y + 1.5f * Mathf.Sin(radian);
					positionArray[i] = new Vector3(pointX,pointY, 0);
					degree = degree + between;
				}
				return positionArray;
			};
			IDisposable disposable=null;
			Vector3[] positions = null;
			int curNum=0;
			// First tick after one interval, then every interval; tick n uses point n-1. Line and
			// circle points are fixed on the first tick from the target's position then, while
			// Single follows the target on every tick.
			disposable = Observable.Timer (TimeSpan.FromSeconds ( this.intervalTime.Value), TimeSpan.FromSeconds (this.intervalTime.Value)).Subscribe ((l) => {
				curNum++;
				Vector3 pos=Vector3.zero;
				// Any other type leaves pos at the origin.
				if((ExcavatorReleaseType)type.Value ==ExcavatorReleaseType.Single){
					pos = target.Value.transform.position;
				}else if((ExcavatorReleaseType)type.Value ==ExcavatorReleaseType.Line){
					if(positions==null)positions = linePositions();
					pos=positions[curNum-1];
				}else if((ExcavatorReleaseType)type.Value ==ExcavatorReleaseType.Sphere){
					if(positions==null)positions = spherePositions();
					pos=positions[curNum-1];
				}
				GetRelease(pos);
				// Disposing from inside the callback stops the timer after Maxnum drops.
				if( curNum >= this.Maxnum.Value){
					disposable.Dispose();
				}
			}).AddTo (this.Owner);
		}
	}
