/*
 * Adds a new PlayMakerFSM to the target object, names it tempName and loads template into it.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class SetFsmTemplate : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault target;
        public FsmTemplate template;
        public FsmString tempName;
        public override void OnEnter()
        {
            base.OnEnter();
            var go = Fsm.GetOwnerDefaultTarget(target);
            if (go == null)
            {
                Finish();
                return;
            }
            // A new component is added on every entry, so repeated entries leave several FSMs on
            // the object.
            PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
            fsm.FsmName = tempName.Value;
            // No Finish follows, so after a successful add the action stays active.
            fsm.SetFsmTemplate(template);
        }
    }
}
