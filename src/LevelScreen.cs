/*
 * Runs the level map: it plays the menu music, loads AssetsPanel, and lets the chapter map be
 * dragged within clamped bounds. Each scene whose previous scene is unlocked or absent gets an
 * active level button; a click finds a route from the current point by depth-first search and
 * walks the player along it one channel at a time with tweens. When the walk ends it opens
 * LevelSelectUI for the reached point, and the details and element buttons stay hidden until that
 * window closes. Each frame, Escape asks the platform gateway to quit when hasQuit is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using Spine.Unity;
using Spine;
using DG.Tweening;


[UIModuleAttribute("mainscreen", "LevelScreen", null, UIModuleDestroyType.CloseUIAllDestroy)]
public class LevelScreen : UI
{
    public float speed = 400f;

    public SpriteAssets signIcons;

    public Button detailsBtn;

    public Button elementBtn;

    public RectTransform chapters;

    public SkeletonGraphic player;

    /// <summary>
    /// Half the screen size in canvas units; the map position is kept between this and the map size
    /// minus this.
    /// </summary>
    Vector2 halfScreen;

    /// <summary>
    /// True while a chain of walk steps is running, so a new click replaces paths without starting
    /// a second chain.
    /// </summary>
    bool startMoving;

    /// <summary>
    /// The point the player stands on, or is walking to during a step.
    /// </summary>
    UIObject.LevelPoint current;

    /// <summary>
    /// Remaining route steps, with the next one on top.
    /// </summary>
    Stack<UIObject.LevelPoint.ChannelInfo> paths;

    /// <summary>
    /// Points already visited in the current search; cleared by each FindPaths.
    /// </summary>
    HashSet<UIObject.LevelPoint> searcheds;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        GameUtils.PlayMusic("zhujiemianbeijing");
        startMoving = false;

        detailsBtn.AddListenerPlayAudio(OnClickDetails);
        elementBtn.AddListenerPlayAudio(OpenElementUI);
        InitMaps();
        InitLevels();

        Observable.EveryUpdate().
                   Subscribe(_ => {
                       var platformMgr = GameManager.Instance.platformGateway;
                       // Application.Quit runs only if the gateway's callback confirms.
                       if(platformMgr.hasQuit && Input.GetKeyDown(KeyCode.Escape))
                       {
                            platformMgr.Quit((quit) =>
                                             {
                                                 if (quit)
                                                 {
                                                     Application.Quit();
                                                 }
                                             });
                       }
                   })
                   .AddTo(gameObject);
        UIMgr.LoadUI<AssetsPanel>();
	}
	
    public override void OnDeinitView()
	{
		base.OnDeinitView();
        UIMgr.UnloadUI<AssetsPanel>();
	}

    void OpenElementUI()
    {
        UIMgr.LoadUI<ElementUI>(transform);
    }
    

    void OnClickDetails()
    {
        UIMgr.LoadUI<DetailsUI>(transform);
    }

    /// <summary>
    /// 初始化地图
    /// </summary>
    void InitMaps()
    {
        var scale = GetComponentInParent<Canvas>().GetComponent<RectTransform>().localScale;
        // For example, a 1920x1080 screen with a canvas scale of 0.5 gives a halfScreen of 1920 by
        // 1080.
        halfScreen = new Vector2(Screen.width / 2 / scale.x, Screen.height / 2 / scale.y);
        ClampChaptersPos(chapters.localPosition);
        chapters.gameObject.GetOrAddComponent<ObservableDragTrigger>()
                         .OnDragAsObservable()
                         .Subscribe(d => {
                             var destPos = chapters.localPosition + (Vector3)d.delta;
                             ClampChaptersPos(destPos);
                         }).AddTo(gameObject);

    }

    // 拖拽地图防止过界
    void ClampChaptersPos(Vector3 target)
    {
        // For example, with a map width of 4000 and halfScreen.x 960, x stays between 960 and
        // 3040.
        target.x = Mathf.Clamp(target.x, halfScreen.x, chapters.sizeDelta.x - halfScreen.x);
        target.y = Mathf.Clamp(target.y, halfScreen.y, chapters.sizeDelta.y - halfScreen.y);
        chapters.localPosition = target;
    }
    /// <summary>
    /// 初始化关卡
    /// </summary>
    void InitLevels()
    {
        searcheds = new HashSet<UIObject.LevelPoint>();
        var levels = chapters.GetComponentsInChildren<UIObject.LevelPoint>();
        var currentId = GameManager.Instance.propsManager.CurrentLevelId;
        // Id 0 means no level is recorded yet, so the player starts at the first point.
        if(currentId == 0)
        {
            current = levels[0];
        }
        else
        {
            current = Array.Find(levels, (l) =>
            {
                return l.sceneId == currentId;
            });
        }
        player.transform.localPosition = current.transform.localPosition;
        var scenes = GameManager.Instance.config.SceneConfigs;
        // Scenes and level points are paired by index, so scene i's button is level point i in
        // child order.
        for (int i = 0; i < scenes.Length; i++)
        {
            var conf = scenes[i];
            // A scene whose previous id matches no scene counts as open.
            var pre = Array.Find(scenes, (s) => { return s.id == conf.previoursId; });
            if(pre == null || pre.Unlocked)
            {
                levels[i].GetComponent<AlterableImage>().Index = 1;
                var img = levels[i].transform.GetChild(0).GetComponent<Image>();
                UIObject.LevelPoint point = levels[i];
                point.conf = conf;
                img.sprite = signIcons.sprites[(int)conf.sign];
                img.SetNativeSize();
                levels[i].GetComponent<Button>().AddListenerPlayAudio(() =>
                {
                    // A click during a walk only replaces paths; current already names the running
                    // step's end point, so the new route starts there and the chain continues on
                    // it.
                    paths = FindPaths(current, point);
                    if (!startMoving)
                    {
                        player.AnimationState.SetAnimation(0, "move", true);
                        DoPlayerMove();
                    }
                    detailsBtn.gameObject.SetActive(false);
                    elementBtn.gameObject.SetActive(false);
                });
            }
        }
    }

    void DoPlayerMove()
    {
        if (paths.Count > 0)
        {
            startMoving = true;
            var info = paths.Pop();
            // FlipX is set when the next point lies to the right of the current one.
            player.Skeleton.FlipX = info.levelPoint.transform.position.x > current.transform.position.x;
            // speed is in map units per second, so the step lasts its path's length over speed.
            player.transform.DOLocalPath(info.points, speed)
                            .SetSpeedBased()
                            .SetEase(Ease.Linear)
                            .OnComplete(DoPlayerMove);
            // current moves to the step's end as the tween starts, which a search started during
            // the step relies on.
            current = info.levelPoint;
        }
        else
        {
            startMoving = false;
            player.AnimationState.SetAnimation(0, "stand", true);
            // onClosed brings back the buttons hidden when the walk began.
            UIMgr.LoadUI<LevelSelectUI>(transform, current.conf).onClosed = OnLevelSelectClosed;
        }
    }

    void OnLevelSelectClosed()
    {
        detailsBtn.gameObject.SetActive(true);
        elementBtn.gameObject.SetActive(true);
    }
    /// <summary>
    /// 深度优先遍历获取地图关卡路径
    /// </summary>
    Stack<UIObject.LevelPoint.ChannelInfo> FindPaths(UIObject.LevelPoint src, UIObject.LevelPoint dest)
    {
        searcheds.Clear();
        // The search leaves the route in res with the last step on top.
        Stack<UIObject.LevelPoint.ChannelInfo> res = new Stack<UIObject.LevelPoint.ChannelInfo>();
        bool succ = false;
        // The default channel marks the start point, for which no step is pushed.
        TryGetPath(src, default(UIObject.LevelPoint.ChannelInfo), dest, ref res, ref succ);
        // Copying a Stack pushes its items top first, which reverses them; a route A to B to C
        // comes back with the step into B on top for DoPlayerMove to pop. If dest cannot be
        // reached, or is the start, the stack is empty and the player stays put.
        return new Stack<UIObject.LevelPoint.ChannelInfo>(res);
    }

    void TryGetPath(UIObject.LevelPoint src, UIObject.LevelPoint.ChannelInfo channel, UIObject.LevelPoint dest, ref Stack<UIObject.LevelPoint.ChannelInfo> points, ref bool succ)
    {
        // Once dest is reached, succ stops every remaining branch.
        if (succ)
        {
            return;
        }
        // Each point is expanded at most once per search, which also stops cycles.
        if (!searcheds.Contains(src))
        {
            searcheds.Add(src);
            if (channel.levelPoint != null)
            {
                // A channel's levelPoint is the point it leads to, so pushing it records the step
                // into src.
                points.Push(channel);
            }
            if (src == dest)
            {
                succ = true;
                return;
            }
            else
            {
                for (int i = 0; i < src.channelsInfo.Count; i++)
                {
                    if (succ)
                    {
                        return;
                    }
                    TryGetPath(src.channelsInfo[i].levelPoint, src.channelsInfo[i], dest, ref points, ref succ);
                }
                // The start point pushed no channel, so it has none to pop.
                if (!succ && channel.levelPoint != null)
                {
                    // Backtracking drops this step when no branch below it reached dest.
                    points.Pop();
                }
            }
        }
    }
}
