/*
 * Steps through a scripted story, one command per state entry. Each entry copies the values at
 * index into intVal, strVal and floatVal, fires the cmdEvents entry picked by that command's
 * CmdType, and advances index. types, strVals, intVals and floatVals are parallel arrays sharing
 * index. Once index reaches types.Length, or the story is already marked seen, the action finishes
 * and stores the seen key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class StoryPlayer : FsmStateAction
    {
        public Button finishedBtn;
        public int size;
        /// <summary>
        /// The seen flag is stored under "Story-" followed by this value.
        /// </summary>
        public string name;
        public CmdType[] types;
        public string[] strVals;
        public int[] intVals;
        public float[] floatVals;
        public FsmInt index;
        public FsmInt intVal;
        public FsmString strVal;
        public FsmFloat floatVal;
        public FsmEvent[] cmdEvents;
        public enum CmdType
        {
            CONTENT = 0,
            ANI = 1,
            IMAGECHANGE = 2
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // The skip button finishes and marks the story as seen; its listener from the last entry
            // is replaced, so there is one.
            finishedBtn.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            finishedBtn.GetComponentInChildren<Button>().AddListenerPlayAudio(() =>
              {
                  Finish();
                  DataManager.SetKey("Story-" + name, true);
              });
            // With three commands, entries at index 0, 1 and 2 fire events and the entry at index
            // 3 finishes.
            if (DataManager.GetKey("Story-" + name, false) || index.Value == types.Length)
            {
                Finish();
                DataManager.SetKey("Story-" + name, true);
                return;
            }
            floatVal.Value = floatVals[index.Value];
            intVal.Value = intVals[index.Value];
            strVal.Value = strVals[index.Value];
            // The enum number picks the event: CONTENT fires cmdEvents[0] and IMAGECHANGE fires
            // cmdEvents[2].
            Fsm.Event(cmdEvents[(int)types[index.Value]]);
            // index is an FSM variable, so the position persists between entries and the next
            // entry reads the next command.
            index.Value += 1;
        }
    }
}
