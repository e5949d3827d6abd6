/*
 * Builds the element screen: a tab strip that swaps sub-views, the element magic level panel with
 * its next-upgrade costs and property comparison, and a tree of talent buttons laid out by display
 * row. OnInitView wires everything once, and OnElementRefresh redraws the level panel after each
 * successful upgrade. Talent icons, level counters and connecting line colours update themselves
 * through UniRx ObserveEveryValueChanged subscriptions tied to this GameObject. Clicking an
 * unlocked talent opens ElementTalentWin with that talent; clicking a locked one shows a tip
 * naming the missing condition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; //for unityaction
using System; //for action
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

[UIModule("mainscreen", "ElementUI", null, UIModuleDestroyType.None, 30)]
public class ElementUI : Level1Window {
	public SpriteAssets propIcons;
	public SpriteAssets assetIcons;
	public Text elementLevel;
	public GameObject propGo;
	public GameObject costGo;
	public Button upgradeBtn;
	public Transform elementTrans;
	public Transform talentBase;
	public Transform toggleGroup;
	/// <summary>
	/// UI names per tab, indexed by the toggle's sibling index, so toggleGroup children and these
	/// entries must line up.
	/// </summary>
	public string[] uis;

	[Serializable]
	public struct LevelTrans
	{
		public Transform[] transes;
	}
	/// <summary>
	/// One entry per talent display row. Each row's slots are filled left to right, in the order
	/// the talents appear in the config.
	/// </summary>
	public LevelTrans[] levels;
	const string elementLevelFormat = "<color=#ffae00>元素魔力等级: </color> {0}/{1}";
	const string propFormatTop = "<color=#82bfbc>{0} </color>{1}";
	const string propFormat = "<color=#82bfbc>{0} </color>{1}{2}";
	Transform[] instanceUIs;

	public override void OnInitView(object data)
    {
        base.OnInitView(data);
		this.instanceUIs = new Transform[uis.Length];
		// Slot 0 is the ElementView child already inside this window, so it is only shown or
		// hidden and never loaded through UIMgr.
		this.instanceUIs[0] = this.transform.Find("ElementView");

		foreach(Transform tog in toggleGroup)
		{
			var toggle = tog.GetComponent<Toggle>();
			toggle.onValueChanged.AddListener(isOn => {
				if (isOn)
				{
					GameUtils.PlayAudio("btnClick");
				}
				// The sibling index is read when the toggle fires, not when the listener is added.
				OnToggleChanged(tog.GetSiblingIndex(), isOn);
			});
		}

		var eleMgr = GameManager.Instance.propsManager;
        var eConfig = eleMgr.ElementConfig;
		for (int i = 0; i < eleMgr.unlockeds.Length; i++)
		{
			// An unlocked element value n maps to child n - 1, so element values must start at 1.
			var child = elementTrans.GetChild((int)eleMgr.unlockeds[i] - 1);
			child.gameObject.SetActive(true);
		}

		OnElementRefresh(eConfig);

		if (eConfig.elementLevel < eConfig.elementIncreases.Length)
		{
			upgradeBtn.onClick.AddListener(() => {
				// The outer check only decides whether the listener is added. This inner check
				// runs on each click against the current level and refuses once elementLevel is
				// the last index of elementIncreases.
				if (eConfig.elementLevel < eConfig.elementIncreases.Length - 1)
				{
					var costs = eConfig.elementIncreases[eConfig.elementLevel].costs;
					// Captured before the request, so the asset events report the level upgraded
					// from and the amounts spent.
					var level = eConfig.elementLevel;
					eleMgr.IncreaseElement(succ => {
						if (succ)
						{
							for (int i = 0; i < costs.Length; i++)
							{
								GameManager.Instance.platformGateway.SendEvent("asset_changed"
									, costs[i].type, -costs[i].value
									, Stastics.UpgradeElement, level);
							}
							OnElementRefresh(eConfig);
						}
						else{
							UIMgr.LoadUI<TipsUI>().ShowTips("升级失败,消耗不足");
						}
					});
				}
				else{
					UIMgr.LoadUI<TipsUI>().ShowTips("已经到顶级啦.");
				}
			});
		}


		// Colour given to a connecting line once the prerequisite talent has at least one level
		// and the element level reaches the unlock level.
		Color activeColor = Color.magenta;

		{
			var talentInfos = eConfig.elementTalents;
			var layoutMap = new Dictionary<int, Transform>();
			// Next free slot per display row. There are four counters, so displayLevel must be 1
			// to 4; talent ids must be unique, or layoutMap.Add throws.
			int[] nextSlots = new int[4];
			for (int i = 0; i < talentInfos.Length; i++)
			{
				var talent = talentInfos[i];
				// Example: two talents with displayLevel 2 take levels[1].transes[0] and then
				// transes[1]. layoutMap keeps each id's slot for the line pass below.
				int row = talent.displayLevel - 1;
				var trans = levels[row].transes[nextSlots[row]];
				layoutMap.Add(talent.id, trans);
				nextSlots[row]++;
				var unlockTalent = eConfig.GetElementTalent(talent.unlockId);
				// Shared by the click handler and both subscriptions below; only those
				// subscriptions change it.
				bool unlocked = false;

				var img = trans.Find("Icon").GetComponent<Image>();
				if (talent.icon != null)
				{
					img.sprite = talent.icon;
					img.SetNativeSize();
				}

				// The click handler reads unlocked at click time, so it follows later changes. A
				// locked talent's tip names the element level requirement first, and names the
				// prerequisite only once that level is met.
				trans.GetComponent<Button>().AddListenerPlayAudio(() => {
					if (unlocked)
					{
						UIMgr.LoadUI<ElementTalentWin>(base.transform.parent, talent);
					}
					else{
						if (eleMgr.ElementConfig.elementLevel < talent.unlockLevel)
						{
							UIMgr.LoadUI<TipsUI>().ShowTips("元素魔力达到" + talent.unlockLevel + "级后可解锁");
						}
						else{
						    UIMgr.LoadUI<TipsUI>().ShowTips("前置天赋未解锁");
						}
					}
				});

				eleMgr.ElementConfig.ObserveEveryValueChanged(ec => ec.elementLevel)
				.Subscribe(l => {
					// A talent unlocks when the element level reaches unlockLevel and its
					// prerequisite, if there is one, has been raised at least once. Clearing the
					// material puts the icon back on the default UI material.
					unlocked = l >= talent.unlockLevel && (unlockTalent == null || unlockTalent.talentLevel > 0);
					if (unlocked)
					{
						img.material = null;
					}
				})
				.AddTo(this.gameObject);

				// A second watcher is needed only while the prerequisite is still at level 0,
				// because element level changes alone cannot unlock the talent then. Either
				// watcher may be the one that sets unlocked.
				if (unlockTalent != null && unlockTalent.talentLevel == 0)
				{
					unlockTalent.ObserveEveryValueChanged(t => t.talentLevel)
					.Subscribe(l => {
						unlocked = l > 0 && eleMgr.ElementConfig.elementLevel >= talent.unlockLevel;
						if (unlocked)
						{
							img.material = null;
						}
					})
					.AddTo(this.gameObject);
				}

				//文本
				var text = trans.GetComponentInChildren<Text>();
				text.text = string.Format("{0}/{1}", talent.talentLevel, talent.talents.Length-1);
				// Keeps the slot's counter in step with talentLevel, using the same index-based
				// format as the detail window.
				talent.ObserveEveryValueChanged(d => d.talentLevel).SubscribeToText(text, _ => string.Format("{0}/{1}", talent.talentLevel, talent.talents.Length-1))
				.AddTo(this.gameObject);
			}

			//画线
			for (int i = 0; i < talentInfos.Length; i++)
			{
				var talent = talentInfos[i];
				// Each talent with a nonzero unlockId colours the UILineRenderer under its
				// prerequisite's slot. Several dependants of one prerequisite all act on the first
				// renderer found there. Prerequisites that are absent from the config or were not
				// laid out are skipped.
				if (talent.unlockId != 0)
				{
					var unlockTalent = eConfig.GetElementTalent(talent.unlockId);
					if (unlockTalent == null) continue;
					if (!layoutMap.ContainsKey(unlockTalent.id))
					{
						continue;
					}
					var parentTrans = layoutMap[unlockTalent.id];
					Debug.Log("line", parentTrans.gameObject);
					var line = parentTrans.GetComponentInChildren<UnityEngine.UI.Extensions.UILineRenderer>();
					// If both conditions already hold, the line is coloured at once. Otherwise
					// watchers are added only for the conditions not yet met; each one re-checks
					// both conditions before colouring, and nothing here ever reverts the colour.
					if (eleMgr.ElementConfig.elementLevel >= talent.unlockLevel && unlockTalent.talentLevel > 0)
					{
						line.color = activeColor;
					}
					else{
						if (unlockTalent.talentLevel == 0)
						{
							unlockTalent.ObserveEveryValueChanged(d => d.talentLevel).Subscribe(_ => {
								if (eleMgr.ElementConfig.elementLevel >= talent.unlockLevel && unlockTalent.talentLevel > 0)
								{
									line.color = activeColor;
									Debug.Log("succ");
								}
							}).AddTo(this.gameObject);
						}
						if (eleMgr.ElementConfig.elementLevel < talent.unlockLevel)
						{
							eleMgr.ElementConfig.ObserveEveryValueChanged(ec => ec.elementLevel)
							.Subscribe(level => {
								if (level >= talent.unlockLevel && unlockTalent.talentLevel > 0)
								{
									line.color = activeColor;
									Debug.Log("succ");
								}
							}).AddTo(this.gameObject);
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Redraws the level panel from elementIncreases[elementLevel]. Each cost and property index
	/// needs a matching child under costGo and propGo, because these loops do not check childCount.
	/// </summary>
	void OnElementRefresh(ElementConfig eConfig) {
		var cur = eConfig.elementIncreases[eConfig.elementLevel];
		elementLevel.text = string.Format(elementLevelFormat, eConfig.elementLevel, eConfig.elementIncreases.Length-1);
		for (int i = 0; i < cur.costs.Length; i++)
		{
			var child = costGo.transform.GetChild(i);
			var cost = cur.costs[i];
			child.gameObject.SetActive(true);
			child.Find("Text").GetComponent<Text>().text = cost.value.ToString();
			var img = child.Find("Image").GetComponent<Image>();
			img.sprite = assetIcons.sprites[(int)cost.type];
			img.SetNativeSize();
		}
		// At the last index the level is compared with itself, so every property row shows only
		// its current value.
		var toLevel = eConfig.elementLevel == eConfig.elementIncreases.Length-1 ? cur : eConfig.elementIncreases[eConfig.elementLevel+1];
		var compared = PropInfos.GetComparedList(cur.props, toLevel.props);
		for (int i = 0; i < cur.props.Length; i++)
		{
			var data = compared[i];
			var child = propGo.transform.GetChild(i);
			child.gameObject.SetActive(true);
			if (data.fromVal == data.toVal)
			{
				child.Find("Text").GetComponent<Text>().text = string.Format(propFormatTop, PropInfos.GetUIName(data.type), PropInfos.GetFormat(data.type, data.fromVal) );
			}
			else{
				child.Find("Text").GetComponent<Text>().text = string.Format(propFormat, PropInfos.GetUIName(data.type), PropInfos.GetFormat(data.type, data.fromVal), CustomExtends.GetSymbolByVal(data.fromVal, data.toVal, PropInfos.GetFormat(data.type, data.toVal - data.fromVal)) );
			}
			var img = child.Find("Image").GetComponent<Image>();
			img.sprite = propIcons.sprites[(int)data.type];
			img.SetNativeSize();
		}
		
	}

	/// <summary>
	/// On first selection a tab's view is loaded under this window; afterwards it is only shown or
	/// hidden. Turning a tab off expects its view to exist already.
	/// </summary>
	private void OnToggleChanged(int index, bool isOn)
	{
		if (isOn)
		{
			var ui = instanceUIs[index];
			if (ui != null)
			{
				ui.gameObject.SetActive(true);
			}
			else
			{
				instanceUIs[index] = UIMgr.LoadUI(uis[index], base.transform).transform;
			}
		}
		else
		{
			instanceUIs[index].gameObject.SetActive(false);
		}
	}

	private void DrawLine(Transform sub, Transform parent)
	{
		var from2d = sub.position;
		var to2d = parent.position;
		GameObject go = new GameObject("line");
		go.transform.position = sub.position;
		var lineRender = go.AddComponent<UnityEngine.UI.Extensions.UILineRenderer>();

		if (from2d.y - to2d.y < 1)
		{
			lineRender.Points = new Vector2[]
			{
				new Vector2(0, 0), new Vector2(0, to2d.y - from2d.y)
			};
		}
		else
		{
			var dy = to2d.y - from2d.y;
			var dx = to2d.x - from2d.x;
			lineRender.Points = new Vector2[]
			{
				new Vector2(0, 0), new Vector2(0, dy/2), new Vector2(dx, dy/2), new Vector2(dx, dy)
			};
		}
		
	}
}
