/*
 * Asks the ContentPlayer on go to show content for duration seconds. The action finishes only when
 * ContentPlayer invokes the callback.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class PlayContent : FsmStateAction
    {
        public GameObject go;
        public FsmString content;
        public FsmFloat duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // There is no OnExit cleanup, so the callback can still reach Finish after the state
            // has changed.
            go.GetComponent<ContentPlayer>().ShowContent(content.Value, duration.Value, () =>
                {
                    Finish();
                });
        }
    }
}
