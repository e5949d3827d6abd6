/*
 * Runs the in-battle HUD: level label, HP and experience bars, coin and diamond counters, battle
 * item buttons, skill cooldown overlays, a combo counter, pause and relive layers and a room
 * minimap. OnInit wires the UI to EventBus, GameMessageBroker and polled PropsManager values, and
 * starts a one-second play timer. Combat and pickup events feed the kill, death and
 * collected-asset counters. When the level is cleared or a relive is declined, those totals go
 * into a ClearingInfo for ClearingUI. OnPlayerInited fills the skill slot state that OnItemChanged
 * and the per-frame cooldown loop read. InitMiniMap builds the box grid that RefreshMap, UpdateBox
 * and GetRoomNum read.
 */
using DG.Tweening;
using UnityStandardAssets.CrossPlatformInput;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[UIModule("battleui", "BattleUI", UIModuleDestroyType.CloseUIAllDestroy, 30)]
public class BattleUIModule : UIModule<BattleUI>
{
    private int _levelIndex;
    private string _levelTips;

    /// <summary>
    /// Writing the index formats it into the level label. Reading it returns the stored number even
    /// if levelTips has since replaced the label text.
    /// </summary>
    public int levelIndex
    {
        get { return _levelIndex; }
        set
        {
            _levelIndex = value;
            ui.level.text = string.Format("第{0}关", value);
        }
    }

    /// <summary>
    /// Overwrites the same label as levelIndex, so whichever setter ran last decides what the label
    /// shows.
    /// </summary>
    public string levelTips
    {
        get { return _levelTips; }
        set
        {
            _levelTips = value;
            ui.level.text = _levelTips;
        }
    }

    /// <summary>
    /// Counters for the run, read when building ClearingInfo. [NonSerialized] keeps Unity from
    /// serializing them, so OnInit's reset to zero is their starting value.
    /// </summary>
    [NonSerialized]
    public int completeTime;
    [NonSerialized]
    public int deadCount;
    [NonSerialized]
    public int killCount;
    [NonSerialized]
    public int useItemCount;
    [NonSerialized]
    public int expCount;

    int hitCount;
    int comboCount;
    /// <summary>
    /// Time.time of the last monster hit. OnMonsterDamaged compares it with comboLimitTime to
    /// decide whether a hit extends the combo.
    /// </summary>
    float comboTimestamp;
    /// <summary>
    /// The HUD's on-screen size: its rect size scaled by its local scale. Pickup positions are
    /// multiplied by it, so (0.5, 0.5) on a 1280×720 view lands at (640, 360).
    /// </summary>
    private Vector2 viewSize;
    private const float comboLimitTime = 2f;
    /// <summary>
    /// Amounts picked up this run, indexed by the AssetType value. OnInit sizes it to the enum's
    /// member count.
    /// </summary>
    public int[] collectAssets;
    /// <summary>
    /// Holds the play timer. It is not tied to ui, so it is disposed explicitly on clear, on a
    /// declined relive and in OnDeinit, which stops completeTime from counting.
    /// </summary>
    CompositeDisposable levelFinishedCom;
    /// <summary>
    /// Holds the item button handlers. Tying it to ui disposes them with the HUD, and RefreshItem
    /// clears it for each rebuild.
    /// </summary>
    CompositeDisposable itemCom;

    /// <summary>
    /// Resets the run counters, then subscribes the HUD to its data sources. Subscriptions added to
    /// ui end when the ui GameObject is destroyed; the EventBus ones are removed in OnDeinit.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        levelFinishedCom = new CompositeDisposable();
        itemCom = new CompositeDisposable().AddTo(ui);
        collectAssets = new int[GameUtils.GetEnumCount<AssetType>()];
        completeTime = 0;
        deadCount = 0;
        killCount = 0;
        useItemCount = 0;
        expCount = 0;

        ui.PauseBtn.AddListenerPlayAudio(OnClickPauseBtn);
        ui.pauseLayer.Find("BackBtn").GetComponent<Button>().AddListenerPlayAudio(OnClickBackBtn);
        ui.pauseLayer.Find("GoOnBtn").GetComponent<Button>().AddListenerPlayAudio(OnClickGoOnBtn);
        ui.pauseLayer.Find("RebootBtn").GetComponent<Button>().AddListenerPlayAudio(OnClickRebootBtn);
        ui.pauseLayer.Find("SettingBtn").GetComponent<Button>().AddListenerPlayAudio(OnClickSettingBtn);

        // Measured once here, so later changes to the HUD's size or scale do not reach pickup
        // placement.
        viewSize = Vector2.Scale(ui.transform.localScale, ui.GetComponent<RectTransform>().rect.size);
        EventBus.SubscribeEvent<Player>(EventType.OnPlayerInited, OnPlayerInited);
        EventBus.SubscribeEvent<Role, RoleDamegeEventArgs>(EventType.OnRoleDamaged, OnRoleDamaged);
        GameMessageBroker.Receive<float>(GameEventType.PlayerHpRefreshed).Subscribe(hpPercent =>
        {
            ui.playerHpBar.fillAmount = hpPercent;
        }).AddTo(ui);
        GameMessageBroker.Receive(GameEventType.ChangeBattleItemNum).Subscribe(RefreshItem).AddTo(ui);
        GameMessageBroker.Receive<bool>(GameEventType.LevelComplete).Subscribe(OnLevelComplete).AddTo(ui);

        PropsManager pMgr = GameManager.Instance.propsManager;
        // ObserveEveryValueChanged polls the property each frame and emits only when it changes.
        // The bar reads ExpPercent rather than the raw experience value.
        pMgr.ObserveEveryValueChanged(p => p.PlayerExperience)
            .Subscribe(exp => ui.expBar.fillAmount = pMgr.ExpPercent)
            .AddTo(ui);
        pMgr.ObserveEveryValueChanged(p => p.PlayerLevel)
            .Subscribe(level => ui.playerLevel.text = level.ToString())
            .AddTo(ui);

        List<BattleItemEntity> battleItem = GameManager.Instance.itemManager.GetAllBattleItem();
        int[] curItems = GameManager.Instance.itemManager.GetCurUseBattleItem();
        ui.coin.GetComponentInChildren<Text>().text = GameManager.Instance.itemManager.GetAsset(AssetType.COIN).ToString();
        ui.diamond.GetComponentInChildren<Text>().text = GameManager.Instance.itemManager.GetAsset(AssetType.DIAMOND).ToString();

        // Each pickup spawns a temporary icon at the pickup point and flies it to the coin counter
        // if the asset is COIN, otherwise to the diamond counter.
        GameMessageBroker.Receive<PickupInfo>(GameEventType.Pickuped).Subscribe(pickup =>
        {
            Image icon = new GameObject().AddComponent<Image>();
            // The item id minus one is taken as the AssetType value.
            AssetType assetType = (AssetType)(pickup.ie.Item.id - 1);
            icon.sprite = pickup.ie.Item.sprite;
            icon.SetNativeSize();
            icon.transform.SetParent(ui.transform);
            icon.transform.localScale = Vector3.one;
            icon.transform.position = Vector2.Scale(viewSize, pickup.position);
            Transform target = (assetType == AssetType.COIN) ? ui.coin : ui.diamond;
            // The flight lasts distance divided by ui.speed, so the icon moves at a constant
            // speed. For example, 600 units at speed 300 takes 2 seconds.
            float time = Vector2.Distance(target.position, icon.transform.position) / ui.speed;
            // In DOTween's safe mode, a tween whose target has been destroyed is killed instead of
            // throwing.
            DOTween.useSafeMode = true;
            // The count, the counter text and collectAssets change only when the icon arrives, not
            // when the item is picked up.
            icon.transform.DOMove(target.position, time).SetEase(Ease.Linear).OnComplete(delegate
            {
                UnityEngine.Object.Destroy(icon.gameObject);
                pickup.ie.Count += pickup.count;
                target.GetComponentInChildren<Text>().text = pickup.ie.Count.ToString();
                collectAssets[(int)assetType] += pickup.count;
            });
            // Spins about Y by time × COIN_ROTATE_SPEED degrees over the flight. FastBeyond360
            // lets this go past a full turn.
            icon.transform.DORotate(new Vector3(0, time * CustomVars.Instance.COIN_ROTATE_SPEED, 0), time, RotateMode.FastBeyond360);
        }).AddTo(ui);

        // Checks whether any item slot already holds an id.
        bool usedItem = false;
        for (int i = 0; i < curItems.Length; i++)
        {
            if (curItems[i] != 0)
            {
                usedItem = true;
            }
        }

        // If every slot is empty, slots are filled in order from the owned battle items, up to the
        // shorter of the two lists. For example, three slots and two items fill slots 0 and 1.
        if (!usedItem && battleItem.Count > 0)
        {
            for (int i = 0; i < curItems.Length && i < battleItem.Count; i++)
            {
                if (battleItem[i] != null && battleItem[i].id != 0)
                {
                    curItems[i] = battleItem[i].id;
                }
            }
        }
        // Builds the item buttons once for the starting state. Later rebuilds come from
        // ChangeBattleItemNum messages.
        RefreshItem(default(UniRx.Unit));
        // Adds one to completeTime each second until levelFinishedCom is disposed.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => 
        {
            completeTime++;
        }).AddTo(levelFinishedCom);
    }

    /// <summary>
    /// Rebuilds the item buttons: button i shows item id curItems[i], its icon and its count. Clear
    /// disposes the old handlers but leaves itemCom usable for the new ones, which Dispose would
    /// not. Slots whose id is 0, or whose id has no BattleItemData, are not touched.
    /// </summary>
    void RefreshItem(UniRx.Unit u)
    {
        // The item buttons' handlers of the last refresh go first, so one press runs one handler.
        itemCom.Clear();
        int curIndex = 0;
        int[] curItems = GameManager.Instance.itemManager.GetCurUseBattleItem();
        for (int i = 0; i < ui.BattleUiItems.Length; i++)
        {
            int id = curItems[curIndex];
            curIndex++;
            if (id != 0)
            {
                BattleItemData itemData = GameManager.Instance.config.GetBattleItemData(id);
                if (itemData != null)
                {
                    ui.BattleUiItems[i].icon.gameObject.SetActive(true);
                    ui.BattleUiItems[i].icon.SetImage("battleitemicon", itemData.iconAssetName, true);
                    ui.BattleUiItems[i].text.text = GameManager.Instance.itemManager.GetBattleItemNum(id).ToString();
                    // C# shares a for-loop variable across iterations, so the handlers capture
                    // this per-iteration copy. Without it, every button would see the final value
                    // of i.
                    int btnindex = i;
                    // With items left, a press sets the virtual input button named "UseItem" plus
                    // the slot index (e.g. "UseItem2"), and release clears it. The game reads use
                    // commands through that input.
                    ui.BattleUiItems[i].itemBtn.OnPointerDownAsObservable().Subscribe(data =>
                    {
                        if (GameManager.Instance.itemManager.GetBattleItemNum(id) == 0)
                        {
                            // Freezes game time while the confirm box is open. Its callback
                            // restores time, and on accept it sets the count to 4 and rebuilds the
                            // buttons.
                            Time.timeScale = 0;
                            var msg = new ConfirmInfo("道具已用完,是否花费2元购买4个?", succ =>
                            {
                                Time.timeScale = 1;
                                if (succ)
                                {
                                    GameManager.Instance.itemManager.SetBattleItemNum(id, 4);
                                    RefreshItem(u);
                                }
                            });
                            UIMgr.LoadUI<ConfirmBox>(null, msg);
                        }
                        else
                        {
                            CrossPlatformInputManager.SetButtonDown("UseItem" + btnindex.ToString());
                        }
                    }).AddTo(itemCom);
                    ui.BattleUiItems[i].itemBtn.OnPointerUpAsObservable().Subscribe(data =>
                    {
                        CrossPlatformInputManager.SetButtonUp("UseItem" + btnindex.ToString());
                    }).AddTo(itemCom);
                }
            }
        }
    }

    /// <summary>
    /// Stops the play timer and removes delegates held by objects that outlive the HUD. Removing
    /// itemChangedCb is harmless if it was never added, because C# ignores removing a delegate that
    /// is absent.
    /// </summary>
    protected override void OnDeinit()
    {
        base.OnDeinit();
        levelFinishedCom.Dispose();
        GameManager.Instance.itemManager.itemChangedCb -= OnItemChanged;
        EventBus.UnsubscribeEvent<Player>(EventType.OnPlayerInited, OnPlayerInited);
        EventBus.UnsubscribeEvent<Role, RoleDamegeEventArgs>(EventType.OnRoleDamaged, OnRoleDamaged);
    }

    /// <summary>
    /// Called when an item count changes. Each skill not already in loadedIds whose unlock item is
    /// id, and whose cost count is covered, is loaded into the next empty slot and shown with a
    /// pop-in.
    /// </summary>
    void OnItemChanged(int id, int count)
    {
        DynamicAttackSkill[] skills = GameManager.Instance.propsManager.ElementConfig.GetSkills<DynamicAttackSkill>();
        for (int i = 0; i < skills.Length; i++)
        {
            DynamicAttackSkill skill = skills[i];
            int index = Array.FindIndex(loadedIds, l => l == skill.id);
            if (index == -1)
            {
                if (skills[i].unlockCost.itemId == id && count >= skills[i].unlockCost.count)
                {
                    // Child k of ui.skills uses element slot ELEMENT_SLOT_INDEXS[k - 1], the same
                    // mapping as in OnPlayerInited.
                    int slot = CustomVars.Instance.ELEMENT_SLOT_INDEXS[emptySlot - 1];
                    GameManager.Instance.propsManager.LoadSkill(slot, skill.id);
                    loadedIds[emptySlot] = skill.id;
                    Transform skilltf = ui.skills.GetChild(emptySlot);
                    skill.RefreshSkillAffects();
                    Image icon = skilltf.Find("SignIcon").GetComponent<Image>();
                    icon.sprite = skill.sprite;
                    skilltf.gameObject.SetActive(true);
                    DOTween.useSafeMode = true;
                    skilltf.localScale = Vector3.zero;
                    skilltf.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
                    // Advances to the next child. Once the index reaches the child count, every
                    // slot is filled, so the handler unsubscribes and stops looping.
                    emptySlot++;
                    if (emptySlot == ui.skills.childCount)
                    {
                        GameManager.Instance.itemManager.itemChangedCb -= OnItemChanged;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Index of the next skill child to fill. It is set by OnPlayerInited and advanced by
    /// OnItemChanged.
    /// </summary>
    int emptySlot;
    /// <summary>
    /// Skill id shown by each child of ui.skills, with 0 meaning empty. The cooldown loop skips
    /// empty entries.
    /// </summary>
    int[] loadedIds;

    /// <summary>
    /// Sets up the skill bar for the new player. Child 0 always gets DEFAULT_SKILLS[1]. Children 1
    /// and up read their loaded skill from the element slots, and empty ones are hidden.
    /// </summary>
    void OnPlayerInited(Player player)
    {
        emptySlot = 0;
        loadedIds = new int[ui.skills.childCount];
        loadedIds[0] = CustomVars.Instance.DEFAULT_SKILLS[1];
        // Walking from the last child down leaves emptySlot at the lowest empty child. For
        // example, with four children where 1 and 3 are empty, emptySlot ends at 1. If none are
        // empty it stays 0, and item changes are not watched.
        for (int i = ui.skills.childCount - 1; i > 0; i--)
        {
            Transform skilltf = ui.skills.GetChild(i);
            int slot = CustomVars.Instance.ELEMENT_SLOT_INDEXS[i - 1];
            loadedIds[i] = GameManager.Instance.propsManager.GetSkillLoaded(slot);
            if (loadedIds[i] == 0)
            {
                skilltf.gameObject.SetActive(false);
                emptySlot = i;
            }
            else
            {
                DynamicAttackSkill skillData = GameManager.Instance.propsManager.ElementConfig.GetSkillData<DynamicAttackSkill>(loadedIds[i]);
                skillData.RefreshSkillAffects();
                Image icon = skilltf.Find("SignIcon").GetComponent<Image>();
                icon.sprite = skillData.sprite;
            }
        }
        if (emptySlot > 0)
        {
            GameManager.Instance.itemManager.itemChangedCb += OnItemChanged;
        }

        // Each frame, updates the cooldown overlay of every loaded skill. With cd 8 and 2 seconds
        // left, the mask fill is 1 - 2/8 = 0.75. Text uses the ceiling, so 1.3 seconds shows "2";
        // zero time left hides both.
        Observable.EveryUpdate().Subscribe(l =>
        {
            for (int i = 0; i < ui.skills.childCount; i++)
            {
                if (loadedIds[i] == 0)
                {
                    continue;
                }

                float time = player.GetSkillReaminCd(loadedIds[i]);
                Transform skilltf = ui.skills.GetChild(i);
                Image mask = skilltf.Find("Mask").GetComponent<Image>();
                Text cdText = skilltf.Find("Text").GetComponent<Text>();
                if (Mathf.Approximately(0, time))
                {
                    cdText.gameObject.SetActive(false);
                    mask.gameObject.SetActive(false);
                }
                else
                {
                    AttackSkill cdSkill = player.GetSkill(loadedIds[i]);
                    mask.fillAmount = 1 - time / cdSkill.cd;
                    cdText.text = Mathf.CeilToInt(time).ToString();
                    cdText.gameObject.SetActive(true);
                    mask.gameObject.SetActive(true);
                }
            }
        }).AddTo(ui);

        // Relive confirm checks the diamond cost and deducts it by adding the negative value.
        // Cancel ends the run through ReliveCallback(false).
        ui.reliveLayer.diamond.text = "X" + CustomVars.Instance.RELIVE_COST_DIAMOND;
        ui.reliveLayer.confirm.onClick.AddListener(() =>
        {
            AssetPair cost = new AssetPair(AssetType.DIAMOND, CustomVars.Instance.RELIVE_COST_DIAMOND);
            if (CustomExtends.CheckCost(cost))
            {
                GameManager.Instance.itemManager.AddAsset(cost.type, -cost.value);
				ReliveCallback(true);
            }
            else
            {
                UIMgr.LoadUI<TipsUI>().ShowTips("钻石不足,无法逃离死神的镰刀.");
            }
        });
        ui.reliveLayer.cancel.onClick.AddListener(() =>
        {
			ReliveCallback(false);
        });
    }

    /// <summary>
    /// Pausing sets the global time scale to 0. Every exit from the pause layer sets it back to 1,
    /// or the next scene would stay frozen.
    /// </summary>
    private void OnClickPauseBtn()
    {
        Time.timeScale = 0;
        ui.pauseLayer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reports leaving the level and stores it as LastLevel before clearing scene data and
    /// returning to the level screen.
    /// </summary>
    void OnClickBackBtn()
    {
        GameManager.Instance.platformGateway.SendEvent("leveluse", SceneDataMgr.Current.name, "cancel");
        GameManager.Instance.propsManager.LastLevel = levelIndex;
        Time.timeScale = 1;
        SceneDataMgr.Clear();
        UIModuleMgr.DestroyUIModule<BattleUIModule>();
        UIMgr.LoadUI<LevelScreen>();
    }

    void OnClickGoOnBtn()
    {
        Time.timeScale = 1;
        ui.pauseLayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts the level: it shows a loading screen and re-inits the scene one frame later, so the
    /// loading screen gets a frame to appear first. Tying the timer to the loading screen drops the
    /// restart if that screen goes away first.
    /// </summary>
    void OnClickRebootBtn()
    {
        Time.timeScale = 1;
        SceneDataMgr.Clear();
        var loading = UIMgr.LoadUI<LoadingScreen>();
        loading.ShowTips();
        Observable.TimerFrame(1).Subscribe(_ =>
        {
            SceneDataMgr.Init(SceneDataMgr.Current.id);
            UIMgr.UnloadUI<LoadingScreen>();
        }).AddTo(loading);
        UIModuleMgr.DestroyUIModule<BattleUIModule>();
    }

    void OnClickSettingBtn()
    {
    }

    /// <summary>
    /// Routes damage events by role type. Roles that are neither Monster nor Player are ignored.
    /// </summary>
    void OnRoleDamaged(Role role, RoleDamegeEventArgs args)
    {
        if (role is Monster)
        {
            OnMonsterDamaged(role, args);
        }
        else if (role is Player)
        {
            OnPlayerDamaged(role, args);
        }
    }

    /// <summary>
    /// A hit within comboLimitTime of the previous one adds to the combo; otherwise it restarts at
    /// 1. Hits at 10.0 and 11.5 give 2, and a third hit at 14.0 gives 1. A reported hpPercent of 0
    /// counts as a kill.
    /// </summary>
    void OnMonsterDamaged(Role role, RoleDamegeEventArgs args)
    {
        if ((comboTimestamp + comboLimitTime) > Time.time)
        {
            comboCount++;
        }
        else
        {
            comboCount = 1;
        }

        ShowCombo(comboCount);
        comboTimestamp = Time.time;

        if (args.hpPercent == 0)
        {
            killCount++;
        }
    }

    /// <summary>
    /// Restarts the hit effect from the start even if it is mid-play, and resets the combo so the
    /// next monster hit starts a new one at 1.
    /// </summary>
    void OnPlayerDamaged(Role role, RoleDamegeEventArgs args)
    {
        ui.playerHitEffect.Stop();
        ui.playerHitEffect.Play(ui.playerHitEffect.clip.name);

        hitCount++;
        comboCount = 0;
    }

    /// <summary>
    /// Stopping first makes a quick follow-up hit replay the combo animation from its start.
    /// </summary>
    void ShowCombo(int value)
    {
        Animation anim = ui.comboIcon.GetComponent<Animation>();
        if (anim.isPlaying)
        {
            anim.Stop();
        }
        anim.Play("Combo");

        ui.comboText.text = value.ToString();
    }

    void ShowDamageText(GameObject text, int value, Vector3 point)
    {
        text.transform.SetParent(ui.damageLayer);
        text.GetComponent<DamageText>().SetValue(value);
        text.transform.localPosition = point;
    }


    /// <summary>
    /// On a clear, it stops the timer, unlocks the scene, awards the scene's experience and opens
    /// the results screen. On a death, it opens the relive layer and counts the death.
    /// </summary>
    void OnLevelComplete(bool complete)
    {
        if (complete)
        {
            levelFinishedCom.Dispose();
            SceneDataMgr.Current.Unlocked = true;
            GameManager.Instance.propsManager.AddPlayerExperience(SceneDataMgr.Current.exp);
            // The results screen is given expCount plus the scene's exp on a clear. On a declined
            // relive it gets expCount alone.
            var info = new ClearingInfo(complete, ui.level.text, completeTime, deadCount, killCount, useItemCount, GetRoomNum(), collectAssets[(int)AssetType.COIN], expCount + SceneDataMgr.Current.exp);
            UIMgr.LoadUI<ClearingUI>(ui.transform, info);
        }
        else
        {
            ui.reliveLayer.gameObject.SetActive(true);
            ui.reliveLayer.Show(20, ReliveCallback);
            deadCount++;
        }
    }

    /// <summary>
    /// Reached from the relive buttons, and from the relive layer through the callback given to
    /// Show. Success restores time, refills the HP bar and tells the game to revive the player.
    /// Failure ends the run with a results screen.
    /// </summary>
    private void ReliveCallback(bool succ)
    {
        ui.reliveLayer.StopTime();
        ui.reliveLayer.gameObject.SetActive(false);
        if (succ)
        {
            Time.timeScale = 1;
            ui.playerHpBar.fillAmount = 1;
            GameMessageBroker.Publish(GameEventType.PlayerRelive);
        }
        else
        {
            levelFinishedCom.Dispose();
            ClearingInfo info = new ClearingInfo(false, ui.level.text, completeTime, deadCount, killCount, useItemCount, GetRoomNum(), collectAssets[(int)AssetType.COIN], expCount);
            UIMgr.LoadUI<ClearingUI>(ui.transform, info);
        }
    }

    /// <summary>
    /// Marks the player's current box, then redraws every grid cell against the player's array
    /// position.
    /// </summary>
    public void RefreshMap(GameScene gameScene, SceneConfig sceneConfig)
    {
        UpdateBox(gameScene, sceneConfig, SceneDataMgr.curPlayerMapPos);
        ScenePos playArrayPos = SceneDataMgr.curPlayerMapPos.ToArrayIndex();
        for (int i = 0; i < ui.MiniMapUi.mapBoxs.Length; i++)
        {
            ScenePos pos = SceneDataMgr.GetIndex(sceneConfig, i);
            var box = ui.MiniMapUi.mapBoxs[pos.y, pos.x];
            if (box != null)
            {
                ui.MiniMapUi.RefreshBox(box, playArrayPos);
            }
        }
    }

    /// <summary>
    /// Moves the "you are here" marker onto the current box at 0.7 scale, drawn above its siblings.
    /// It reveals the box and its neighbours and stores the room's exit shape. The end box keeps
    /// its EndPos status instead of becoming Show. A position outside the grid, or on a cell with
    /// no box, changes nothing.
    /// </summary>
    void UpdateBox(GameScene gameScene, SceneConfig sceneConfig, ScenePos pos)
    {
        ScenePos endPos = sceneConfig.endPos.ToArrayIndex();
        ScenePos curpos = pos.ToArrayIndex();

        MapBox mapbox = GetMiniMapBox(curpos);
        if (mapbox == null)
        {
            return;
        }
        ui.MiniMapUi.thisPos.position = mapbox.img.transform.position;
        ui.MiniMapUi.thisPos.SetAsLastSibling();
        ui.MiniMapUi.thisPos.gameObject.SetActive(true);
        ui.MiniMapUi.thisPos.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

        if (endPos != curpos)
        {
            mapbox.Status = MapBoxStatus.Show;
        }
        GetAroundMapBox(mapbox);
        MapBoxInfo mapboxinfo = GetMapBoxShow(gameScene);
        mapbox.MapBoxInfo = mapboxinfo;
    }

    /// <summary>
    /// Builds the box shape from the room's four exits, where a zero vector means no exit on that
    /// side. The number of exits picks the sprite and the open sides pick the Z rotation. With
    /// exits up and left, for example, the corner sprite 1 is rotated -90. No exits leaves a
    /// default MapBoxInfo.
    /// </summary>
    MapBoxInfo GetMapBoxShow(GameScene gameScene)
    {
        Vector2 upPos = gameScene.upPos;
        Vector2 downPos = gameScene.downPos;
        Vector2 leftPos = gameScene.leftPos;
        Vector2 rightPos = gameScene.rightPos;
        Vector2[] posarray = new Vector2[] { upPos, downPos, leftPos, rightPos };
        MapBoxInfo curmapbox = new MapBoxInfo();

        int count = 0;
        Vector2 v = Vector2.zero;
        for (int i = 0; i < posarray.Length; i++)
        {
            if (posarray[i] != v)
            {
                count++;
            }
        }
        switch (count)
        {
            case 1:
                curmapbox.spriteIndex = 0;
                if (upPos != v)
                {
                    curmapbox.EulerAnglesZ = 90;
                }
                else if (downPos != v)
                {
                    curmapbox.EulerAnglesZ = -90;
                }
                else if (leftPos != v)
                {
                    curmapbox.EulerAnglesZ = -180;
                }
                else
                {
                    curmapbox.EulerAnglesZ = 0;
                }
                break;
            case 2:
                if (leftPos != v && rightPos != v)
                {
                    curmapbox.EulerAnglesZ = 0;
                    curmapbox.spriteIndex = 2;
                }
                else if (upPos != v && downPos != v)
                {
                    curmapbox.EulerAnglesZ = 90;
                    curmapbox.spriteIndex = 2;
                }
                else if (leftPos != v && downPos != v)
                {
                    curmapbox.EulerAnglesZ = 0;
                    curmapbox.spriteIndex = 1;
                }
                else if (leftPos != v && upPos != v)
                {
                    curmapbox.EulerAnglesZ = -90;
                    curmapbox.spriteIndex = 1;
                }
                else if (rightPos != v && downPos != v)
                {
                    curmapbox.EulerAnglesZ = 90;
                    curmapbox.spriteIndex = 1;
                }
                else if (rightPos != v && upPos != v)
                {
                    curmapbox.EulerAnglesZ = 180;
                    curmapbox.spriteIndex = 1;
                }
                break;
            // With three exits, the rotation follows the missing side: no up gives 0, no down 180,
            // no left 90, no right -90.
            case 3:
                if (leftPos != v && rightPos != v && downPos != v)
                {
                    curmapbox.EulerAnglesZ = 0;
                }
                if (leftPos != v && rightPos != v && upPos != v)
                {
                    curmapbox.EulerAnglesZ = 180;
                }
                if (rightPos != v && downPos != v && upPos != v)
                {
                    curmapbox.EulerAnglesZ = 90;
                }
                if (leftPos != v && downPos != v && upPos != v)
                {
                    curmapbox.EulerAnglesZ = -90;
                }
                curmapbox.spriteIndex = 6;
                break;
            case 4:
                curmapbox.EulerAnglesZ = 0;
                curmapbox.spriteIndex = 4;
                break;
            default:
                break;
        }
        return curmapbox;
    }

    /// <summary>
    /// Moves the four orthogonal neighbours from Hide to Unknown, so they show as unexplored.
    /// Neighbours outside the grid come back null and are skipped.
    /// </summary>
    MapBox[] GetAroundMapBox(MapBox box)
    {
        ScenePos pos = box.pos;
        ScenePos toppos = new ScenePos() { y = pos.y - 1, x = pos.x };
        ScenePos downpos = new ScenePos() { y = pos.y + 1, x = pos.x };
        ScenePos leftpos = new ScenePos() { y = pos.y, x = pos.x - 1 };
        ScenePos rightpos = new ScenePos() { y = pos.y, x = pos.x + 1 };
        MapBox topBox = GetMiniMapBox(toppos);
        MapBox downBox = GetMiniMapBox(downpos);
        MapBox leftBox = GetMiniMapBox(leftpos);
        MapBox rightBox = GetMiniMapBox(rightpos);
        MapBox[] aroundBox = new MapBox[] { topBox, downBox, leftBox, rightBox };
        for (int i = 0; i < aroundBox.Length; i++)
        {
            if (aroundBox[i] != null)
            {
                if (aroundBox[i].Status == MapBoxStatus.Hide)
                {
                    aroundBox[i].Status = MapBoxStatus.Unknown;
                }
            }
        }
        return aroundBox;
    }

    /// <summary>
    /// Any exception, such as an index outside the grid, gives null, so callers can probe
    /// neighbours freely.
    /// </summary>
    MapBox GetMiniMapBox(ScenePos scenePos)
    {

        try
        {
            return ui.MiniMapUi.mapBoxs[scenePos.y, scenePos.x];
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Counts every created box except those marked Unknown. It returns 0 before InitMiniMap has
    /// built the grid.
    /// </summary>
    public int GetRoomNum()
    {
        int result = 0;
        if (ui.MiniMapUi.mapBoxs == null)
        {
            return result;
        }

        foreach (MapBox box in ui.MiniMapUi.mapBoxs)
        {
            if (box != null && box.Status != MapBoxStatus.Unknown)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the minimap grid, indexed [y, x], from the scene config. Cells with an empty map name
    /// get no box and stay null. The background height grows 40 per row, so 3 rows give 61 + 120 =
    /// 181.
    /// </summary>
    public void InitMiniMap(SceneConfig sceneConfig)
    {
        ui.MiniMapUi.mapBoxs = new MapBox[sceneConfig.boxPos.y, sceneConfig.boxPos.x];
        ui.MiniMapUi.tips.text = sceneConfig.name;
        ui.MiniMapUi.bg.sizeDelta = new Vector2(238, 61 + sceneConfig.boxPos.y * 40);
        ScenePos endPos = sceneConfig.endPos.ToArrayIndex();
        for (int i = 0; i < sceneConfig.mapName.Length; i++)
        {
            ScenePos pos = SceneDataMgr.GetIndex(sceneConfig, i);
            string mapName = sceneConfig.mapName[pos.y, pos.x];
            if (string.IsNullOrEmpty(mapName))
            {
                continue;
            }
            var box = ui.MiniMapUi.mapBoxs[pos.y, pos.x] = new MapBox();
            box.pos = pos;
            if (pos.Equals(endPos))
            {
                box.Status = MapBoxStatus.EndPos;
            }
            else
            {
                box.Status = MapBoxStatus.Hide;
            }
            box.Init(ui.MiniMapUi.boxParent);
        }
    }
}

/// <summary>
/// Snapshot of a finished run handed to ClearingUI, built either on a clear or on a declined
/// relive.
/// </summary>
public struct ClearingInfo
{
    public bool complete;
    public string name;
    public int completeTime;
    public int deadCount;
    public int killCount;
    public int useItemCount;
    public int foundRoomCount;
    public int coinCount;
    public int expCount;

    public ClearingInfo(bool complete, string name, int completeTime, int deadCount, int killCount, int useItemCount, int foundRoomCount, int coinCount, int expCount)
    {
        this.complete = complete;
        this.name = name;
        this.completeTime = completeTime;
        this.deadCount = deadCount;
        this.killCount = killCount;
        this.useItemCount = useItemCount;
        this.foundRoomCount = foundRoomCount;
        this.coinCount = coinCount;
        this.expCount = expCount;
    }
}
