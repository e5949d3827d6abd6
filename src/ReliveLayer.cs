/*
 * Runs a revive countdown that reports a timeout through a callback, or can be stopped early by
 * StopTime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ReliveLayer : MonoBehaviour {
    public Text title;
    public Button cancel;
    public Button confirm;
    public Text timeText;
    public Slider timeSlider;
    public Text diamond;
    CompositeDisposable com;

    public void StopTime() {
        // Show must have run first, since com is created there. Stopping this way skips the
        // callback.
        com.Dispose();
    }

    public void Show(float duration, Action<bool> cb) {
        com = new CompositeDisposable();
        float time = duration;
        Observable.EveryUpdate()
        .Subscribe(_ => {
            // Unscaled time keeps counting while the time scale is 0. With a duration of 10, after
            // 2.5 seconds the slider reads 0.75.
            time -= Time.unscaledDeltaTime;
            timeText.text = GameUtils.FormatTime((int)time);
            timeSlider.value = time / duration;
            if (time < 0f) {
                com.Dispose();
                cb(false);
            }
        }).AddTo(com);
    }
}
