/*
 * Tweens a sprite's color linearly with DOTween and fires sendEvent after holdTime seconds via a
 * UniRx timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using HutongGames.PlayMaker;


	[ActionCategory("MyAction")]
	public class DOColor : FsmStateAction
	{
		public SpriteRenderer spriteRenderer;
		public FsmColor color;
		public FsmFloat durationTime;
		public FsmFloat holdTime;
		public LoopType LoopType;
		public FsmInt loopNum;
		public FsmEvent sendEvent;
		private IDisposable disposable;
		private Tweener tweener;	
		public override void OnEnter ()
		{
			base.OnEnter ();
			tweener = spriteRenderer.DOColor (color.Value, durationTime.Value).SetEase (Ease.Linear);
			// loopNum follows DOTween's SetLoops, where -1 loops forever.
			tweener.SetLoops (loopNum.Value, LoopType);
			disposable = Observable.Timer (TimeSpan.FromSeconds (holdTime.Value)).Subscribe ((l) => {
				Fsm.Event (sendEvent);
			});
		}
		/// <summary>
		/// Leaving the state cancels the pending event and kills the tween without completing it,
		/// so the sprite keeps the color reached so far.
		/// </summary>
		public override void OnExit ()
		{
			base.OnExit ();
			if (disposable != null) {
				disposable.Dispose ();
			}
			if (tweener != null) {
				tweener.Kill (false);
			}
		}
	}
