/*
 * Waits for the owner's Avatar to raise a "release" event, then, once per state entry, spawns two
 * rocket copies under the owner. It places them above it on either side by facing, moves their
 * inner renderers to the Foreground layer at order 1000, and hands them and the release type to
 * the owner's "skill" FSM with "UseSkill". The handler is added in OnEnter and removed in OnExit,
 * so events count only while the state is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

	[ActionCategory("MyAction/Avatar")]
	public class GoblinExcavatorReleaseEvent: ComponentAction<Avatar>
	{
		[RequiredField]
		[CheckForComponent(typeof(Avatar))]
		public FsmOwnerDefault gameObject;
        private GameObject go;
		[RequiredField]
		public FsmGameObject rocket;
		public ExcavatorReleaseType type;
		private bool isRelease;
		public override void OnEnter ()
		{
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			// If UpdateCache fails, the action finishes with an error log and subscribes nothing.
			if (!UpdateCache (go)) {
				Finish ();
				Debug.LogError ("GoblinExcavatorReleaseEvent 参数错误");
				return;
			}
			// Reset on each entry so only the first "release" spawns a pair, however many arrive.
			isRelease = false;
			avatar.onEvent += OnEvent;
		}
		public override void OnExit ()
		{
			base.OnExit ();
			if (avatar != null)
				avatar.onEvent -= OnEvent;
		}

		void OnEvent (Avatar.Event evt)
		{
			if (evt.name == "release") {
				if (isRelease) {
					return;
				}
				isRelease = true;
                var r= GameObject.Instantiate (this.rocket.Value);
				var l= GameObject.Instantiate (this.rocket.Value);
				r.transform.SetParent(Owner.transform, false);
				l.transform.SetParent(Owner.transform, false);
				// Facing LEFT mirrors the x offsets (r -0.14, l 1.1 instead of 0.14 and -1.1);
				// both sit 6.25 units up in the owner's local space.
				if (avatar.faceDirection == FaceDirection.LEFT) {
					r.transform.localPosition = new Vector3 (-0.14f, 6.25f, 0);
					l.transform.localPosition = new Vector3 (1.1f, 6.25f, 0);
				} else {
				
					r.transform.localPosition = new Vector3 (0.14f, 6.25f, 0);
					l.transform.localPosition = new Vector3 (-1.1f, 6.25f, 0);
				}
				// The rocket prefab must contain "item" and a Renderer on "item/item".
				r.transform.Find ("item").gameObject.SetActive (true);
				l.transform.Find ("item").gameObject.SetActive (true);
						r.transform.Find ("item/item").GetComponent<Renderer> ().sortingLayerName = "Foreground";
						l.transform.Find ("item/item").GetComponent<Renderer> ().sortingLayerName = "Foreground";
						l.transform.Find ("item/item").GetComponent<Renderer> ().sortingOrder =1000;
						r.transform.Find ("item/item").GetComponent<Renderer> ().sortingOrder =1000;
						var fsm = PlayMakerFSM.FindFsmOnGameObject(go,"skill");

				// Without a "skill" FSM the rockets stay spawned but no skill is started.
				if (fsm != null) {
					fsm.Fsm.GetFsmGameObject ("r").Value = r;
					fsm.Fsm.GetFsmGameObject ("l").Value = l;
					fsm.Fsm.GetFsmEnum ("type").Value = type;
					fsm.SendEvent("UseSkill");
				}
			}
		}
    }
