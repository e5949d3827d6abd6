/*
 * Sets up camera following for a scene. It finds the object tagged MainCamera and moves the
 * PolyNav2D BoxCollider2D to the origin. It then passes the collider's world rectangle to
 * CameraFollow.Init as bounds, with the player as target.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/scene")]
    public class SceneInit : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameObject roleGo = SceneDataMgr.Player;
            GameObject cameraFollowGo = GameObject.FindWithTag("MainCamera");
            Camera camera = cameraFollowGo.GetComponent<Camera>();
            CameraFollow cameraFollow = cameraFollowGo.GetComponent<CameraFollow>();
            BoxCollider2D bc = PolyNav2D.current.GetComponent<BoxCollider2D>();
            // Folds the transform position into the offset before zeroing the transform, so the
            // box stays where it was. Position (2,1) with offset (0,0) becomes offset (2,1) at the
            // origin.
            bc.offset += (Vector2)bc.transform.position;
            bc.transform.position = Vector3.zero;
            // With the transform at the origin, offset ± size/2 gives the world corners. Offset
            // (2,1) with size (10,6) gives min (-3,-2) and max (7,4).
            Vector2 minPos = bc.offset - bc.size / 2;
            cameraFollow.Init(roleGo.transform, camera, minPos, minPos + bc.size);
            cameraFollow.lookAheadPos = 0;
            Fsm.GetFsmGameObject("mainCamera").Value = cameraFollowGo;
            Fsm.GetFsmGameObject("cameraFollow").Value = cameraFollowGo;
            Finish();
        }
    }
}
