/*
 * Hands Direction to SceneDataMgr.UpdateGameScene on entry. The action never calls Finish.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/scene")]
    public class SceneSwitch : FsmStateAction
    {
        public FaceDirection Direction;
        public override void OnEnter()
        {
            SceneDataMgr.UpdateGameScene(Direction);
        }
    }
}
