/*
 * Computes a ground point offectX units from initPos along x, to the left when direction is LEFT
 * and to the right otherwise. The point's y is set to groundY, its z is kept, and the result is
 * stored in savePos.
 */
using UnityEngine;
using UniRx;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Move")]
    public class ParabolicPos : FsmStateAction
    {

        [RequiredField]
        [ObjectType(typeof(FaceDirection))]
        public FsmEnum direction; //方向


        public FsmVector3 initPos;
        public FsmFloat offectX;
        public FsmFloat groundY;

        public FsmVector3 savePos;

        public override void OnEnter()
        {
            savePos.Value = new Vector3();

            Vector3 pos = new Vector3();

            if ((FaceDirection)direction.Value == FaceDirection.LEFT)
            {
                // Example: initPos (2, 3, 0), offectX 1.5, LEFT and groundY -1 give (0.5, -1, 0).
                pos = initPos.Value + new Vector3(-offectX.Value, 0, 0);
                pos.y = groundY.Value;
            }
            else
            {
                pos = initPos.Value + new Vector3(offectX.Value, 0, 0);
                pos.y = groundY.Value;
            }


            savePos.Value = pos;

        }
    }
}
