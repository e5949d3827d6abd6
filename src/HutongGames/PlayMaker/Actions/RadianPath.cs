/*
 * Picks a reachable spot at targetObject and writes a five-point curved approach to it into
 * posList, then sends finishEvent. UpdatePos tries the points OffextY above, at and below the
 * target in random order and keeps the first that PolyNav2D.current accepts; when none is accepted
 * it uses the target position. moveToTargetThreeWay turns the gap from the owner to that spot into
 * five absolute waypoints, which SetPath stores as boxed Vector2 values. moveAroundTargetThreeWay
 * builds five points on a straight line to an end point set a distance away from a target.
 */
using System;
using System.Collections.Generic;
namespace HutongGames.PlayMaker.Actions
{
	using UnityEngine;

    [ActionCategory("MyAction/Move")]
	public class RadianPath : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[RequiredField]
		public FsmGameObject targetObject;

		Vector2 targetPos;
		GameObject go;
		[ArrayEditor(VariableType.Vector3, "", 0, 0, 65536)]
		public FsmArray posList;

		[Tooltip("播放完成后的事件")]
		public FsmEvent finishEvent;
		public float OffextY = 1.16f;
		public override void OnEnter()
		{
			base.OnEnter();
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			if (go == null)
			{
				Finish();
				return;
			}
			
			UpdatePos();
		}
		
		void UpdatePos() {
			var enemyPos = targetObject.Value.transform.position;
			var candidates = new List<Vector2>();
			Vector2 topPos = new Vector2(enemyPos.x, enemyPos.y + OffextY);
			Vector2 bottomPos = new Vector2(enemyPos.x, enemyPos.y - OffextY);
			candidates.Add(topPos);
			candidates.Add(enemyPos);
			candidates.Add(bottomPos);
			// Each rejected candidate is removed, so the loop makes at most three validity checks
			// before falling back to enemyPos, which is then used without a check.
			while(true) {
				if(candidates.Count == 0) {
					targetPos = enemyPos;
					break;
				}
				int index = UnityEngine.Random.Range(0, candidates.Count);
				Vector2 candidate = candidates[index];
				bool pointValid = PolyNav2D.current.PointIsValid(candidate);
				if(pointValid) {
					targetPos = candidate;
					break;
				} else {
					candidates.RemoveAt(index);
				}
			}
			// The target comes first and the owner second; the owner's position becomes a Vector2,
			// dropping z.
			Vector2[] path = moveToTargetThreeWay(targetPos, go.transform.position);
			SetPath(path);
        }

        void SetPath(Vector2[] path)
        {
            var container = new object[path.Length];
            for (int i = 0; i < path.Length; i++)
            {
                container[i] = path[i];
            }
            if (posList == null)
            {
                posList = new HutongGames.PlayMaker.FsmArray();
            }
            posList.Values = container;

            Fsm.Event(finishEvent);
        }
        /// <summary>
        /// Returns own + offset for i = 1 to 5, so result[4] is the last waypoint; type picks one
        /// of three curve shapes.
        /// </summary>
        public static Vector2[] moveToTargetThreeWay(Vector2 target, Vector2 own)
        {
            Vector2[] result = new Vector2[5];
            int type = UnityEngine.Random.Range(0, 100);
            // The draw is overwritten with 70, so the branch for type below 80 is the one taken.
            type = 70;
            float dx = target.x - own.x;
            float dy = target.y - own.y;

            for (int i = 1; i < 6; i++)
            {

                Vector2 offset;
                offset = new Vector2();
                if (type < 80)
                {
                    float direct = 1;// 方向
                    // direct is 1 when the target lies left or level and -1 when right, pulling
                    // the last X one unit short on the owner's side; dx = 4 gives X offsets 0.6,
                    // 1.2, 1.8, 2.4, 3.
                    if (dx > 0)
                    {
                        direct = -1;
                    }
                    offset.x = (dx + direct) * i / 5;
                    if (i <= 4)
                    {
                        // Y follows a quarter sine that reaches the full height dy at i = 4, so the
                        // path climbs fast early and levels off; dy = 2 gives about 0.77, 1.41,
                        // 1.85, 2, 2.
                        offset.y = dy * Mathf.Sin(Mathf.PI / 2 * ((float)i / 4));
                    }
                    else
                    {
                        offset.y = dy;
                    }
                }
                else if (type < 90)
                {
                    // Middle shape: X overshoots the target by 3 units by i = 3 and then swings
                    // back, while Y is dy - 1 (when dy > 0) or dy + 1 for the first two points.
                    // With dx = 4 and dy = 2, X runs 2.33, 4.67, 7, 6, 4.99 and Y runs 1, 1, 2, 2,
                    // 2.
                    float direct = 3;// 方向
                    if (dx < 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 3)
                    {
                        offset.x = (dx + direct) * i / 3;
                    }
                    else
                    {
                        // direct * (i - 3) / 2 is float arithmetic: half of direct at i = 4, all at i = 5, times 0.67.
                        offset.x = dx + direct - direct * (i - 3) / 2 * 0.67f;
                    }
                    direct = 1;// 方向
                    if (dy > 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 2)
                    {
                        offset.y = dy + direct;
                    }
                    else
                    {
                        offset.y = dy;
                    }
                }
                else
                {

                    // Last shape: X reaches dx + 3 (dx - 3 when dx < 0) at i = 4 and ends one unit
                    // past the target. Y starts one unit beyond dy, away from the owner, and
                    // settles on dy by i = 4. With dx = 4 and dy = 2, X runs 1.75, 3.5, 5.25, 7, 5
                    // and Y runs 3, 3, 2.5, 2, 2.
                    float direct = 3;// 方向
                    if (dx < 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 4)
                    {
                        offset.x = (dx + direct) * i / 4;
                    }
                    else
                    {
                        offset.x = dx + 1 * direct / Mathf.Abs(direct);
                    }
                    direct = 1;// 方向
                    if (dy < 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 2)
                    {
                        offset.y = dy + direct;
                    }
                    else
                    {
                        if (i <= 4)
                        {
                            // direct * (i - 2) / 2 is float arithmetic: half of direct at i = 3, all of it at i = 4.
                            offset.y = dy + direct - direct * (i - 2) / 2;
                        }
                        else
                        {
                            offset.y = dy;
                        }
                    }

                }
                result[i - 1] = (offset + own);
            }

            return result;
        }

        /// <summary>
        /// Uses the localPosition of both transforms and returns five points own + end × i / 5,
        /// evenly spaced on a straight line. type decides where the end lies: below 50, from 50 to
        /// 79, or 80 and up.
        /// </summary>
        public static Vector3[] moveAroundTargetThreeWay(Transform target, Transform own, float distance)
		{
			Vector3[] result = new Vector3[5];
			int type = UnityEngine.Random.Range(0,100);
            float dx = target.localPosition.x - own.localPosition.x;
            float dy = target.localPosition.y - own.localPosition.y;

			for(int i = 1;i <6;i++)
			{
				
				Vector3 offset;
				offset = new Vector3();
				if(type<50)
				{
					// The end is the given distance from the target at 0.2 radians (about 11.5°)
					// off horizontal. It sits on the owner's side in X and beyond the target in Y,
					// above it when dy > 0. A distance of 2 puts it about 1.96 units across and
					// 0.40 vertically.
					float endX = Mathf.Cos (0.2f) * distance;
					float endY = Mathf.Sin(0.2f) * distance;
                    if (dx > 0) 
                    {
                        endX =( target.localPosition.x -endX - own.localPosition.x);
                    }else
                    {
                        endX =( target.localPosition.x + endX - own.localPosition.x);
                    }
                     offset.x = endX * i / 5;
                    if (dy > 0)
                    {
                        endY =( target.localPosition.y + endY - own.localPosition.y);
                    }else
                    {
                        endY =( target.localPosition.y - endY - own.localPosition.y);
                    }  
					offset.y = endY * i / 5;
				}
				else if(type < 80)
				{ 
					// Same end as the first shape, but on the owner's side in Y as well.
					float endX = Mathf.Cos (0.2f) * distance;
					float endY = Mathf.Sin(0.2f) * distance;
                    if (dx > 0)
                    {
                        endX =( target.localPosition.x -endX - own.localPosition.x);
                    }else
                    {
                        endX =( target.localPosition.x + endX - own.localPosition.x);
                    }
                     offset.x = endX * i / 5;
                    if (dy > 0)
                    {
                        endY =( target.localPosition.y - endY - own.localPosition.y);
                    }else
                    {
                        endY =( target.localPosition.y + endY - own.localPosition.y);
                    }  
					offset.y = endY * i / 5;
				}
				else 
				{
                    // The end lies 0.8 × distance past the target in X, on the side away from the
                    // owner.
                    float endX = (target.localPosition.x-distance*0.8f-own.localPosition.x);
                    
				    if (dx > 0)
                    {
                        endX =( target.localPosition.x + distance * 0.8f - own.localPosition.x);
                    }
				    offset.x = endX * i / 5;
					
                    // When the vertical gap is under 1, the first three points sit one unit off
                    // the owner's height, downward if the target is above and upward otherwise.
                    // With a larger gap they stay at the owner's height.
                    float nudgeY=0;
                    if (Mathf.Abs(dy)<1)
                    {
                        nudgeY = 1;
                    }
                    if (dy > 0)
                    {
                        nudgeY *= -1;
                    }
					if(i<=3)
					{
                        offset.y =nudgeY;
					}else
					{
                        // From i = 4 Y closes in on dy: half the gap at i = 4 and all of it at i =
                        // 5.
                        offset.y = dy*(i-3) / 2;
					}



				}
				result[i-1]=(offset + own.localPosition);
			}

            return result;
		}

	}
}
