/*
 * The story button shows a loading screen and loads three asset bundles. It then takes the asset
 * named by the dropdown caption from the first bundle and sets it as the game scene. Finally it
 * destroys all UI modules, unloads unused assets and opens the battle module.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

[UIModule("mainscreen", "MainScreen", null, UIModuleDestroyType.CloseUIAllDestroy, 30)]
public class MainScreenModule : UIModule<MainScreen> {

	void LoadScreen()
	{
		LoadingScreen screen = UIMgr.LoadUI<LoadingScreen>(null, null);
        screen.ShowTips();
		AssetBundleMgr.LoadAssetBundlesAsync("huoyanshan","player","audios").Subscribe(bundles => {
			UIMgr.UnloadUI<LoadingScreen>();
			var scene = bundles[0].LoadAsset(ui.levels.captionText.text).GetComponent<GameScene>();
			GameManager.Instance.GameSceneManager.SetScene(scene);
			UIModuleMgr.DestroyAllUIModule();
			Resources.UnloadUnusedAssets();
			UIModuleMgr.OpenUIModule<BattleUIModule>();
		});
	}

	protected override void OnInit()
	{
		ui.StoryBtn.onClick.AddListener(LoadScreen);
		Resources.UnloadUnusedAssets();
	}
}
