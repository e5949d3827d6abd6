/*
 * Attribute point panel. Each row, in uiPropsSeqs order matching mainView's children, shows a
 * property's points on a slider, a plus button that spends one remaining point, and a detail
 * listener given the property's UI name. The reset button works only when points have been added
 * and the reset cost is affordable. It asks for confirmation, then pays the cost, resets all
 * properties and redraws every slider and the remaining count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; //for unityaction
using System; //for action

[UIModule("mainscreen", "PropUI", null, UIModuleDestroyType.None, 30)]
public class PropUI : UI
{
	public Transform mainView;
	public Button pointBtn;
	public Button resetBtn;
	public Text pointText;

	[SerializeField]
	private PropType[] uiPropsSeqs;

	public override void OnInitView(object data)
	{
		base.OnInitView(data);
		var propMgr = GameManager.Instance.propsManager;
		this.pointText.text = propMgr.RestPropPoint.ToString();

		for (int i = 0; i < uiPropsSeqs.Length; i++)
		{
			var child = mainView.GetChild(i);
			var type = uiPropsSeqs[i];
			//加点
			var progress = child.Find("ProgressBar").GetComponent<Slider>();
			progress.FillCount(propMgr.GetProp(type));
			// type and progress are per-iteration locals, so each button's closure keeps its own
			// row.
			UnityAction clickAct = () => OnClickUpBtn(type, progress);
			child.Find("Btn").GetComponent<Button>().AddListenerPlayAudio(clickAct);

			//显示属性说明
			child.Find("Detail").GetComponent<Image>().AddDetailListener(() => PropInfos.GetUIName(type));
		}

		this.resetBtn.onClick.AddListener(OnClickReset);
	}

	/// <summary>
	/// 重置点数
	/// </summary>
	private void OnClickReset()
	{
		if (!GameManager.Instance.propsManager.HasAddtionPoint())
		{
			return;
		}
		// Affordability is checked before the box opens, and the cost is paid only once the user
		// confirms.
		if (!CustomVars.Instance.RESET_POINT_COSTS.CheckCosts())
		{
			UIMgr.LoadUI<TipsUI>().ShowTips("货币不足,无法重置属性点.");
			return;
		}
		var info = new ConfirmInfo("是否花费 " + CustomVars.Instance.RESET_POINT_COSTS.GetAssetsString() + ".重置所有属性点?", (succ) => {
			if (succ)
			{
				CustomVars.Instance.RESET_POINT_COSTS.DoCosts();
				var mgr = GameManager.Instance.propsManager;
				mgr.ResetProp();
				for (int i = 0; i < uiPropsSeqs.Length; i++)
				{
					var child = mainView.GetChild(i);
					var progress = child.Find("ProgressBar").GetComponent<Slider>();
					progress.FillCount(mgr.GetProp(uiPropsSeqs[i]));
				}
				pointText.text = mgr.RestPropPoint.ToString();
			}
		});
		UIMgr.LoadUI<ConfirmBox>(null, info);
	}

	/// <summary>
	/// 属性界面 +号点击事件
	/// </summary>
	private void OnClickUpBtn(PropType type, Slider progress)
	{
		var mgr = GameManager.Instance.propsManager;
		// With no points left the click does nothing and no tip is shown.
		if (mgr.RestPropPoint > 0)
		{
			mgr.AddProp(type, 1);
			progress.FillCount(mgr.GetProp(type));
			pointText.text = mgr.RestPropPoint.ToString();
		}
	}
}
