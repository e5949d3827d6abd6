/*
 * Branches the FSM on whether the DynamicAttackSkill with the given ID is active in the element
 * config, sending isTrue or isFalse. Any exception during the lookup is caught and logged, and
 * then neither event is sent.
 */
using System;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Player)]
	public class CheckSkillActive : FsmStateAction
	{
		[RequiredField]
		public FsmInt skillID;

		[Tooltip("Event to send if the Skill is actived.")]
		public FsmEvent isTrue;

		[Tooltip("Event to send if the Skill is not actived.")]
		public FsmEvent isFalse;

		private bool active;

		public override void Reset()
		{
			skillID = null;
			isTrue = null;
			isFalse = null;


		}

		public override void OnEnter()
		{
			try 
			{
				active = GameManager.Instance.propsManager.ElementConfig.GetSkillData<DynamicAttackSkill>(skillID.Value).IsActive;

				UnityEngine.Debug.Log("Skill" + skillID.Value + "isActive=" + active);
				Fsm.Event (active ? isTrue : isFalse);
			}
			catch(Exception)
			{
				UnityEngine.Debug.Log("SkillInfo Error Not Find Skill");
			}
		}
	}
}
