// Plain stand-in of PlayMaker's stock actions (PlayMaker): the two that editor-made death graphs use.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class IntCompare : FsmStateAction
    {
        public FsmInt integer1;
        public FsmInt integer2;
        public FsmEvent equal;
        public FsmEvent lessThan;
        public FsmEvent greaterThan;
        public bool everyFrame;

        public override void OnEnter()
        {
            Compare();
            if (!everyFrame) Finish();
        }

        public override void OnUpdate() { Compare(); }

        void Compare()
        {
            int a = integer1.Value, b = integer2.Value;
            Fsm.Event(a == b ? equal : a < b ? lessThan : greaterThan);
        }
    }

    public class DestroySelf : FsmStateAction
    {
        public override void OnEnter()
        {
            Object.Destroy(Owner);
            Finish();
        }
    }
}
