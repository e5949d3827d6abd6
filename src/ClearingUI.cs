/*
 * Shows the end-of-level summary from a ClearingInfo passed as view data and wires its two
 * buttons. OnInitView fills the texts and icon once, and the buttons lead either back to the level
 * screen or into a reload of the same level. Both button paths first reset the time scale and
 * clear the scene data, then tear down the battle UI module.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[UIModule("battleui", "ClearingUI", null, UIModuleDestroyType.CloseUIAllDestroy, 30)]
public class ClearingUI : UI
{
    [SerializeField]
    AlterableImage sign;
    [SerializeField]
    Button rechallengeBtn;
    [SerializeField]
    Button exitBtn;
    [SerializeField]
    Text levelInfo;
    [SerializeField]
    Text completeTime;
    [SerializeField]
    Text deadCount;
    [SerializeField]
    Text killCount;
    [SerializeField]
    Text useItemCount;
    [SerializeField]
    Text foundRoomCount;
    [SerializeField]
    Text coinCount;
    [SerializeField]
    Text expCount;

    public ClearingUI()
    {
    }

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        var info = (ClearingInfo)data;
        // Image index 0 marks a completed level and index 1 an uncompleted one.
        sign.Index = info.complete ? 0 : 1;
        levelInfo.text = info.name;
        // An uncompleted run shows a fixed label instead of a time.
        completeTime.text = info.complete ? "通关时间: " + GameUtils.FormatTime(info.completeTime) : "未完成关卡";
        deadCount.text = "死亡次数: " + info.deadCount;
        killCount.text = "杀怪数量: " + info.killCount;
        useItemCount.text = "使用道具: " + info.useItemCount;
        foundRoomCount.text = "探索房间: " + info.foundRoomCount;
        coinCount.text = "X" + info.coinCount;
        expCount.text = "<color=#ffeb0d>经验  </color>X" + info.expCount;
        exitBtn.onClick.AddListener(OnExit);
        rechallengeBtn.onClick.AddListener(OnRechallenge);
    }

    void OnExit()
    {
        Time.timeScale = 1f;
        SceneDataMgr.Clear();
        UIModuleMgr.DestroyUIModule<BattleUIModule>();
        UIMgr.LoadUI<LevelScreen>(null, null);
    }

    void OnRechallenge()
    {
        Time.timeScale = 1f;
        SceneDataMgr.Clear();
        var loading = UIMgr.LoadUI<LoadingScreen>(null, null);
        loading.ShowTips(null);
        // Waits one frame after the loading screen appears, then loads the three bundles and
        // reinitializes the scene by id. Both subscriptions are tied to the loading screen, so
        // they are disposed if it goes away first.
        Observable.TimerFrame(1).Subscribe(_ =>
        {
            AssetBundleMgr.LoadAssetBundlesAsync(new string[3] { "huoyanshan", "player", "audios" }).Subscribe(bundles =>
            {
                SceneDataMgr.Init(SceneDataMgr.Current.id);
                UIMgr.UnloadUI<LoadingScreen>();
            }).AddTo(loading);
        }).AddTo(loading);
        // This runs right away, before the delayed load above has started.
        UIModuleMgr.DestroyUIModule<BattleUIModule>();
    }

    public override void OnDeinitView()
    {
    }
}
