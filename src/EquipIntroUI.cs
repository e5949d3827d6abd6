/*
 * Shows the introduction for one equipment item passed in as EquipData: name, type, description,
 * level limit and its icon at native size. One row per property is cloned from the first child of
 * propsView, and afterwards propsView is resized to its layout's minimum height every frame. The
 * exit button unloads this UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

[UIModuleAttribute("mainscreen", "EquipIntroUI")]
public class EquipIntroUI : UI
{
    public Text equipName;

    public Text equipType;

    public Text desc;

    public Text limitLevel;

    public RectTransform propsView;

    public Button exitBtn;

    public SpriteAssets propIcons;

    public Image icon;

    Tuple<GameObject, EquipData> pickData;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        // data must be an EquipData; any other type makes the cast throw.
        var eData = (EquipData)data;
        equipName.text = eData.name;
        equipType.text = eData.equipType;
        desc.text = eData.desc;
        limitLevel.text = "限制等级: " + eData.limitLevel;
        icon.sprite = eData.sprite;
        icon.SetNativeSize();
        SetPropsView(eData);
        exitBtn.AddListenerPlayAudio(() => { UIMgr.UnloadUI<EquipIntroUI>(); });
    }


    void SetPropsView(EquipData e)
    {
        // The first child serves as the row template; each clone is activated while the template
        // is left as it is.
        var rowTemplate = propsView.GetChild(0);
        for (int i = 0; i < e.props.Length; i++)
        {
            var row = Instantiate(rowTemplate, propsView);
            row.gameObject.SetActive(true);
            var p = e.props[i];
            // The property type's numeric value indexes propIcons.sprites, so the sprite order
            // must follow the type order.
            row.GetChild(0).GetComponent<Image>().sprite = propIcons.sprites[(int)p.type];
            var text = row.GetChild(1).GetComponent<Text>();
            text.text = string.Format("<color=#81c0bd>{0}</color>: <color=white>{1}</color> ",
                                       PropInfos.GetUIName(p.type),
                                       p.value);
        }
        // Resizing every frame lets the height follow the layout group after it has laid out the
        // new rows.
        Observable.IntervalFrame(1, FrameCountType.Update).Subscribe(_ => {
            var layout = propsView.GetComponent<VerticalLayoutGroup>();
            propsView.sizeDelta = new Vector2(propsView.sizeDelta.x, layout.minHeight);
        }).AddTo(gameObject);
    }
}
