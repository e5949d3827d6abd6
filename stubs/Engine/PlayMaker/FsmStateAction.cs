// Plain stand-in of FsmStateAction (PlayMaker): the base of the actions a state runs, with its lifecycle hooks.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public FsmState State { get; internal set; }
        public GameObject Owner => Fsm?.GameObject;
        public bool Finished { get; internal set; }
        internal bool Entered { get; set; }

        public virtual void Reset() { }
        public virtual void OnPreprocess() { }
        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public virtual void DoTriggerEnter2D(Collider2D other) { }
        public virtual void DoTriggerStay2D(Collider2D other) { }
        public virtual void DoTriggerExit2D(Collider2D other) { }
        public virtual string ErrorCheck() => "";

        public void Finish()
        {
            Finished = true;
            Fsm?.ActionFinished(State);
        }
    }

    public static class ActionHelpers
    {
        public static string CheckOwnerPhysics2dSetup(GameObject gameObject)
        {
            if (gameObject == null || gameObject.GetComponent<Collider2D>() != null) return "";
            return "Owner requires a Collider2D!";
        }
    }
}
