/*
 * Sets the Index of the AlterableImage on go. It then finishes the action after duration seconds
 * through a UniRx timer.
 */
using UnityEngine;
using System;
using UniRx;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class ImageChanger : FsmStateAction
    {
        public GameObject go;
        public FsmInt index;
        public FsmFloat duration;
        /// <summary>
        /// Subscription to the pending timer, kept so that OnExit can cancel it.
        /// </summary>
        IDisposable disposable;
        public override void OnEnter()
        {
            base.OnEnter();
            // The index is applied on entry, before the wait starts, so the change shows for the
            // whole duration.
            go.GetComponent<AlterableImage>().Index = index.Value;
            // The timer is disposed on exit, so it cannot finish a later run of the state.
            disposable = Observable.Timer(TimeSpan.FromSeconds(duration.Value))
                .Subscribe(_ =>
                {
                    Finish();
                });
        }
        public override void OnExit()
        {
            base.OnExit();
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
