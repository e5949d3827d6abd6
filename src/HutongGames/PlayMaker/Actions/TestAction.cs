/*
 * Does nothing on entry and logs a fixed message when its state exits. The action never finishes
 * itself.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class TestAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
        }
        public override void OnExit()
        {
            base.OnExit();
            Debug.Log("....");
        }
    }
}
