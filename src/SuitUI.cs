using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UniRx;

[UIModule("mainscreen", "SuitUI", null, UIModuleDestroyType.None, 30)]
public class SuitUI : UI
{
    public Text propText;
    public Text introText;
    public Button closeBtn;
    public Transform propsView;
    public ReactiveProperty<string> suitId;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        suitId = new ReactiveProperty<string>();
        closeBtn.onClick.AddListener(OnClose);

        // Null and empty ids are filtered out, so the initial null value never reaches the config
        // lookup. The subscription ends with the game object.
        suitId.Where(x => !string.IsNullOrEmpty(x))
            .Subscribe(OnSuitIdChanged)
            .AddTo(gameObject);
    }

    private const string introFormat = "穿着全部{0}件{1}套装后激活";

    private void OnSuitIdChanged(string id)
    {
        var data = GameManager.Instance.config.GetSuitData(id);
        var isActiveted = GameManager.Instance.itemManager.CurrentSuitId() == id;
        // Shows the activated text only when the item manager's current suit is this id. Otherwise
        // the format gets the suit's piece count and name.
        introText.text = isActiveted ? "已激活" : string.Format(introFormat, data.equips.Length, data.name);
    }

    //关闭套装UI
    private void OnClose()
    {
        UIMgr.UnloadUI<SuitUI>(this);
    }

    private const string propFormat = "{0}: {1}";
}
