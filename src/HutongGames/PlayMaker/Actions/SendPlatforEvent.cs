/*
 * Forwards eventName and the string array args to GameManager.Instance.platformGateway.SendEvent,
 * then finishes at once.
 */
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class SendPlatforEvent : FsmStateAction
    {
        public FsmString eventName;
        /// <summary>
        /// Edited as strings, so args.Values holds strings boxed as objects.
        /// </summary>
        [ArrayEditor(VariableType.String)]
        public FsmArray args;
        public override void OnEnter()
        {
            GameManager.Instance.platformGateway.SendEvent(eventName.Value, args.Values);
            Finish();
        }
    }
}
