using UnityEngine;
using System;
using UniRx;
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Sets the image index, then finishes after duration seconds.
    /// </summary>
    [ActionCategory("MyAction")]
    public class ImageChanger : FsmStateAction
    {
        public GameObject go;
        public FsmInt index;
        public FsmFloat duration;
        public override void OnEnter()
        {
            base.OnEnter();
            go.GetComponent<AlterableImage>().Index = index.Value;
            // The timer is not disposed on exit, so it can still call Finish after the state has
            // been left.
            Observable.Timer(TimeSpan.FromSeconds(duration.Value))
                .Subscribe(_ =>
                {
                    Finish();
                });
        }
    }
}
