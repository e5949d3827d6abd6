/*
 * Fires the transition of the highest-priority entry whose flag is true, on entry and, with
 * isUpdate, every frame until one fires. Entry i pairs prioritys[i] with isRuns[i] and
 * State.Transitions[i].
 */
using System;
using HutongGames.PlayMaker;
using System.Collections.Generic;
[ActionCategory("MyAction")]
public class PriorityEvent : FsmStateAction {
	public int[] prioritys;
	public FsmBool[] isRuns;
	public bool isUpdate;
	public PriorityEvent() {
	}
	List<KeyValuePair<int, int>> DictionarySort(Dictionary<int, int> dic) {
		List<KeyValuePair<int, int>> myList = new List<KeyValuePair<int, int>>(dic);
		myList.Sort(delegate(KeyValuePair<int, int> s1, KeyValuePair<int, int> s2) {
			return s1.Value.CompareTo(s2.Value);
		});
		return myList;
	}
    public override void OnEnter()
    {
        if(State.Transitions.Length == 0)
        {
            return;
        }
        SendEvent();
    }
	void SendEvent() {
		Dictionary<int, int> dic = new Dictionary<int, int>();
		for(int i = 0; i < prioritys.Length; ++i) {
			dic.Add(i, prioritys[i]);
		}
		var list = DictionarySort(dic);
		// The list is sorted ascending, so walking backwards tries the highest priority first.
		// Priorities {5,9,1} with flags {true,false,true} pick transition 0.
		for(int i=list.Count-1;i>=0;--i){
			if(isRuns[list[i].Key].Value) {
				Fsm.Event(State.Transitions[list[i].Key].FsmEvent);
				Finish();
				break;
			}
		}
	}
	public override void OnUpdate() {
		base.OnUpdate();
		if(isUpdate)
        {
            SendEvent();
        }
	}
}
