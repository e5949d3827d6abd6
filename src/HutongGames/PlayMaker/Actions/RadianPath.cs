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
			var tempPos = new System.Collections.Generic.List<Vector2>();
			// OffextY sets how far above and below the target the alternative spots lie.
			Vector2 topPos = new Vector2(enemyPos.x, enemyPos.y + OffextY);
			Vector2 bottomPos = new Vector2(enemyPos.x, enemyPos.y - OffextY);
			tempPos.Add(topPos);
			tempPos.Add(enemyPos);
			tempPos.Add(bottomPos);
			// Candidates are tried in random order and dropped when outside the walkable area; if
			// none is valid, the target's own position is used.
			while(true) {
				if(tempPos.Count == 0) {
					targetPos = enemyPos;
					break;
				}
				int random = UnityEngine.Random.Range(0, tempPos.Count);
				Vector2 posXX = tempPos[random];
				bool pointValid = PolyNav2D.current.PointIsValid(posXX);
				if(pointValid) {
					targetPos = posXX;
					break;
				} else {
					tempPos.RemoveAt(random);
				}
			}
			// The path is built from the owner's current position to the chosen spot.
			Vector2[] enemyF = moveToTargetThreeWay(targetPos, go.transform.position);
			SetPath(enemyF);
        }

        void SetPath(Vector2[] vector2)
        {
            var container = new object[vector2.Length];
            for (int i = 0; i < vector2.Length; i++)
            {
                container[i] = vector2[i];
            }
            if (posList == null)
            {
                posList = new HutongGames.PlayMaker.FsmArray();
            }
            posList.Values = container;

            Fsm.Event(finishEvent);
        }
        /// <summary>
        /// Builds five points from own toward target along a bent path. Each point is an offset
        /// from own, so the last point lands near target.
        /// </summary>
        public static Vector2[] moveToTargetThreeWay(Vector2 target, Vector2 own)
        {
            Vector2[] result = new Vector2[5];
            int type = UnityEngine.Random.Range(0, 100);
            // The random roll is overwritten, so only the first shape below is ever built.
            type = 70;
            float w = target.x - own.x;
            float b = target.y - own.y;

            for (int i = 1; i < 6; i++)
            {

                Vector2 w2;
                w2 = new Vector2();
                if (type < 80)
                {
                    float direct = 1;// 方向
                    // direct is 1 when the target lies left or level and -1 when right, pulling
                    // the last X one unit short on the owner's side; w = 4 gives X offsets 0.6,
                    // 1.2, 1.8, 2.4, 3.
                    if (w > 0)
                    {
                        direct = -1;
                    }
                    w2.x = ((float)(w + direct) * i / 5);
                    if (i <= 4)
                    {
                        // Y follows a quarter sine that reaches the full height b at i = 4, so the
                        // path climbs fast early and levels off; b = 2 gives about 0.77, 1.41,
                        // 1.85, 2, 2.
                        w2.y = (float)(b * Mathf.Sin(Mathf.PI / 2 * ((float)i / 4)));
                    }
                    else
                    {
                        w2.y = b;
                    }
                }
                else if (type < 90)
                {
                    float direct = 3;// 方向
                    if (w < 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 3)
                    {
                        w2.x = ((float)(w + direct) * i / 3);
                    }
                    else
                    {
                        // (i - 3) / 2 is integer division, so it is 0 at i = 4 and 1 at i = 5.
                        w2.x = ((float)(w + direct - direct * (i - 3) / 2 * 0.67f));
                    }
                    direct = 1;// 方向
                    if (b > 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 2)
                    {
                        w2.y = (float)(b + direct);
                    }
                    else
                    {
                        w2.y = b;
                    }
                }
                else
                {

                    float direct = 3;// 方向
                    if (w < 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 4)
                    {
                        w2.x = ((float)(w + direct) * i / 4);
                    }
                    else
                    {
                        w2.x = ((float)(w + 1 * direct / Mathf.Abs(direct)));
                    }
                    direct = 1;// 方向
                    if (b < 0)
                    {
                        direct *= -1;
                    }
                    if (i <= 2)
                    {
                        w2.y = (float)((float)(b + direct));
                    }
                    else
                    {
                        if (i <= 4)
                        {
                            // (i - 2) / 2 is integer division: 0 at i = 3, 1 at i = 4.
                            w2.y = (float)((float)(b + direct - direct * (i - 2) / 2));
                        }
                        else
                        {
                            w2.y = b;
                        }
                    }

                }
                // Offsets are turned into absolute points by adding the owner's position.
                result[i - 1] = (w2 + own);
            }

            return result;
        }

        /// <summary>
        /// Builds five points from own to a spot about distance from target, using local positions.
        /// One of three shapes is picked at random: 50%, 30% or 20%.
        /// </summary>
        public static Vector3[] moveAroundTargetThreeWay(Transform target, Transform own, float distance)
		{
			Vector3[] result = new Vector3[5];
			int type = UnityEngine.Random.Range(0,100);
            float w = target.localPosition.x - own.localPosition.x;
            float b = target.localPosition.y - own.localPosition.y;

			for(int i = 1;i <6;i++)
			{
				
				Vector3 w2;
				w2 = new Vector3();
				if(type<50)
				{
					// The end spot is offset from the target by distance at 0.2 rad; distance 2
					// gives about 1.96 across and 0.40 up or down.
					float w1 = Mathf.Cos (0.2f) * distance;
					float b1 = Mathf.Sin(0.2f) * distance;
                    if (w > 0) 
                    {
                        // The X offset is placed on the owner's side of the target, so the path
                        // stops short of it.
                        w1 =( target.localPosition.x -w1 - own.localPosition.x);
                    }else
                    {
                        w1 =( target.localPosition.x + w1 - own.localPosition.x);
                    }
                     w2.x =(float)( w1 * i / 5);
                    if (b > 0)
                    {
                        // The first shape ends beyond the target vertically; the second, below,
                        // ends short of it.
                        b1 =( target.localPosition.y + b1 - own.localPosition.y);
                    }else
                    {
                        b1 =( target.localPosition.y - b1 - own.localPosition.y);
                    }  
					w2.y =(float)( b1 * i / 5);
				}
				else if(type < 80)
				{ 
					float w1 = Mathf.Cos (0.2f) * distance;
					float b1 = Mathf.Sin(0.2f) * distance;
                    if (w > 0)
                    {
                        w1 =( target.localPosition.x -w1 - own.localPosition.x);
                    }else
                    {
                        w1 =( target.localPosition.x + w1 - own.localPosition.x);
                    }
                     w2.x =(float)( w1 * i / 5);
                    if (b > 0)
                    {
                        b1 =( target.localPosition.y - b1 - own.localPosition.y);
                    }else
                    {
                        b1 =( target.localPosition.y + b1 - own.localPosition.y);
                    }  
					w2.y =(float)( b1 * i / 5);
				}
				else 
				{
                    // The last shape ends 0.8·distance beyond the target, on the far side from the
                    // owner.
                    float w1 = (target.localPosition.x-distance*0.8f-own.localPosition.x);
                    
				    if (w > 0)
                    {
                        w1 =( target.localPosition.x + distance * 0.8f - own.localPosition.x);
                    }
				    w2.x =(float)( w1 * i / 5);
					
                    float b1=0;
                    // When the height gap is under 1, the first three points step 1 unit away from
                    // the target vertically; otherwise they stay level with the owner.
                    if (Mathf.Abs(b)<1)
                    {
                        b1 = 1;
                    }
                    if (b > 0)
                    {
                        b1 *= -1;
                    }
					if(i<=3)
					{
                        w2.y =b1;
					}else
					{
                        // From i = 4 Y closes in on b: half the gap at i = 4 and all of it at i =
                        // 5.
                        w2.y =(float)( b*(i-3) / 2);
					}



				}
				result[i-1]=(w2 + own.localPosition);
			}

            return result;
		}

	}
}
