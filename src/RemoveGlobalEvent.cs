/*
 * Deletes global transitions by event name from the owner's FSM, optionally clears all buffs on
 * the owner, and finishes at once.
 */
using System.Linq;
using HutongGames.PlayMaker;
using System.Collections.Generic;
[ActionCategory("MyAction")]
public class RemoveGlobalEvent : FsmStateAction {
    public FsmString[] GlobalName;
    public bool isRemoveBuff;
    public RemoveGlobalEvent() {
    }
    public override void OnEnter() {
        List<FsmTransition> transitions = Fsm.GlobalTransitions.ToList();
        // Each listed name removes only the first matching transition. Listing a name twice
        // removes two, and an unmatched name changes nothing.
        for(int j = 0; j < GlobalName.Length; ++j) {
            for(int i = 0; i < transitions.Count; ++i) {
                if(transitions[i].EventName == GlobalName[j].Value) {
                    transitions.RemoveAt(i);
                    break;
                }
            }
        }
        Fsm.GlobalTransitions = transitions.ToArray();
        if (isRemoveBuff)
        {
            BattleBuff buff = Owner.gameObject.GetComponent<BattleBuff>();
            if (buff != null)
            {
                buff.ClearAllBuffs();
            }
        }
        Finish();
    }

}
