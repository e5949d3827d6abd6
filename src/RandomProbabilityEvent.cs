/*
 * Picks one of the state's transitions at random by integer percentage weights and fires it at
 * once or after a delay, optionally avoiding the previous pick. Entry i of probabilitys weights
 * State.Transitions[i].
 */
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;
using System.Collections.Generic;
using UnityEngine;
[ActionCategory("MyAction")]
public class RandomProbabilityEvent : FsmStateAction {
	[HasFloatSlider(0, 10)]
	[Tooltip("延迟")]
	public FsmFloat delay; //!< 延迟
	[Tooltip("概率")]
	public int[] probabilitys;//!< 概率
	[Tooltip("确保和上一次随机的不一样的事件")]
	public FsmBool noRepeat;

	private DelayedEvent delayedEvent;
	int randomEventIndex = 0;
	int lastEventIndex = -1;
	Dictionary<int, float> DicProbabilitys = new Dictionary<int, float>();
	public RandomProbabilityEvent() {
	}
  
    public override void OnEnter()
    {
        if (this.State.Transitions.Length == 0)
        {
            return;
        }
        // The first entry seeds the last pick with a random transition, so noRepeat already
        // excludes one transition on the first roll.
        if (lastEventIndex == -1)
        {
            lastEventIndex = Random.Range(0,this.State.Transitions.Length);
        }

        if (delay.Value < 0.001f) {
            Fsm.Event(GetRandomEvent());
            Finish();
        } else {
            delayedEvent = Fsm.DelayedEvent(GetRandomEvent(), delay.Value);
        }
    }

    public override void OnUpdate() {
        if (DelayedEvent.WasSent(delayedEvent)) {
            Finish();
        }
    }

	FsmEvent GetRandomEvent() {
		do {
			float cumulative = 0;
			// The roll is an integer from 1 to 100. With weights {30,50,20}, a roll of 65 passes
			// 30 and falls under 80, giving index 1.
			float roll = Random.Range(1, 101);
			for(int i=0;i< probabilitys.Length;++i)
            {
				float weight = probabilitys[i];
				// If no weight covers roll, the previous index stays in use.
				if(roll <= cumulative + weight) {
					randomEventIndex= i;
					break;
				}
				cumulative += weight;
			}
		}while(noRepeat.Value && State.Transitions.Length>1&&randomEventIndex == lastEventIndex);

		lastEventIndex = randomEventIndex;

		return State.Transitions[randomEventIndex].FsmEvent;
	}
}
