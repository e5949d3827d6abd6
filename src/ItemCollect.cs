/*
 * Spawns dropped items into the game scene and decides how each one is collected. The drop id
 * picks the kind: below 100 is one coin object labelled with the count, below 2000 is one buff
 * potion per count, and anything higher is one item per count. Each object first flies along a
 * parabola to a random landing point kept inside the nav area, and gets its trigger subscriptions
 * only after landing, so it cannot be collected mid-flight. Coins report through OnPickUpAsset,
 * potions apply a buff, and items either open the equipment panel or go into the inventory.
 */
using DG.Tweening;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public static class ItemCollect {
    public static void DoDrop(DropInfo info, Vector3 pos)
    {
        var item = GameManager.Instance.itemManager.GetItemEntity(info.dropId);
        // A missing entity is created with count 0 so its Item data (prefab, sprite, buffId) can
        // be read; this grants nothing.
        if (item == null)
        {
            item = GameManager.Instance.itemManager.AddItem(info.dropId, 0);
        }

        Debug.Log($"掉落物品: {info.dropId}  {info.count}");

        //金币类
        if (info.dropId < 100)
        {
            // A coin drop spawns one object whatever the count; the count appears only in its text
            // and in the pickup message.
            var go = GameObject.Instantiate(item.Item.prefab, SceneDataMgr.GameScene.transform);
            go.transform.position = pos;
            DoDropAni(go, pos, () => 
            {
                // Disposing these ends both pickup and timeout, so whichever comes first runs and
                // the other never does.
                CompositeDisposable disposables = new CompositeDisposable();
                go.transform.OnTriggerEnter2DAsObservable().Subscribe(other => 
                {
                    if (other.tag == TagMgr.Player)
                    {
                        // Parenting to the player at zero local position makes the coin follow the
                        // player during its fly-up and spin.
                        go.transform.SetParent(other.transform);
                        go.transform.localPosition = Vector3.zero;
                        DOTween.useSafeMode = true;
                        var countText = go.GetComponentInChildren<TMPro.TextMeshPro>();
                        countText.text = $"+{info.count}";
                        var shadow = go.transform.Find("shadow");
                        if (shadow != null)
                        {
                            shadow.gameObject.SetActive(false);
                        }
                        go.transform.DOLocalMoveY(CustomVars.Instance.COIN_LOCAL_FLY_DIS, CustomVars.Instance.COIN_LOCAL_FLY_TIME).OnComplete(() => 
                        {
                            DOTween.useSafeMode = true;
                            countText.transform.SetParent(go.transform.parent);
                            UnityEngine.Object.Destroy(countText.gameObject, CustomVars.Instance.COIN_ROTATE_TIME);
                            // Spins on Y by speed times time degrees, so 720 and 0.5 s give one
                            // full turn. FastBeyond360 keeps turns past 360 instead of taking the
                            // shortest path.
                            go.transform.DORotate(
                                new Vector3(0, CustomVars.Instance.COIN_ROTATE_SPEED * CustomVars.Instance.COIN_ROTATE_TIME, 0),
                                CustomVars.Instance.COIN_ROTATE_TIME, RotateMode.FastBeyond360).OnComplete(() =>
                            {
                                // Coins are not added to itemManager here; the pickup is reported
                                // through the Pickuped message.
                                OnPickUpAsset(item, info.count, go.transform.position);
                                UnityEngine.Object.Destroy(go);
                            });
                        });
                        disposables.Dispose();
                    }
                }).AddTo(disposables).AddTo(go);

                // A coin left untouched is collected automatically after COIN_STAY_TIME seconds
                // and reported from where it rests.
                Observable.Timer(TimeSpan.FromSeconds(CustomVars.Instance.COIN_STAY_TIME)).Subscribe(l =>
                {
                    OnPickUpAsset(item, info.count, go.transform.position);
                    UnityEngine.Object.Destroy(go);    
                    disposables.Dispose();            
                }).AddTo(disposables).AddTo(go);

            });
        }
        //buff药水类
        else if (info.dropId < 2000)
        {
            // A count of 0 or less spawns nothing, here and in the item branch.
            for (int i = 0; i < info.count; i++)
            {
                var go = GameObject.Instantiate(item.Item.prefab, SceneDataMgr.GameScene.transform);
                go.transform.position = pos;
                var sp = go.GetComponent<SpriteRenderer>();
                if (sp != null)
                {
                    sp.sprite = item.Item.sprite;
                }
                DoDropAni(go, pos, () =>
                {
                    go.transform.OnTriggerEnter2DAsObservable().Subscribe(other =>
                    {
                        if (other.tag == TagMgr.Player)
                        {
                            // Needs a BattleObject on the touching collider's object or one of its
                            // parents. The buff id comes from the item data, not from dropId.
                            other.GetComponentInParent<BattleObject>().AddBuff(item.Item.buffId);
                            UnityEngine.Object.Destroy(go);
                        }
                    }).AddTo(go);
                });
            }
        }
        //道具类
        else
        {
            for (int i = 0; i < info.count; i++)
            {
                var go = GameObject.Instantiate(item.Item.prefab, SceneDataMgr.GameScene.transform);
                go.transform.position = pos;
                var sp = go.GetComponent<SpriteRenderer>();
                if (sp != null)
                {
                    sp.sprite = item.Item.sprite;
                }
                DoDropAni(go, pos, () =>
                {
                    CompositeDisposable disposables = new CompositeDisposable();
                    go.transform.OnTriggerEnter2DAsObservable().Subscribe(other =>
                    {
                        if (other.tag == TagMgr.Player)
                        {         
                            //处理装备
                            var itemdata = GameManager.Instance.config.GetItemData(info.dropId);
                            // Equipment is not collected on touch. The object and its
                            // subscriptions stay, so the panel reopens on each re-entry; the panel
                            // receives the object and its data as a tuple.
                            if (itemdata is EquipData)
                            {
                                UIMgr.LoadUI<EquipShowUI>(UIModuleMgr.GetModule<BattleUIModule>().ui.transform, new UniRx.Tuple<GameObject,EquipData>(go, itemdata as EquipData));

                            }
                            //处理物品
                            else
                            {
                                // Other items add one unit each, since one object was spawned per
                                // count.
                                GameManager.Instance.itemManager.AddItem(info.dropId, 1);
                                UnityEngine.Object.Destroy(go);
                                disposables.Dispose();
                            }
                        }
                    }).AddTo(disposables).AddTo(go);
                    //退出碰撞范围
                    go.transform.OnTriggerExit2DAsObservable().Subscribe(other =>
                    {
                        // Leaving the trigger unloads the equipment panel. This subscription is
                        // tied only to the object, not to disposables, so it lasts until the
                        // object is destroyed.
                        if (other.tag == TagMgr.Player)
                        {
                            //装备
                            UIMgr.UnloadUI<EquipShowUI>();
                        }
                    }).AddTo(go);
                });
            }
        }
    }

    static void OnPickUpAsset(ItemEntity item, int count, Vector3 pos)
    {
        Camera cam = Camera.main;
        // Viewport coordinates run from 0 to 1 across the screen; PickupInfo keeps only x and y
        // and drops the depth.
        var viewportPos = cam.WorldToViewportPoint(pos);
        GameMessageBroker.Publish(GameEventType.Pickuped, new PickupInfo(item, count, viewportPos));
    }

    static void OnPickupBuff(GameObject target, int buffId)
    {
    }

    static void OnPickupItem(int dropId, int count)
    {
    }

    static void DoDropAni(GameObject go, Vector3 pos, TweenCallback action)
    {
        //出生点
        Vector3 startPos = pos;
        startPos.y += 0.5f;
        startPos.z += 0.5f;
        // Starts 0.5 higher than pos in both y and z, as a local position under the game scene
        // transform that the caller parented it to.
        go.transform.localPosition = startPos;
        //目标点
        Vector3 landingPos = GetPosByPolygon(pos);
        // The landing z copies y, so depth follows the height on screen.
        landingPos.z = landingPos.y;

        //抛物线运动
        CompositeDisposable disposables = new CompositeDisposable();
        var moveStep = MotionHelper.ParabolicMove(go.transform, landingPos, new ParabolaMotionArgs(0.5f, 0.5f));
        Observable.EveryUpdate().Subscribe(_ =>
        {
            // The step function advances the arc by the frame time and returns true on landing.
            // The shadow is then shown, the callback runs once, and disposing stops further steps.
            // AddTo(go) ends the subscription early if the object is destroyed mid-flight.
            if (moveStep(Time.deltaTime))
            {
                var shadow = go.transform.Find("shadow");
                if (shadow != null)
                {
                    shadow.gameObject.SetActive(true);
                }

                action();
                disposables.Dispose();
            }
        }).AddTo(disposables).AddTo(go);
    }

    static Vector3 GetPosByPolygon(Vector3 pos)
    {
        Vector3 scope = CustomVars.Instance.COIN_DROP_SCOPE;
        // Random.Range(scope.y, 0) lands below pos when COIN_DROP_SCOPE.y is negative.
        Vector3 dropPos = new Vector3(pos.x + UnityEngine.Random.Range(-scope.x, scope.x), 
                                    pos.y + UnityEngine.Random.Range(scope.y, 0), 
                                    pos.z);
        PolyNav2D polyNav = PolyNav2D.current;
        //判断目标点是否在掉落区域内
        if (polyNav != null && !polyNav.PointIsValid(dropPos))
        {
            // A point outside the nav polygon is pulled to an edge point between pos and the
            // rolled point; with no PolyNav2D the roll is used as is. For example, pos (0,0) with
            // scope (1,-0.5) rolls x in -1..1 and y in -0.5..0.
            dropPos = polyNav.GetCloserEdgePoint(pos, dropPos);
        }
        return dropPos;
    }
}

/// <summary>
/// Payload of the Pickuped message: the item, the amount and the viewport position.
/// </summary>
public struct PickupInfo
{
    public ItemEntity ie;
    public int count;
    public Vector2 position;

    public PickupInfo(ItemEntity item, int count, Vector2 position)
    {
        ie = item;
        this.count = count;
        this.position = position;
    }
}

/// <summary>
/// Serializable pair of id and amount read by DoDrop; the id range selects the kind of drop.
/// </summary>
[Serializable]
public struct DropInfo
{
	public int dropId;
    public int count;

    public DropInfo(int dropId, int count)
    {
        this.dropId = dropId;
        this.count = count;
    }
}
