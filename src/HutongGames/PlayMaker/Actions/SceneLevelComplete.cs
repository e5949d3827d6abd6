/*
 * Pauses game time by setting Time.timeScale to 0. It publishes LevelComplete with isComplete
 * through GameMessageBroker.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class SceneLevelComplete : FsmStateAction
    {
        public GameEventType GameEvent = GameEventType.LevelComplete;
        public FsmBool isComplete = true;
        public override void OnEnter()
        {
            base.OnEnter();
            Time.timeScale = 0;
            // No Finish follows, so the action stays active.
            GameMessageBroker.Publish(GameEventType.LevelComplete, isComplete.Value);
        }
    }
}
