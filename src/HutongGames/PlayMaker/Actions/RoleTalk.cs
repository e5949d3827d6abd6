/*
 * Makes the owner's Role talk, passing content, duration and a null third argument to Role.Talk.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class RoleTalk : ComponentAction<Role>
    {
        [RequiredField]
        [CheckForComponent(typeof(Role))]
        public FsmOwnerDefault gameObject;
        public FsmFloat duration;
        public FsmString content;
        public override void OnEnter()
        {
            base.OnEnter();
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!UpdateCache(go))
            {
                Finish();
                return;
            }
            // Finish is not called here, so after a successful entry the action stays active until
            // its state exits.
            role.Talk(content.Value, duration.Value, null);
        }
    }
}
