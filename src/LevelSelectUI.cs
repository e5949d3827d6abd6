/*
 * Shows a level's detail popup from a SceneConfig: sign, name, description, a cleared label and a
 * snapshot loaded from the levelsnapshots bundle by scene id. Close runs the optional onClosed
 * callback, then unloads the popup. Battle unloads this popup and the level screen, and shows a
 * loading screen with a random tip. After the three bundles load, it removes the loading screen
 * and starts this level's scene data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; //for unityaction
using System; //for action
using UniRx;
using DG.Tweening;

[UIModule("mainscreen", "LevelSelectUI", null, UIModuleDestroyType.None, 30)]
public class LevelSelectUI : UI {
	public SpriteAssets signIcons;
	public Button closeBtn;
	public Button battleBtn;
	public Image sign;
	public Image snapShot;
	public Text nameText;
	public Text descText;
	public Text completeSign;
	public Action onClosed;

	string levelName;
	SceneConfig info;

	public override void OnInitView(object level)
	{
		base.OnInitView(level);
		// The data must be a SceneConfig; any other type leaves info null, and the next line then
		// throws.
		info = level as SceneConfig;
		levelName = info.name;
		sign.sprite = signIcons.sprites[(int)info.sign];
		sign.SetNativeSize();
		nameText.text = info.name;
		descText.text = info.desc;
		completeSign.text = info.Unlocked ? "已通关" : "未通关";

		AssetBundleMgr.LoadAssetBundleAsync<Sprite>("levelsnapshots", info.id+"").Subscribe(s => {
			snapShot.sprite = s;
			if (info.Unlocked)
			{
				snapShot.material = null;
			}
		}).AddTo(this.gameObject);

		closeBtn.onClick.AddListener(OnClickCloseBtn);
		battleBtn.onClick.AddListener(OnClickBattleBtn);
	}

	public override void OnDeinitView()
	{
		base.OnDeinitView();
	}


	private void OnClickCloseBtn()
	{
		if (this.onClosed != null)
		{
			this.onClosed();
		}
		UIMgr.UnloadUI<LevelSelectUI>();
	}

	private void OnClickBattleBtn()
	{
		UIMgr.UnloadUI<LevelSelectUI>();
		UIMgr.UnloadUI<LevelScreen>();
        LoadingScreen screen = UIMgr.LoadUI<LoadingScreen>(null, null);
        screen.ShowTips();
		AssetBundleMgr.LoadAssetBundlesAsync("huoyanshan","player","audios").Subscribe(bundles => {
			UIMgr.UnloadUI<LoadingScreen>();
			SceneDataMgr.Init(info.id);
			GameManager.Instance.propsManager.CurrentLevelId = info.id;
		});
	}
}
