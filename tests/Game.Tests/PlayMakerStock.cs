using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    // PlayMaker's own stock actions that an editor-made death needs (the PlayMaker stand-in carries none):
    // the test level's monsters compare their HP and destroy themselves with them.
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
