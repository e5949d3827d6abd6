using System;
using System.Text.RegularExpressions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class UGUIExtends
{
    private static readonly Regex RichTextTag = new Regex("<[^>]*>");

    /// <summary>
    /// The click plays the "btnClick" sound, then runs the action.
    /// </summary>
    public static void AddListenerPlayAudio(this Button button, UnityAction action)
    {
        button.onClick.AddListener(() =>
        {
            GameUtils.PlayAudio("btnClick");
            action();
        });
    }

    /// <summary>
    /// Shows a count on a slider made of one step per point.
    /// </summary>
    public static void FillCount(this Slider slider, int count)
    {
        slider.value = count;
    }

    /// <summary>
    /// Holding the image shows a DetailsView with the text at the pointer; letting go closes it.
    /// </summary>
    public static void AddDetailListener(this Image image, Func<string> getText)
    {
        image.OnPointerDownAsObservable().Subscribe(e =>
        {
            UIMgr.LoadUI<DetailsView>(null, new UniRx.Tuple<string, Vector2>(getText(), e.position));
        }).AddTo(image);
        image.OnPointerUpAsObservable().Subscribe(e =>
        {
            UIMgr.UnloadUI<DetailsView>();
        }).AddTo(image);
    }

    public static void SetImage(this Image image, string assetBundleName, string assetName, bool nativeSize)
    {
        image.sprite = AssetBundleMgr.LoadAssetBundle<Sprite>(assetBundleName, assetName);
        if (nativeSize)
        {
            image.SetNativeSize();
        }
    }

    /// <summary>
    /// The number of characters shown, without the rich-text tags.
    /// </summary>
    public static int RichTextLength(string text)
    {
        return RichTextTag.Replace(text, string.Empty).Length;
    }
}
