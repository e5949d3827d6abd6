/*
 * Picks one of four movement behaviours at random, weighted by probabilitys, each time the state
 * is entered, and sends the FSM event for it. The weights are keyed to MovetheWay by array index
 * and sorted in ascending order. They are then walked with a running total against a whole-number
 * roll from 1 to 100, and the first entry whose cumulative weight reaches the roll wins. If the
 * weights add up to less than the roll, no event is sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Move")]
    public class AIReadyMove : FsmStateAction {
        public FsmEvent restEvent;
        public FsmEvent findPathEvent;
        public FsmEvent aroundForTargetEvent;
        public FsmEvent aroundForTargetAnotherSideEvent;
        [UIHint(UIHint.Variable)]
        public FsmFloat[] probabilitys = new FsmFloat[4];

        public override void OnEnter() {
            base.OnEnter();
            // This is the integer overload of Range, so the roll is a whole number from 1 to 100
            // inclusive. Weights that sum to 100 cover every possible roll.
            float randomValue = UnityEngine.Random.Range(1, 101);
            Dictionary<MovetheWay, float> dic = new Dictionary<MovetheWay, float>();
            for (int i = 0; i < probabilitys.Length; i++) {
                // Each index is cast straight to MovetheWay. An array longer than four gives keys
                // that DoMove's default case sends to restEvent.
                dic.Add((MovetheWay)i, probabilitys[i].Value);
            }
            List<KeyValuePair<MovetheWay, float>> sorted = DictionarySort(dic);
            float cumulative = 0;
            for (int i = 0; i < sorted.Count; i++) {
                KeyValuePair<MovetheWay, float> kv = sorted[i];
                // Example: sorted weights 10, 20, 30, 40 and a roll of 25. 25 is not within 10, so
                // the running total becomes 10. 25 is within 10 + 20, so the second entry is
                // chosen.
                if (randomValue <= cumulative + kv.Value) {
                    DoMove(kv.Key);
                    break;
                } else {
                    cumulative += kv.Value;
                }
            }
        }

        private List<KeyValuePair<MovetheWay, float>> DictionarySort(Dictionary<MovetheWay, float> dic) {
            List<KeyValuePair<MovetheWay, float>> list = new List<KeyValuePair<MovetheWay, float>>(dic);
            list.Sort(delegate (KeyValuePair<MovetheWay, float> s1, KeyValuePair<MovetheWay, float> s2) {
                // Ascending by weight. List.Sort is not stable, so entries with equal weights may
                // come out in either order.
                return s1.Value.CompareTo(s2.Value);
            });
            return list;
        }

        private void DoMove(MovetheWay movetheWay) {
            switch (movetheWay) {
                case MovetheWay.Rest:
                    Fsm.Event(restEvent);
                    break;
                case MovetheWay.FindPath:
                    Fsm.Event(findPathEvent);
                    break;
                case MovetheWay.MoveAroundForTarget:
                    Fsm.Event(aroundForTargetEvent);
                    break;
                case MovetheWay.MoveAroundForTargetAnotherSide:
                    Fsm.Event(aroundForTargetAnotherSideEvent);
                    break;
                // Any value outside the four named cases falls back to resting.
                default:
                    Fsm.Event(restEvent);
                    break;
            }
        }
    }
}
