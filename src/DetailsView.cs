/*
 * Shows a text tooltip at a screen point given as a (text, position) tuple, resizing its
 * background every frame to fit the text.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[UIModule("mainscreen", "DetailsView", null, UIModuleDestroyType.None, 30)]
public class DetailsView : UI
{
    public Text text;
    public RectTransform bg;
    public Vector2 borderSize;

    public override void OnInitView(object data)
    {
        int screenW2 = Screen.width / 2;
        int screenH2 = Screen.height / 2;
        var pair = (Tuple<string, Vector2>)data;
        bg.transform.position = pair.Item2;
        // The pivot picks the corner that keeps the box on screen. At x 1500 on a 1920-wide
        // screen, 1500 > 960 gives pivot x 1, so the box extends leftward.
        bg.pivot = new Vector2(pair.Item2.x > screenW2 ? 1 : 0, pair.Item2.y > screenH2 ? 1 : 0);
        text.text = pair.Item1;

        Observable.IntervalFrame(1).Subscribe(_ =>
        {
            bg.sizeDelta = text.rectTransform.sizeDelta + borderSize;
        }).AddTo(gameObject);
    }
}
