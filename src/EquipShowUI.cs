/*
 * Shows a card for an equipment item lying in the world, comparing its properties with the item
 * worn in the same slot. Picking it up wears the new item, drops any replaced one at the player's
 * position, and removes the world object. The view data is a tuple of that world object and its
 * EquipData.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[UIModule("battleui", "EquipShowUI", null, UIModuleDestroyType.None, 30)]
public class EquipShowUI : UI
{
    public Text equipName;
    public Text equipType;
    public Text desc;
    public Text limitLevel;
    public RectTransform propsView;
    
    public Button exitBtn;
    public Button pickupBtn;
    public SpriteAssets propIcons;


    Tuple<GameObject, EquipData> pickData;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        pickData = (Tuple<GameObject, EquipData>)data;
        equipName.text = pickData.Item2.name;
        equipType.text = pickData.Item2.equipType;
        desc.text = pickData.Item2.desc;
        limitLevel.text = "限制等级: " + pickData.Item2.limitLevel.ToString();
        SetPropsView(pickData.Item2);
        exitBtn.AddListenerPlayAudio(() =>
        {
            UIMgr.UnloadUI<EquipShowUI>();
        });
        pickupBtn.AddListenerPlayAudio(OnPickup);
    }

    void OnPickup()
    {
        // The currently worn item is read before the new one is added and dressed, so it can still
        // be removed and dropped afterwards.
        var equipEntity = GameManager.Instance.itemManager.GetBodyEquip(pickData.Item2.type);
        GameManager.Instance.itemManager.AddItem(pickData.Item2.id, 1);
        GameManager.Instance.itemManager.SetEquipDressed(true, pickData.Item2.id, true);
        if (equipEntity != null)
        {
            GameManager.Instance.itemManager.AddItem(equipEntity.id, -1);
            ItemCollect.DoDrop(new DropInfo(equipEntity.id, 1), Player.current.transform.position);
        }
        // Removes the world pickup and closes the card, which no trigger exit closes once the
        // pickup is gone.
        Destroy(pickData.Item1);
        UIMgr.UnloadUI(this);
    }

    void SetPropsView(EquipData e)
    {
        var bodyEquipEntity = GameManager.Instance.itemManager.GetBodyEquip(e.type);
        var propTemplate = propsView.GetChild(0);
        // Each entry holds the property type, the worn value and the new value.
        var newPropsInfo = new System.Collections.Generic.List<Tuple<PropType, int, int>>();
        if (bodyEquipEntity == null)
        {
            // With nothing worn, every property of the new item compares against 0.
            for (int i = 0; i < e.props.Length; i++)
            {
                newPropsInfo.Add(new Tuple<PropType, int, int>(e.props[i].type, 0, e.props[i].value));
            }
        }
        else
        {
            // Goes through every property type and keeps those present on either item, using a
            // default PropData for the side that lacks it.
            for (int i = 0; i < GameUtils.GetEnumCount<PropType>(); i++)
            {
                PropType type = (PropType)i;
                int newIndex = System.Array.FindIndex(e.props, ep => (int)ep.type == i);
                int bodyPropIndex = System.Array.FindIndex(bodyEquipEntity.Equip.props, bp => (int)bp.type == i);
                if (newIndex != -1 || bodyPropIndex != -1)
                {
                    PropData newProp = newIndex == -1 ? new PropData() : e.props[newIndex];
                    PropData oldProp = bodyPropIndex == -1 ? new PropData() : bodyEquipEntity.Equip.props[bodyPropIndex];
                    newPropsInfo.Add(new Tuple<PropType, int, int>(type, oldProp.value, newProp.value));
                }
            }
        }

        // Child 0 of propsView is the row template, and one copy is added per entry.
        for (int i = 0; i < newPropsInfo.Count; i++)
        {
            Transform prop = Instantiate(propTemplate, propsView);
            prop.gameObject.SetActive(true);
            var pItem = newPropsInfo[i];
            prop.GetChild(0).GetComponent<Image>().sprite = propIcons.sprites[(int)pItem.Item1];
            var text = prop.GetChild(1).GetComponent<Text>();
            text.text = string.Format("<color=#81c0bd>{0}</color>: <color=white>{1}-></color> {2}", PropInfos.GetUIName(pItem.Item1), pItem.Item2, pItem.Item3);
            // The arrow shows only when the value changes. If a worn attack of 5 is replaced by 8,
            // index 0 marks a rise; going from 8 to 5, index 1 marks a drop.
            if (pItem.Item2 != pItem.Item3)
            {
                var indicator = text.GetComponentInChildren<AlterableImage>(true);
                indicator.gameObject.SetActive(true);
                indicator.Index = pItem.Item3 > pItem.Item2 ? 0 : 1;
            }
        }
        // Each frame the list's height is set to the layout group's minimum height, so it follows
        // the rows that were added.
        Observable.IntervalFrame(1).Subscribe(_ =>
        {
            propsView.sizeDelta = new Vector2(propsView.sizeDelta.x, propsView.GetComponent<VerticalLayoutGroup>().minHeight);
        }).AddTo(gameObject);
    }
}
