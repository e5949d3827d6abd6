/*
 * Displays and upgrades one element talent, using the ElementTalentData passed to OnInitView.
 * Refresh fills the level counter, one row per property comparing the current level with the next,
 * and the cost rows for the next upgrade. The upgrade button asks the props manager to raise the
 * talent. On success it sends one asset_changed event per cost and runs Refresh again; on failure
 * it shows a shortage tip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; //for unityaction
using System; //for action
using UniRx;
using UniRx.Triggers;

[UIModule("mainscreen", "ElementTalentWin", null, UIModuleDestroyType.None, 30)]
public class ElementTalentWin : Level1Window {
	public SpriteAssets propIcons;
	public SpriteAssets assetIcons;
	public Image icon;
	public Text name;
	public Text level;
	public Text desc;
	public GameObject propGo;
	public GameObject costGo;
	public Button upgradeBtn;

	const string propFormatTop = "<color=#82bfbc>{0} </color>{1}";
	const string propFormat = "<color=#82bfbc>{0} </color>{1}{2}";

    void Refresh(ElementTalentData talent)
	{
		var cur = talent.talents[talent.talentLevel];
		// At the top level the current entry is compared with itself, so no property row shows a
		// change. The counter prints indices, so 4 entries at talentLevel 1 read 1/3.
		var toLevel = talent.talentLevel == talent.talents.Length-1 ? cur : talent.talents[talent.talentLevel+1];
		level.text = string.Format("{0}/{1}", talent.talentLevel, talent.talents.Length - 1);

		var compared = PropInfos.GetComparedList(cur.props, toLevel.props);
		for (int i = 0; i < compared.Length && i < propGo.transform.childCount; i++)
		{
			var data = compared[i];
			var child = propGo.transform.GetChild(i);
			child.gameObject.SetActive(true);
			// An unchanged value shows only the current value. Otherwise GetSymbolByVal adds a
			// part built from both values and the formatted difference toVal - fromVal.
			if (data.fromVal == data.toVal)
			{
				child.Find("Text").GetComponent<Text>().text = string.Format(propFormatTop, PropInfos.GetUIName(data.type), PropInfos.GetFormat(data.type, data.fromVal) );
			}
			else{
				child.Find("Text").GetComponent<Text>().text = string.Format(propFormat, PropInfos.GetUIName(data.type), PropInfos.GetFormat(data.type, data.fromVal), CustomExtends.GetSymbolByVal(data.fromVal, data.toVal, PropInfos.GetFormat(data.type, data.toVal - data.fromVal)) );
			}
			var img = child.Find("Image").GetComponent<Image>();
			// The PropType integer value indexes propIcons, so the sprite list must follow that
			// enum's order.
			img.sprite = propIcons.sprites[(int)data.type];
			img.SetNativeSize();
		}
		if (talent.talentLevel < talent.talents.Length - 1)
		{
			// Cost rows are filled only below the top level, and only up to the child count. Rows
			// are switched on here but never hidden.
			for (int i = 0; i < cur.nextLevelCosts.Length && i < costGo.transform.childCount; i++)
			{
				var child = costGo.transform.GetChild(i);
				var cost = cur.nextLevelCosts[i];
				child.gameObject.SetActive(true);
				child.Find("Text").GetComponent<Text>().text = cost.value.ToString();
				var img = child.Find("Image").GetComponent<Image>();
				img.sprite = assetIcons.sprites[(int)cost.type];
				img.SetNativeSize();
			}
		}
	}

	public override void OnInitView(object data)
    {
        base.OnInitView(data);
		var eleMgr = GameManager.Instance.propsManager;
		var talent = (ElementTalentData)data;
		name.text = talent.name;
		desc.text = talent.desc;
		icon.sprite = talent.icon;
		icon.SetNativeSize();
		Refresh(talent);

		upgradeBtn.AddListenerPlayAudio(() => {
			if (talent.talentLevel < talent.talents.Length - 1)
			{
				var costs = talent.talents[talent.talentLevel].nextLevelCosts;
				// Level and costs are captured before the request, so the events report the level
				// upgraded from and the costs actually paid.
				var fromLevel = talent.talentLevel;
				eleMgr.IncreaseElementTalent(talent.id, succ => {
					if (succ)
					{
						for (int i = 0; i < costs.Length; i++)
						{
							GameManager.Instance.platformGateway.SendEvent("asset_changed"
								, costs[i].type, -costs[i].value
								, Stastics.UpgradeTalent, fromLevel);
						}
						Refresh(talent);
					}
					else{
						UIMgr.LoadUI<TipsUI>().ShowTips("升级失败,消耗不足");
					}
				});
			}
			else{
				UIMgr.LoadUI<TipsUI>().ShowTips("升满啦,不能再升啦");
			}
		});
    }
}
