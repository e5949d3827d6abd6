/*
 * Lists every suit from the game config as a cloned equipItem row under content, with the suit's
 * name, an icon button per equip and an owned/total count. Each equip button opens EquipIntroUI
 * with that equip's data, and the row's IntroBtn opens SuitUI and sets its suitId. The content
 * height is then set from the row count, row height and spacing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装备界面
/// </summary>
[UIModuleAttribute("mainscreen", "EquipUI")]
public class EquipUI : UI
{

    public RectTransform equipItem;
    public RectTransform content;

    #region public

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        var suits = GameManager.Instance.config.suits;
        var itemMgr = GameManager.Instance.itemManager;
        for (int i = 0; i < suits.Length; i++)
        {
            var entry = Instantiate(equipItem, content);
            var suit = suits[i];
            entry.Find("NameText").GetComponent<Text>().text = suits[i].name;
            var owned = 0;
            var btns = entry.Find("Equips").GetComponentsInChildren<Button>();
            for (int j = 0; j < suit.equips.Length; j++)
            {
                var id = suit.equips[j];
                var eq = (EquipData)GameManager.Instance.config.GetItemData(id);
                // The equip's type number picks the button, so the Equips child buttons must
                // follow the type order; two equips of one type share a button, and both listeners
                // are added to it.
                btns[(int)eq.type].transform.Find("Icon").GetComponent<Image>().sprite = eq.sprite;
                btns[(int)eq.type].onClick.AddListener(()=> {
                    UIMgr.LoadUI<EquipIntroUI>(transform.parent, eq);
                });
                // owned counts only equips the player owns, and is shown as owned/total.
                var equip = itemMgr.GetItemEntity(suit.equips[j]) as EquipEntity;
                if(equip != null)
                {
                    owned++;
                }
            }
            entry.Find("IntroBtn").GetComponent<Button>().onClick.AddListener(() => {
                UIMgr.LoadUI<SuitUI>(transform.parent).suitId.Value = suit.id;
            });
            entry.Find("UnitText").GetComponent<Text>().text = string.Format("{0}/{1}", owned, suit.equips.Length);
        }

        // For example, 4 suits with rows 100 high and spacing 10 give a height of 440.
        content.sizeDelta = new Vector2(content.sizeDelta.x, 
                                        suits.Length * (equipItem.sizeDelta.y + content.GetComponent<VerticalLayoutGroup>().spacing));
    }

    public override void OnDeinitView()
    {
        base.OnDeinitView();
    }
    #endregion
}
