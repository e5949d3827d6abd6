/*
 * Drives the character details screen. It shows HP, level, experience, property rows and
 * worn-equipment icons, plus a set of toggled sub-pages. OnInitView fills everything from the game
 * managers and subscribes to equipment and property change messages, which refresh the matching
 * parts for as long as the object lives. Toggles select pages by their sibling index into uis, and
 * pages load lazily into instanceUIs. Switching pages plays a page-flip overlay and locks the
 * toggles until it ends.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[UIModule("mainscreen", "DetailsUI", null, UIModuleDestroyType.None, 30)]
public class DetailsUI : UI
{
    public Image hpBar;
    public Text hpText;
    public Text levelText;
    public Slider expBar;
    public Transform equipsView;
    public Transform propsView;
    public Transform toggleGroup;
    public Button closeBtn;
    public string[] uis;
    public SpriteAssets propIcons;
    UI[] instanceUIs;
    readonly Vector2 skelPos = new Vector2(-244, -23);

    const string defaultSkin = "initial";
    public Ease easeType;
    public Ease easeType2;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        instanceUIs = new UI[uis.Length];
        // A toggle's sibling index is its page index, so the toggle children must be in the same
        // order as uis.
        foreach (Transform t in toggleGroup)
        {
            var toggle = t.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    GameUtils.PlayAudio("btnClick");
                }
                OnToggleChanged(t.GetSiblingIndex(), isOn);
            });
        }
        // Page 0 is loaded up front, and the other pages only when their toggle is first turned
        // on.
        instanceUIs[0] = UIMgr.LoadUI(uis[0], transform.Find("Pages"));
        var propsManager = GameManager.Instance.propsManager;
        levelText.text = "等级: " + propsManager.PlayerLevel.ToString();
        SetPropsView(propsManager.GetTotalProps());
        SetEquipView();
        closeBtn.AddListenerPlayAudio(OnClose);
        expBar.value = propsManager.ExpPercent;
        GameMessageBroker.Receive<EquipData>(GameEventType.BodyEquipChanged).Subscribe(OnBodyEquipChanged).AddTo(gameObject);
        GameMessageBroker.Receive<int[]>(GameEventType.PlayerPropsChanged).Subscribe(OnPlayerPropsChanged).AddTo(gameObject);
    }

    public override void OnDeinitView()
    {
    }

    void OnClose()
    {
        // Every page loaded so far is unloaded before the screen itself is closed.
        for (int i = 0; i < instanceUIs.Length; i++)
        {
            if (instanceUIs[i] != null)
            {
                UIMgr.UnloadUI(instanceUIs[i]);
            }
        }
        UIMgr.UnloadUI<DetailsUI>();
    }

    void OnPlayerPropsChanged(int[] props)
    {
        SetPropsView(props);
    }

    void SetPropsView(int[] props)
    {
        // HP is shown as full, max over max, with the bar filled.
        int maxHp = props[(int)PropType.HP];
        hpText.text = maxHp + "/" + maxHp;
        hpBar.fillAmount = 1;

        // Child k of propsView shows property k+1, so property 0 gets no row. With four children,
        // property types 1 to 4 are shown, using icons 1 to 4.
        for (int i = 1; i < propsView.childCount + 1; i++)
        {
            PropType type = (PropType)i;
            var prop = propsView.GetChild(i - 1);
            prop.GetChild(0).GetComponent<Image>().sprite = propIcons.sprites[i];
            var text = prop.GetChild(1).GetComponent<Text>();
           
            text.text = string.Format("<color=#81c0bd>{0}</color>:  <color=white>{1}</color>", PropInfos.GetUIName(type), PropInfos.GetFormat(type, props[i]));
        }
    }

    void OnBodyEquipChanged(EquipData e)
    {
        var bodyEntity = GameManager.Instance.itemManager.GetBodyEquip(e.type);
        // The slot counts as empty when nothing is worn there or the worn item's equip is a
        // different object from the event's. The reference comparison ignores any equality
        // overrides.
        bool noEquip = bodyEntity == null || (object)bodyEntity.Equip != (object)e;
        var icon = equipsView.GetChild((int)e.type).GetChild(0).GetComponent<Image>();
        if (noEquip)
        {
            // A zero size hides the icon without disabling it.
            icon.rectTransform.sizeDelta = Vector2.zero;
        }
        else
        {
            icon.sprite = e.sprite;
            icon.SetNativeSize();
            var btn = icon.GetComponent<Button>();
            // Old listeners are cleared so that a click opens only the current equipment's intro.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                UIMgr.LoadUI<EquipIntroUI>(transform.parent, e);
            });
        }
    }

    void SetEquipView()
    {
        for (int i = 0; i < GameUtils.GetEnumCount<EquipType>(); i++)
        {
            var equip = GameManager.Instance.itemManager.GetBodyEquip((EquipType)i);
            if (equip != null)
            {
                // equipsView children are indexed by EquipType value, and each holds its icon,
                // with an Image and a Button, as its first child.
                var icon = equipsView.GetChild((int)equip.Equip.type).GetChild(0).GetComponent<Image>();
                icon.sprite = equip.Equip.sprite;
                icon.SetNativeSize();
                icon.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UIMgr.LoadUI<EquipIntroUI>(transform.parent, equip.Equip);
                }); 
            }
        }
    }

    void OnToggleChanged(int index, bool isOn)
    {
        // Nothing happens when the page has no name, or when turning on a page that is already
        // visible.
        if (string.IsNullOrEmpty(uis[index]) || (isOn && instanceUIs[index] != null && instanceUIs[index].gameObject.activeSelf))
        {
            return;
        }
        if (isOn)
        {
            // Toggles stay locked until the flip animation completes, so a second switch cannot
            // start halfway through.
            foreach (Transform t in toggleGroup)
            {
                var toggle = t.GetComponent<Toggle>();
                toggle.interactable = false;
            }

            var page = transform.Find("Page");
            page.gameObject.SetActive(true);
            // The overlay turns to 180 degrees on y over one second while its image fades out over
            // 0.8 seconds.
            Vector3 rotation = page.localEulerAngles;
            rotation.y = 180;
            var target = instanceUIs[index];
            if (target != null)
            {
                target.gameObject.SetActive(true);
            }
            else
            {
                instanceUIs[index] = UIMgr.LoadUI(uis[index], transform.Find("Pages"));
            }
            // When done, the overlay gets back full alpha and zero rotation, then is hidden, ready
            // for the next flip.
            page.DORotate(rotation, 1, RotateMode.Fast).SetEase(easeType).onComplete += () =>
            {
                var color = page.GetComponent<Image>().color;
                color.a = 1;
                page.GetComponent<Image>().color = color;
                page.RotateY(0);
                page.gameObject.SetActive(false);
                foreach (Transform t in toggleGroup)
                {
                    var toggle = t.GetComponent<Toggle>();
                    toggle.interactable = true;
                }
            };
            page.GetComponent<Image>().DOFade(0f, 0.8f).SetEase(easeType2);
        }
        else
        {
            // Turning a toggle off only hides its page; the instance is kept for reuse.
            instanceUIs[index].gameObject.SetActive(false);
        }
    }
}
