// Plain stand-in of the FSM runtime (PlayMaker): states, actions, transitions, variables and events of one PlayMakerFSM.
//
// FSM data, as the engine's JSON asset loader fills these fields (Init then resolves it when the FSM wakes):
//   PlayMakerFSM component: {"Fsm": FSM} or {"Fsm": {"Name": "main"}, "FsmTemplate": "@bundle/template"}
//     (a template gives states, transitions and variables; the component keeps its own Name).
//   FSM: {"Name": "main", "StartState": "idle",
//         "States": [{"Name": "idle", "Actions": [ACTION, ...], "Transitions": [{"EventName": "go", "ToState": "walk"}]}, ...],
//         "GlobalTransitions": [{"EventName": "beaten", "ToState": "hurt"}],
//         "Variables": {"FloatVariables": [{"Name": "speed", "Value": 3}], "GameObjectVariables": [{"Name": "target"}], ...},
//         "HandleTriggerEnter2D": false, "HandleTriggerStay2D": false, "HandleTriggerExit2D": false}
//     Variable lists: Float, Int, Bool, String, Vector2, Vector3, Color, GameObject, Object, Enum and Array + "Variables".
//   ACTION: {"$type": "PosMove", "speed": {"Value": 3}, "posList": {"Name": "posList"}, "finishEvent": {"Name": "FINISHED"}, ...}
//     An Fsm* field holds a value ({"Value": ...}) or binds by name ({"Name": "speed"}) to this FSM's variable of that name and
//     type, else to the global one (PlayMakerGlobals); {"UseVariable": true} or an omitted field is None; omitted arrays are empty.
//     FsmOwnerDefault: omitted or {} = the owner; {"OwnerOption": "SpecifyGameObject", "GameObject": {"Value": "#Path"}}.
//     FsmEnum: {"EnumName": "FaceDirection", "IntValue": 1} (EnumName defaults to the field's [ObjectType]).
//     FsmArray: {"ObjectValues": ["#A", "#B"]} or StringValues, FloatValues, IntValues, Vector2Values, Vector3Values.
//   FsmTemplate asset: {"Fsm": FSM}. Global variables: Resources/PlayMakerGlobals.json = {"Variables": {...}}.
//   "FINISHED" is sent when every action of the active state has called Finish().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        public string Name = "FSM";
        public string StartState;
        public FsmState[] States;
        public FsmTransition[] GlobalTransitions;
        public FsmVariables Variables;
        public bool HandleTriggerEnter2D;
        public bool HandleTriggerStay2D;
        public bool HandleTriggerExit2D;

        [NonSerialized] MonoBehaviour owner;
        [NonSerialized] FsmState activeState;
        [NonSerialized] FsmState nextState;
        [NonSerialized] int inAction;
        [NonSerialized] List<string> queued;
        [NonSerialized] List<DelayedEvent> delayed;

        public GameObject GameObject => owner != null ? owner.gameObject : null;
        public string ActiveStateName => activeState != null ? activeState.Name : "";
        internal bool Started { get; private set; }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }

        public FsmFloat GetFsmFloat(string name) => GetVariable<FsmFloat>(name);
        public FsmBool GetFsmBool(string name) => GetVariable<FsmBool>(name);
        public FsmVector3 GetFsmVector3(string name) => GetVariable<FsmVector3>(name);
        public FsmGameObject GetFsmGameObject(string name) => GetVariable<FsmGameObject>(name);
        public FsmObject GetFsmObject(string name) => GetVariable<FsmObject>(name);
        public FsmEnum GetFsmEnum(string name) => GetVariable<FsmEnum>(name);
        public FsmArray GetFsmArray(string name) => GetVariable<FsmArray>(name);

        T GetVariable<T>(string name) where T : NamedVariable, new()
        {
            return (T)FindVariable(name, typeof(T)) ?? FsmVariables.Detached<T>(name);
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Event(fsmEvent.Name);
        }

        // Inside an action call the switch waits until that call returns; otherwise it happens at once.
        public void Event(string eventName)
        {
            if (string.IsNullOrEmpty(eventName)) return;
            if (!Started)
            {
                (queued ??= new List<string>()).Add(eventName);
                return;
            }
            var to = Target(eventName);
            if (to == null) return;
            if (inAction > 0) nextState = to;
            else SwitchState(to);
        }

        public DelayedEvent DelayedEvent(FsmEvent fsmEvent, float delay)
        {
            var delayedEvent = new DelayedEvent(fsmEvent, delay);
            (delayed ??= new List<DelayedEvent>()).Add(delayedEvent);
            return delayedEvent;
        }

        FsmState Target(string eventName)
        {
            if (activeState == null) return null;
            var transition = activeState.Transitions.FirstOrDefault(t => t.EventName == eventName)
                ?? GlobalTransitions.FirstOrDefault(t => t.EventName == eventName);
            return transition == null ? null : States.FirstOrDefault(s => s.Name == transition.ToState);
        }

        internal void Init(MonoBehaviour owner)
        {
            this.owner = owner;
            activeState = nextState = null;
            inAction = 0;
            Started = false;
            delayed = new List<DelayedEvent>();
            States ??= new FsmState[0];
            GlobalTransitions ??= new FsmTransition[0];
            Variables ??= new FsmVariables();
            foreach (var state in States)
            {
                state.Actions = (state.Actions ?? new FsmStateAction[0]).Where(a => a != null).ToArray();
                state.Transitions ??= new FsmTransition[0];
                foreach (var action in state.Actions)
                {
                    action.Fsm = this;
                    action.State = state;
                    Bind(action, 0);
                }
            }
            foreach (var action in States.SelectMany(s => s.Actions))
            {
                Call(action, a => { a.OnPreprocess(); a.Awake(); });
            }
        }

        internal void Start()
        {
            if (Started) return;
            Started = true;
            var start = States.FirstOrDefault(s => s.Name == StartState) ?? States.FirstOrDefault();
            if (start != null) SwitchState(start);
            var events = queued ?? new List<string>();
            queued = null;
            foreach (var eventName in events) Event(eventName);
        }

        internal void Stop()
        {
            if (!Started) return;
            if (activeState != null) ExitState();
            activeState = null;
            Started = false;
        }

        internal void Update()
        {
            if (!Started || activeState == null) return;
            if (delayed.Count > 0) foreach (var delayedEvent in delayed.ToArray())
            {
                if (!delayed.Contains(delayedEvent)) continue;
                delayedEvent.time += Time.deltaTime;
                if (delayedEvent.time < delayedEvent.delay) continue;
                delayed.Remove(delayedEvent);
                delayedEvent.sent = true;
                Event(delayedEvent.fsmEvent);
            }
            RunActions(a => a.OnUpdate());
        }

        internal void Trigger2D(Action<FsmStateAction> call)
        {
            if (Started && activeState != null && inAction == 0) RunActions(call);
        }

        internal void ActionFinished(FsmState state)
        {
            if (Started && state == activeState && inAction == 0)
            {
                var to = FinishedTarget();
                if (to != null) SwitchState(to);
            }
        }

        void RunActions(Action<FsmStateAction> call)
        {
            foreach (var action in activeState.Actions)
            {
                if (action.Finished) continue;
                if (!Call(action, call)) break;
            }
            var to = nextState ?? FinishedTarget();
            if (to != null) SwitchState(to);
        }

        bool Call(FsmStateAction action, Action<FsmStateAction> call)
        {
            inAction++;
            try { call(action); }
            finally { inAction--; }
            return nextState == null;
        }

        FsmState FinishedTarget() => activeState.Actions.All(a => a.Finished) ? Target("FINISHED") : null;

        void SwitchState(FsmState to)
        {
            for (var count = 0; to != null; count++)
            {
                if (count == 1000)
                {
                    Debug.LogError("PlayMaker: loop in FSM " + Name + " at state " + to.Name);
                    return;
                }
                if (activeState != null) ExitState();
                activeState = to;
                nextState = null;
                foreach (var action in to.Actions) action.Finished = false;
                foreach (var action in to.Actions)
                {
                    action.Entered = true;
                    if (!Call(action, a => a.OnEnter())) break;
                }
                to = nextState ?? FinishedTarget();
            }
        }

        void ExitState()
        {
            delayed.Clear();
            foreach (var action in activeState.Actions)
            {
                if (!action.Entered) continue;
                action.Entered = false;
                Call(action, a => a.OnExit());
            }
            nextState = null;
        }

        // Fills omitted Fsm* fields (None) and arrays (empty), and swaps named fields for the FSM's or the globals' variables.
        void Bind(object target, int depth)
        {
            foreach (var field in Serialization.Fields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (IsVariable(type))
                {
                    field.SetValue(target, BindVariable(value, type, field));
                }
                else if (type.IsArray)
                {
                    var array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
                    field.SetValue(target, array);
                    for (var i = 0; i < array.Length; i++)
                    {
                        if (IsVariable(type.GetElementType())) array.SetValue(BindVariable(array.GetValue(i), type.GetElementType(), field), i);
                        else if (IsPlainClass(type.GetElementType()) && array.GetValue(i) != null && depth < 8) Bind(array.GetValue(i), depth + 1);
                    }
                }
                else if (IsPlainClass(type) && value != null && depth < 8)
                {
                    Bind(value, depth + 1);
                }
            }
        }

        object BindVariable(object value, Type type, FieldInfo field)
        {
            if (type == typeof(FsmOwnerDefault))
            {
                var ownerDefault = (FsmOwnerDefault)value ?? new FsmOwnerDefault();
                ownerDefault.GameObject = (FsmGameObject)BindVariable(ownerDefault.GameObject, typeof(FsmGameObject), null);
                return ownerDefault;
            }
            var variable = (NamedVariable)value;
            if (variable == null)
            {
                variable = (NamedVariable)Activator.CreateInstance(type);
                variable.UseVariable = true;
            }
            else if (!string.IsNullOrEmpty(variable.Name))
            {
                variable = FindVariable(variable.Name, type) ?? variable;
            }
            var objectType = field?.GetCustomAttribute<ObjectTypeAttribute>();
            if (variable is FsmEnum fsmEnum && string.IsNullOrEmpty(fsmEnum.EnumName) && objectType != null) fsmEnum.EnumType = objectType.ObjectType;
            return variable;
        }

        // This FSM's variable of that name and type, else the global one.
        internal NamedVariable FindVariable(string name, Type type) => Variables?.Find(name, type) ?? PlayMakerGlobals.Instance.Variables.Find(name, type);

        static bool IsVariable(Type type) => typeof(NamedVariable).IsAssignableFrom(type) || type == typeof(FsmOwnerDefault);

        static bool IsPlainClass(Type type) => type.IsClass && type != typeof(string) && type != typeof(object) && type != typeof(FsmEvent)
            && !type.IsArray && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type);

        // A deep copy of the serialized data, as Unity copies an asset's data into a new object.
        internal static T Copy<T>(T source) => (T)CopyValue(source);

        static object CopyValue(object value)
        {
            if (value == null || value is string || value is UnityEngine.Object || value is Delegate) return value;
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i)), i);
                return copy;
            }
            var result = Serialization.New(type);
            foreach (var field in Serialization.Fields(type)) field.SetValue(result, CopyValue(field.GetValue(value)));
            return result;
        }
    }

    [Serializable]
    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions;
        public FsmTransition[] Transitions;
    }

    [Serializable]
    public class FsmTransition
    {
        public string EventName;
        public string ToState;
        [NonSerialized] FsmEvent fsmEvent;

        public FsmEvent FsmEvent => fsmEvent != null && fsmEvent.Name == EventName ? fsmEvent : (fsmEvent = new FsmEvent(EventName));
    }

    public class DelayedEvent
    {
        internal readonly FsmEvent fsmEvent;
        internal readonly float delay;
        internal float time;
        internal bool sent;

        internal DelayedEvent(FsmEvent fsmEvent, float delay)
        {
            this.fsmEvent = fsmEvent;
            this.delay = delay;
        }

        public static bool WasSent(DelayedEvent delayedEvent) => delayedEvent == null || delayedEvent.sent;
    }
}
