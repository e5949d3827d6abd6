/*
 * Builds the element skill screen. Each child of skillGo is paired by index with a configured
 * dynamic attack skill, greyed out while its unlock item count falls short, and clicking it fills
 * the detail panel. Unlocked icons can be dragged: CreateDrag clones the icon into the shared
 * curDrag field, the drag observer moves the clone with the pointer, and on release the loadedGo
 * slot under the pointer takes the skill, which is passed to the props manager's LoadSkill with
 * that slot's index from ELEMENT_SLOT_INDEXS. The saved loadout is then restored from the
 * dictionary of unlocked skills, and the first slot's button is clicked so the detail panel starts
 * filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
/// <summary>
/// 元素技能界面
/// </summary>
[UIModuleAttribute("mainscreen", "ElementSkillUI")]
public class ElementSkillUI : UI
{
    /// <summary>
    /// Parent of one button per skill; child i shows configured skill i, and its first child holds
    /// the icon Image and the SkillItem.
    /// </summary>
    public GameObject skillGo;

    /// <summary>
    /// Parent of the loadout slots; slot j uses ELEMENT_SLOT_INDEXS[j] as its saved index, and its
    /// first child is the SkillItem shown in it.
    /// </summary>
    public GameObject loadedGo;

    /// <summary>
    /// Detail panel targets, written by both the skill button and the slot button click handlers.
    /// </summary>
    public Image icon;

    public Text name;

    public Text attr;

    public Text desc;

    /// <summary>
    /// Shows either the activated label or the unlock need as item name, owned count and required
    /// count.
    /// </summary>
    public Text active;

    /// <summary>
    /// Given to icons of skills that are still locked; unlocked icons get no material.
    /// </summary>
    public Material greyMat;

    /// <summary>
    /// Half-transparent clone that follows the pointer during a drag; null when no drag is running.
    /// </summary>
    SkillItem curDrag;


	public override void OnInitView(object data)
	{
		base.OnInitView(data);
        // Unlocked skills by id, each mapped to its SkillItem, used below to restore the saved
        // loadout.
        var dict = new Dictionary<int,SkillItem>();
        var eleMgr = GameManager.Instance.propsManager;
        var skills = eleMgr.ElementConfig.GetSkills<DynamicAttackSkill>();
        for (int i = 0; i < skillGo.transform.childCount; i++)
        {
            // Skills and buttons are matched by position, so the config order must follow the
            // child order.
            var skill = skills[i];
            var trans = skillGo.transform.GetChild(i);
            // Hidden skills get no listener and no drag handling.
            if (!skill.display)
            {
                trans.gameObject.SetActive(false);
                continue;
            }
            var item = GameManager.Instance.itemManager.GetItemEntity<ItemEntity>(skill.unlockCost.itemId);
            var ico = trans.GetChild(0).GetComponent<Image>();
            ico.sprite = skill.sprite;
            // A skill is unlocked when it needs no item (item id 0) or the owned count reaches the
            // cost; for example, a cost of 5 with 3 owned stays locked.
            var isActived = skill.unlockCost.itemId == 0 || (item != null && item.Count >= skill.unlockCost.count);
            ico.material = isActived ? null : greyMat;
            var btn = trans.GetComponent<Button>();
            // The handler captures item and isActived as they were at view init, so the text
            // reflects that moment rather than later changes.
            btn.AddListenerPlayAudio(() =>
            {
                icon.sprite = ico.sprite;
                name.text = skill.name;
                attr.text = skill.type;
                desc.text = skill.desc;
                if(isActived)
                {
                    active.text = "已激活";
                }
                else
                {
                    var itemData = GameManager.Instance.config.GetItemData(skill.unlockCost.itemId);
                    Debug.Log(itemData.name);
                    // For example, 3 owned against a cost of 5 shows the item name followed by
                    // 3/5; a missing item entity counts as 0.
                    active.text = "需要" + itemData.name + (item == null ? 0 : item.Count) + "/" + skill.unlockCost.count;
                }
            });
            // Only unlocked skills get a SkillItem binding and drag observers, so locked icons
            // cannot be dragged.
            if(isActived)
            {
                var skilltem = trans.GetChild(0).GetComponent<SkillItem>();
                skilltem.data = skill;
                dict.Add(skill.id, skilltem);
                trans.GetChild(0).gameObject.GetOrAddComponent<ObservableBeginDragTrigger>()
                                .OnBeginDragAsObservable()
                                .Subscribe(eData =>{
                                    CreateDrag(eData, trans.GetChild(0).GetComponent<SkillItem>());
                                }).AddTo(trans.gameObject);

                trans.GetChild(0).gameObject.GetOrAddComponent<ObservableDragTrigger>()
                                .OnDragAsObservable()
                                .Subscribe(MoveCurDrag).AddTo(trans.gameObject);


                trans.GetChild(0).gameObject.GetOrAddComponent<ObservableEndDragTrigger>()
                                .OnEndDragAsObservable()
                                .Subscribe(eData => {
                    // Slot SkillItems are gathered including inactive ones, so index m lines up
                    // with ELEMENT_SLOT_INDEXS[m].
                    var skillItems = loadedGo.transform.GetComponentsInChildren<SkillItem>(true);
                    for (int j = 0; j < loadedGo.transform.childCount; j++)
                    {
                        var slot = loadedGo.transform.GetChild(j);
                        // Only the first slot whose rect contains the drop point is handled; the
                        // loop breaks after it.
                        if (GameUtils.IsScreenPointRange(eData.position, slot as RectTransform))
                        {
                            var skillItem = slot.GetChild(0).GetComponent<SkillItem>();
                            // Emptying any slot that already holds the dragged skill, and telling
                            // LoadSkill 0 for it, keeps one skill from sitting in two slots.
                            for (int m = 0; m < skillItems.Length; m++)
                            {
                                if (curDrag.data == skillItems[m].data)   // 已经存在则还原上一个坑
                                {
                                    Copy(skillItems[m], null);
                                    eleMgr.LoadSkill(CustomVars.Instance.ELEMENT_SLOT_INDEXS[m], 0);
                                    break;
                                }
                            }
                            if (skillItems[j].data == curDrag.data) // 本来位置就有技能则退出
                            {
                                break;
                            }
                            // The target slot takes the clone's icon and data, and its new skill
                            // id is passed to LoadSkill for that slot.
                            Copy(skillItem, curDrag);
                            eleMgr.LoadSkill(CustomVars.Instance.ELEMENT_SLOT_INDEXS[j], skillItem.data.id);
                            break;
                        }
                    }
                    if (curDrag != null)    // 不存在落点坑位则直接删表
                    {
                        DestroyImmediate(curDrag.gameObject);
                        // Clearing curDrag tells MoveCurDrag and the next CreateDrag that no drag
                        // is running.
                        curDrag = null;
                    }
                    
                }).AddTo(trans.gameObject);
            }
        }

        // Each slot button shows the skill the slot holds at click time; an empty slot leaves the
        // panel as it is.
        for (int i = 0; i < loadedGo.transform.childCount; i++)
        {
            var trans = loadedGo.transform.GetChild(i);
            var btn = trans.GetComponent<Button>();
            btn.AddListenerPlayAudio(() =>
            {
                var skillTem = trans.GetChild(0).GetComponent<SkillItem>();
                if(skillTem.data != null)
                {
                    icon.sprite = skillTem.icon.sprite;
                    name.text = skillTem.data.name;
                    attr.text = skillTem.data.type;
                    desc.text = skillTem.data.desc;
                    active.text = "已激活";
                }
            });
            // The stored skill id for this slot; 0 means nothing is loaded.
            var id = eleMgr.GetSkillLoaded(CustomVars.Instance.ELEMENT_SLOT_INDEXS[i]);
            SkillItem curItem;
            // dict only has unlocked skills, so a saved slot whose skill is locked again shows
            // empty.
            if (id != 0 && dict.TryGetValue(id, out curItem))
            {
                var slotItem = trans.GetChild(0).GetComponent<SkillItem>();
                Copy(slotItem, curItem);
            }
        }

        // Invoking the first slot's click fills the detail panel with its skill, if it has one,
        // when the view opens.
        loadedGo.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
	}

    /// <summary>
    /// Copies source's icon and data into dest; a null source empties the slot and hides its
    /// icon.
    /// </summary>
    void Copy(SkillItem dest, SkillItem source)
    {
        if (source == null)
        {
            dest.data = null;
            dest.icon.gameObject.SetActive(false);
            return;
        }
        dest.icon.gameObject.SetActive(true);
        dest.icon.sprite = source.icon.sprite;
        dest.data = source.data;
    }

    /// <summary>
    /// Destroys any earlier clone, then instantiates a copy of the dragged SkillItem under this UI,
    /// places it at the pointer and halves its alpha.
    /// </summary>
    void CreateDrag(PointerEventData pointerEventData, SkillItem skillItem)
    {
        if (curDrag != null)
        {
            DestroyImmediate(curDrag.gameObject);
        }
        curDrag = Instantiate(skillItem);
        curDrag.gameObject.SetActive(true);
        curDrag.transform.SetParent(transform, false);
        // The clone's icon stops being a raycast target, so it takes no pointer hits meant for the
        // UI beneath it.
        curDrag.icon.raycastTarget = false;
        Copy(curDrag,skillItem);
        MoveCurDrag(pointerEventData);
        ChangeColor(curDrag.gameObject);
    }

    void MoveCurDrag(PointerEventData eventData)
    {
        if (curDrag != null)
        {
            curDrag.transform.position = eventData.position;
        }
    }

    void ChangeColor(GameObject go)
    {
        var items = go.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < items.Length; i++)
        {
            // Each graphic keeps its RGB and gets alpha 0.5, so the whole clone looks half
            // transparent.
            items[i].color = new Color(items[i].color.r, items[i].color.g, items[i].color.b, 0.5f);
        }
    }


}
