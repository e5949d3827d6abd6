// Plain stand-in of PlayMaker's stock actions (PlayMaker): the ones that editor-made graphs use (death graphs, a hit handed to a component).
using System.Linq;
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

    // Calls a public method of the component (on the object referenced, the first component that has it) with the
    // FSM's variables as its arguments.
    public class CallMethod : FsmStateAction
    {
        public FsmObject behaviour;
        public FsmString methodName;
        public FsmVar[] parameters;
        public bool everyFrame;

        public override void OnEnter()
        {
            Call();
            if (!everyFrame) Finish();
        }

        public override void OnUpdate() { Call(); }

        void Call()
        {
            var args = parameters.Select(p => p.GetValue(Fsm)).ToArray();
            var targets = behaviour.Value is GameObject go ? go.GetComponents<Component>() : new[] { behaviour.Value };
            foreach (var target in targets)
            {
                var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName.Value && m.GetParameters().Length == args.Length);
                if (method == null) continue;
                method.Invoke(target, args);
                return;
            }
        }
    }
}
