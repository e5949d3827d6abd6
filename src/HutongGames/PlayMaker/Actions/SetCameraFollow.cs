/*
 * Calls AdjustCamera with target on the CameraFollow of the cameraFollow object, then finishes. If
 * either object or the component is missing, the call is skipped silently.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/scene")]
    public class SetCameraFollow : FsmStateAction
    {
        [RequiredField]
        public FsmGameObject cameraFollow;
        [RequiredField]
        public FsmGameObject target;
       
        public override void OnEnter()
        {
            if (cameraFollow.Value != null && target.Value != null)
            {
                var follow = cameraFollow.Value.GetComponent<CameraFollow>();
                if (follow != null)
                {
                    follow.AdjustCamera(target.Value);
                }
            }
            // Finish runs on every path, so the state never waits on this action.
            Finish();
        }
    }
}
