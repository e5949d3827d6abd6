/*
 * Drives a Spine skeleton for one character. It plays animations per track, moves the GameObject
 * by the root bone's keyed translation, and keeps child objects and polygon colliders following
 * bones and bounding-box attachments. Spine event and complete callbacks are queued and handed to
 * listeners only after each skeleton update. Initialize must run before Play, since it hooks the
 * skeleton callbacks and creates the root-motion updater. On every skeleton update the root bone's
 * local offset is zeroed first. Then bone followers, root motion and colliders are refreshed, and
 * the queued events are delivered last.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine.UI;
using UniRx;

public class Avatar : MonoBehaviour
{
    /// <summary>
    /// Found with GetComponent in Initialize when left unassigned.
    /// </summary>
    public SkeletonAnimation skel;
    [SerializeField]
    SkeletonGhost ghost;
    [SerializeField]
    SkeletonRenderSeparator separator;

    List<BoneFollow> bones = new List<BoneFollow>();
    List<BoundingBoxFollow> boundingBoxes = new List<BoundingBoxFollow>();
    List<Event> firedEvents = new List<Event>();

    /// <summary>
    /// Created in Initialize, so deltaPosition, Play and Stop need Initialize to have run.
    /// </summary>
    RootMotionUpdater rootMotion;
    public bool applyRootMotion = true;
    public Vector3 deltaPosition
    {
        get { return rootMotion.deltaPosition; }
    }

    Mount mount;

    /// <summary>
    /// When set, root motion hands movement to this callback instead of translating the transform;
    /// read deltaPosition inside it.
    /// </summary>
    public Action onAvatarMove;

    /// <summary>
    /// Shader of the renderer's material captured in Initialize; ChangeShader and OnDestroy put it
    /// back.
    /// </summary>
    Shader originShader;

    /// <summary>
    /// Holds ChangeShader subscriptions so OnDestroy can dispose any still running.
    /// </summary>
    CompositeDisposable disposables = new CompositeDisposable();

    public Mount Mount
    {
        get { return mount; }
        set
        {

            // The render separator is switched on only while a mount is attached.
            if (separator != null)
                separator.enabled = value != null;
            mount = value;
        }
    }

    public bool EnableGhost
    {
        get { return ghost.enabled; }
        set { ghost.enabled = value; }
    }

    public bool EnableSeparator
    {
        get { return separator.enabled; }
        set { separator.enabled = value; }
    }

    public event Action<Event> onEvent;
    public event Action onComplete;

    /// <summary>
    /// Queued animation notification. The layer/loopCount constructor marks a completion and leaves
    /// name and the arguments empty; the Spine-event constructor copies name and arguments and
    /// leaves loopCount at 0.
    /// </summary>
    public class Event
    {
        public readonly int layer;
        public readonly string name;
        public readonly string strArg;
        public readonly int intArg;
        public readonly float floatArg;
        public readonly bool isCompleteEvent;
        public readonly int loopCount;
        internal Event(int layer, int loopCount)
        {
            this.layer = layer;
            isCompleteEvent = true;
            this.loopCount = loopCount;
        }
        internal Event(int layer, Spine.Event e)
        {
            this.layer = layer;
            isCompleteEvent = false;
            name = e.Data.Name;
            strArg = e.String;
            intArg = e.Int;
            floatArg = e.Float;
        }
    }

    /// <summary>
    /// Copies one bone's skeleton-space pose onto a Transform parented to the skeleton object, so
    /// other objects can attach to the bone.
    /// </summary>
    class BoneFollow
    {
        public readonly Bone bone;
        public readonly Transform trans;

        Skeleton skeleton;


        public BoneFollow(Bone bone, Skeleton skeleton, Transform trans)
        {
            this.bone = bone;
            this.skeleton = skeleton;
            this.trans = trans;
        }

        public void Follow()
        {
            var pos = trans.localPosition;
            pos.x = bone.WorldX;
            pos.y = bone.WorldY;
            trans.localPosition = pos;
            trans.localRotation = Quaternion.Euler(0, 0, bone.WorldRotationX);
            // Y scale is negated while the skeleton is flipped on X.
            var flip = skeleton.FlipX ? -1 : 1;
            trans.localScale = new Vector3(bone.ScaleX, flip * bone.ScaleY, 1);
        }
    }

    /// <summary>
    /// Keeps a polygon collider in step with one bounding-box attachment on one slot, switching it
    /// on only while the slot shows that attachment.
    /// </summary>
    class BoundingBoxFollow
    {
        public readonly BoundingBoxAttachment attachment;
        public readonly PolygonCollider2D collider;
     
        TrackEntry track;
        float lastTime;
        AttachmentTimeline timeline;
        int slotIndex;
        Slot slot;
        public BoundingBoxFollow(BoundingBoxAttachment attachment, int slotIndex, Slot slot, PolygonCollider2D collider)
        {
            this.attachment = attachment;
            this.slotIndex = slotIndex;
            this.slot = slot;
            this.collider = collider;
        }


        public void Start(TrackEntry track)
        {
            // Looks in the new track's animation for the attachment timeline that drives this
            // slot, used by TryFixLostFrame.
            this.track = track;
            timeline = null;
            var anim = track.Animation;
            foreach (var tl in anim.Timelines)
            {
                if (tl.GetType() != typeof(AttachmentTimeline))
                    continue;

                var attachmentTimeline = (AttachmentTimeline)tl;
                if (attachmentTimeline.SlotIndex == slotIndex)
                {
                    timeline = attachmentTimeline;
                    lastTime = 0;
                    break;
                }
            }
        }

        public void Stop()
        {
            timeline = null;
        }

        public void Follow()
        {
            // The collider is live only while the slot's current attachment is this exact bounding
            // box.
            if (slot.Attachment != attachment)
            {
                collider.enabled = false;
            }
            else
            {
                collider.enabled = true;
            }
 
            TryFixLostFrame();
        }


        // 对于变长动画中，骨骼绑定点渲染区域生成可能滞后一帧

        public void TryFixLostFrame()
        {
            // Handles an attachment shown and hidden again between two updates. It finds the key
            // at or before the current time, then walks back over keys later than the previous
            // update's time. If any of them set this attachment, the collider is enabled for this
            // frame. Example: keys at 0, 0.1 and 0.2 naming none, hitBox and none, previous time
            // 0.05, now 0.25. The search gives index 2; key 1 at 0.1 lies after 0.05 and names
            // hitBox, so the collider is enabled.
            if (timeline == null)
                return;

            if (slot.Attachment != attachment)
            {
                float animLen = track.Animation.Duration;
                if (animLen == 0)
                    return;

                // Both times are wrapped into one loop so looping tracks compare within the same
                // cycle.
                float animTime = track.Time % animLen;
                float preTime = lastTime % animLen;

                // 获得帧索引
                int index;
                var frames = timeline.Frames;
                if (animTime < frames[0])
                    index = -1;
                else if (animTime >= frames[frames.Length - 1])
                    index = frames.Length - 1;
                else
                    index = Avatar.BinarySearch(frames, animTime, 1) - 1;



                // 遍历前一帧定位最近的透明帧

                // 回溯前一帧
                int prev_idx = index - 1;
                while (prev_idx >= 0)
                {
                    // 上一个帧检测到了透明区域，则当前追帧成功
                    if (frames[prev_idx] <= preTime)
                        break;

                    // 当前追帧失败
                    if (timeline.AttachmentNames[prev_idx] == attachment.Name)
                    {
                        collider.enabled = true;
                        break;
                    }

                    --prev_idx;

                }

            }

            // Saved on every pass, including when the attachment is showing, so the next backward
            // walk starts from this update.
            lastTime = track.Time;
        }
    }

    /// <summary>
    /// Turns the root bone's keyed translation on the layer-0 track into per-update position
    /// deltas, applied to the transform or handed to a callback.
    /// </summary>
    class RootMotionUpdater
    {
        Skeleton skeleton;
        Transform transform;
        Bone rootBone;
        /// <summary>
        /// Index of the root bone, matched against each translate timeline's BoneIndex in Start.
        /// </summary>
        int rootBoneIndex = -1;
        TrackEntry track;
        TranslateTimeline transTimeline;
        float lastTime;
        int lastLoopCount;
        Vector2 lastPos;
        /// <summary>
        /// Root displacement over one whole loop (last key minus first), added when the track
        /// wraps.
        /// </summary>
        Vector2 fullDelta;
        public Vector2 deltaPosition;

        public RootMotionUpdater(Avatar avatar, Transform trans)
        {
            skeleton = avatar.skel.skeleton;
            transform = trans;
            rootBone = skeleton.RootBone;
            rootBoneIndex = skeleton.FindBoneIndex(rootBone.Data.Name);
        }

        /// <summary>
        /// Finds the translate timeline that targets the root bone and resets the baselines to time
        /// 0 of the new track.
        /// </summary>
        public void Start(TrackEntry track)
        {
            this.track = track;
            var anim = track.Animation;
            foreach (var tl in anim.Timelines)
            {
                if (tl.GetType() != typeof(TranslateTimeline))
                    continue;

                var translateTimeline = (TranslateTimeline)tl;
                if (translateTimeline.BoneIndex == rootBoneIndex)
                {
                    transTimeline = translateTimeline;
                    lastTime = 0;
                    lastLoopCount = 0;
                    lastPos = GetXYAtTime(transTimeline, 0);
                    fullDelta = GetXYAtTime(transTimeline, track.Animation.Duration) - lastPos;

                    deltaPosition = Vector2.zero;

                    break;
                }
            }
        }

        public void Stop()
        {
            track = null;
            transTimeline = null;
        }

        public void ResetRootBoneMotion()
        {
            // Called at the UpdateLocal stage so the skeleton draws in place; the translation is
            // carried by the GameObject instead.
            rootBone.X = rootBone.Y = 0;
        }

        public void ApplyMotion(bool apply, Action customMove)
        {
            // With no root translation, only a custom mover is invoked, with a zero delta.
            if (transTimeline == null)
            {
                if (customMove != null)
                {
                    deltaPosition = Vector2.zero;
                    customMove();
                }

                return;
            }

            // No time advance means no delta, which also stops the final ApplyMotion in Stop from
            // double-counting a frame already applied.
            if (track.Time == lastTime)
                return;

            float animLen = track.Animation.Duration;
            if (animLen == 0)
                return;



            // Example: duration 1 and time 2.3 give loopCount 2 and a sample at 0.3.
            int loopCount = Mathf.FloorToInt(track.Time / animLen);


            var pos = GetXYAtTime(transTimeline, track.Time - (loopCount * animLen));
            // A custom mover takes precedence over apply; it reads deltaPosition and moves the
            // object itself.
            if (customMove != null)
            {
                deltaPosition = CalcDelta(pos, loopCount);
                customMove();
            }
            else if (apply)
            {
                deltaPosition = CalcDelta(pos, loopCount);
                transform.Translate(deltaPosition.x, deltaPosition.y, 0);
            }

            // Baselines advance even when nothing moved, so motion skipped while apply is false is
            // dropped, not saved up.
            lastTime = track.Time;
            lastLoopCount = loopCount;
            lastPos = pos;
        }


        /// <summary>
        /// Example: x goes from 0 to 10 over one second. The last sample was at 0.9 (x 9); now time
        /// is 1.1, loop 1, local 0.1 (x 1). The delta is 1 - 9 + 10 = 2. One full loop is added
        /// whenever the count differs, whatever the difference.
        /// </summary>
        Vector2 CalcDelta(Vector2 pos, int loopCount)
        {
            var delta = pos - lastPos;
            if (lastLoopCount != loopCount)
                delta += fullDelta;

            // The X delta is mirrored when the skeleton is flipped (faces right).
            if (skeleton.FlipX)
                delta.x = -delta.x;
            return delta;
        }

        // 当前动画控制
        // 改进自Spine.TranslateTimeline：对于高DPI分辨率下，浮点数运算下的相等判断条件失效的问题
        Vector2 GetXYAtTime(TranslateTimeline timeline, float time)
        {
            // Reads the keyed x/y straight from the frames, without setup-pose or alpha mixing.
            // Before the first key it gives zero, and after the last key it gives the last key's
            // values.
            var frames = timeline.Frames;
            float x, y;
            if (time < frames[0])
            {
                x = 0;
                y = 0;
                return new Vector2(x, y);
            }

            if (time >= frames[frames.Length - TranslateTimeline.ENTRIES])
            { // Last key.
                x = frames[frames.Length + TranslateTimeline.PREV_X];
                y = frames[frames.Length + TranslateTimeline.PREV_Y];
                return new Vector2(x, y);
            }

            // Interpolate between the previous frame and the current frame.
            int frameIndex = Avatar.BinarySearch(frames, time, TranslateTimeline.ENTRIES);
            float prevX = frames[frameIndex + TranslateTimeline.PREV_X];
            float prevY = frames[frameIndex + TranslateTimeline.PREV_Y];
            float frameTime = frames[frameIndex];
            // The second argument is the fraction elapsed from the previous key. With keys at 0
            // and 0.5 and time 0.2, it is 1 - (0.2 - 0.5)/(0 - 0.5) = 0.4.
            float percent = timeline.GetCurvePercent(frameIndex / TranslateTimeline.ENTRIES - 1, 1 - (time - frameTime) / (frames[frameIndex + TranslateTimeline.PREV_TIME] - frameTime));
            x = prevX + (frames[frameIndex + TranslateTimeline.X] - prevX) * percent;
            y = prevY + (frames[frameIndex + TranslateTimeline.Y] - prevY) * percent;

            return new Vector2(x, y);
        }
    }

    /// <summary>
    /// Plays on track 0, the only track that drives root motion and bounding-box colliders.
    /// </summary>
    public void Play(string name, bool loop, bool ignoreSame = true)
    {
        Play(0, name, loop, ignoreSame);
    }

    public void Stop()
    {
        Stop(0);
    }

    /// <summary>
    /// Starts an animation on a track. If the same name and loop flag are already playing and
    /// ignoreSame is set, it returns at once. An unknown name falls back to "stand". Any current
    /// entry is stopped first, so its leftover motion is applied and its queued events are dropped.
    /// A mount with the same animation plays it too.
    /// </summary>
    public void Play(int layer, string name, bool loop, bool ignoreSame = true)
    {
        var cur = skel.state.GetCurrent(layer);
        if (ignoreSame && cur != null && loop == cur.Loop && name == cur.Animation.Name)
            return;

        if (!AnimationExist(skel, name))
        {
            Debug.LogWarning("avatar " + base.name + " has an unexist animation: " + name + ", please fix it, temporary use default animation 'stand' instead it.");
            name = "stand";
        }

        if (skel.state.GetCurrent(layer) != null)
            Stop(layer);
        // 如果有坐骑，坐骑皮肤跟随原有的动作
        if (mount != null && AnimationExist(mount.avatar.skel, name))
            mount.avatar.Play(layer, name, loop);
        skel.state.SetAnimation(layer, name, loop);

        if (layer == 0)
        {
            // The new entry is fetched after SetAnimation so root motion and colliders track the
            // entry actually playing.
            cur = skel.state.GetCurrent(layer);

            rootMotion.Start(cur);
            for (int i = 0, imax = boundingBoxes.Count; i < imax; ++i)
                boundingBoxes[i].Start(cur);
        }

    }

    /// <summary>
    /// On track 0, applies the motion still owed up to the current time before root motion and
    /// colliders detach from the track.
    /// </summary>
    public void Stop(int layer)
    {
        if (layer == 0)
        {
            rootMotion.ApplyMotion(applyRootMotion, onAvatarMove);
            rootMotion.Stop();
            for (int i = 0, imax = boundingBoxes.Count; i < imax; ++i)
                boundingBoxes[i].Stop();
        }

        skel.state.ClearTrack(layer);
        // Events already queued for this track are discarded, not delivered.
        ClearLayerEvents(layer);
    }

    /// <summary>
    /// Swaps every material to shader each frame, then restores the original shader once
    /// frameInterval ticks have passed, and removes its own subscription.
    /// </summary>
    public void ChangeShader(int frameInterval, Shader shader)
    {
        // Frames from IntervalFrame count from 0. With frameInterval 3, frames 0, 1 and 2 use the
        // given shader, and frame 3 restores originShader and drops the subscription.
        MeshRenderer mesh = skel.GetComponent<MeshRenderer>();
        IDisposable subscription = null;
        subscription = Observable.IntervalFrame(1).Subscribe(frame =>
        {
            if (frame == frameInterval)
            {
                foreach (var material in mesh.materials)
                {
                    material.shader = originShader;
                }
                disposables.Remove(subscription);
            }
            else
            {
                // 更换Shader
                foreach (var material in mesh.materials)
                {
                    material.shader = shader;
                }
            }
        }).AddTo(disposables);
    }

    void OnDestroy()
    {
        MeshRenderer mesh = skel.GetComponent<MeshRenderer>();
        foreach (var material in mesh.materials)
        {
            material.shader = originShader;
        }
        disposables.Dispose();
    }

    //去除没有被处理的event
    void ClearLayerEvents(int layer)
    {
        // Entries are set to null rather than removed, so the list keeps its length and order. A
        // FireEvents loop in progress, for example one whose handler calls Stop, then neither
        // skips nor repeats entries.
        if (firedEvents.Count == 0) return;

        for (int i = 0, count = firedEvents.Count; i < count; ++i)
        {
            var firedEvent = firedEvents[i];
            if (firedEvent == null) continue;
            if (firedEvent.layer == layer)
                firedEvents[i] = null;
        }
    }

    /// <summary>
    /// Count is read on every pass, so events queued by handlers during delivery go out in the same
    /// call. onComplete follows onEvent only for completions on track 0.
    /// </summary>
    void FireEvents()
    {
        if (firedEvents.Count == 0) return;

        for (int i = 0; i < firedEvents.Count; ++i)
        {
            var firedEvent = firedEvents[i];
            if (firedEvent == null) continue;

            if (onEvent != null)
                onEvent(firedEvent);

            if (firedEvent.layer == 0 && firedEvent.isCompleteEvent)
            {
                if (onComplete != null)
                    onComplete();
            }
        }

        firedEvents.Clear();
    }

    // AnimationState.Event
    void OnAniEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Queued rather than raised, so listeners run after bones, motion and colliders are
        // updated in OnSkelUpdateComplete.
        firedEvents.Add(new Event(trackIndex, e));
    }

    // AnimationState.Complete
    void OnAniComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        var track = state.GetCurrent(trackIndex);
        // A finished one-shot on track 0 settles its last motion and detaches root motion and
        // colliders; looping tracks keep them running.
        if (trackIndex == 0 && !track.Loop)
        {
            rootMotion.ApplyMotion(applyRootMotion, onAvatarMove);
            rootMotion.Stop();
            for (int i = 0, imax = boundingBoxes.Count; i < imax; ++i)
                boundingBoxes[i].Stop();
        }

        firedEvents.Add(new Event(trackIndex, loopCount));
    }

    void OnSkelUpdateLocal(ISkeletonAnimation skelAnim)
    {
        rootMotion.ResetRootBoneMotion();
    }

    void OnSkelUpdateComplete(ISkeletonAnimation skelAnim)
    {
        // Bone followers go first, because bounding-box colliders are parented under them.
        for (int i = 0, imax = bones.Count; i < imax; ++i)
            bones[i].Follow();

        rootMotion.ApplyMotion(applyRootMotion, onAvatarMove);

        for (int i = 0, imax = boundingBoxes.Count; i < imax; ++i)
            boundingBoxes[i].Follow();

        // Events go last so handlers see the pose, position and colliders of this update.
        FireEvents();
    }

    public FaceDirection faceDirection
    {
        // The skeletons face left unflipped, so FlipX is true when facing RIGHT.
        get { return skel.Skeleton.FlipX ? FaceDirection.RIGHT : FaceDirection.LEFT; }
        set { skel.Skeleton.FlipX = value == FaceDirection.RIGHT; }
    }

    public string skin
    {
        get { return skel.Skeleton.Skin.Name; }
        set { skel.Skeleton.SetSkin(value); }
    }

    public float timeScale
    {
        get
        {
            return skel.state.TimeScale;
        }

        set
        {
            skel.state.TimeScale = value;
        }
    }

    public bool hide
    {
        get
        {
            // True when the skeleton's Renderer is disabled; the setter toggles the same
            // component.
            return !skel.GetComponent<Renderer>().enabled;
        }
        set
        {
            skel.GetComponent<Renderer>().enabled = !value;
        }
    }

    public TrackEntry current
    {
        get
        {
            return skel.AnimationState.GetCurrent(0);
        }
    }

    /// <summary>
    /// active avatar bones and collider
    /// </summary>
    public bool autoInitialize;
    bool isInitialize;

    void Awake()
    {
        if (autoInitialize)
            Initialize();
    }

    [NonSerialized]
    public Collider2D bodyBox;
    [NonSerialized]
    public Collider2D attackBox;

    [NonSerialized]
    public GameObject roleFeetBox;
    [NonSerialized]
    public GameObject roleJumpFeetBox;

    /// <summary>
    /// 初始化的时候执行，动作初始化和Avatar默认播放之前
    /// </summary>
    public void Initialize()
    {
        // Runs once per instance; later calls return at once.
        if (isInitialize)
            return;
        isInitialize = true;

        if (skel == null)
        {
            skel = GetComponent<SkeletonAnimation>();
        }
        // Captured before any ChangeShader call so the shader it restores is the starting one.
        originShader = skel.GetComponent<MeshRenderer>().material.shader;

        skel.Initialize(false);
        skel.state.Complete += OnAniComplete;
        skel.state.Event += OnAniEvent;
        skel.UpdateLocal += OnSkelUpdateLocal;
        skel.UpdateComplete += OnSkelUpdateComplete;

        // Must exist before any Play or skeleton update, since both call into it.
        rootMotion = new RootMotionUpdater(this, transform);

        // Each box comes from a slot and attachment with the same name and is null when the
        // skeleton lacks either.
        bodyBox = GetOrCreateBoundingBox("hitBox", "hitBox");
        attackBox = GetOrCreateBoundingBox("attackBox", "attackBox");
        if (attackBox != null)
        {
            attackBox.isTrigger = true;
            attackBox.gameObject.layer = LayersMgr.AttackLayer;
        }
        if (bodyBox != null)
        {
            bodyBox.isTrigger = true;
        }
    }

    /// <summary>
    /// 初始化脚部碰撞盒子
    /// </summary>
    public void InitRoleFeetBox(Transform parent)
    {
        // Every call creates two new zero-offset trigger boxes, 0.1 by 0.01, under parent, on
        // separate feet layers; earlier boxes are not reused.
        roleFeetBox = new GameObject("roleFeetBox");
        BoxCollider2D boxCollider2D = roleFeetBox.AddComponent<BoxCollider2D>();
        boxCollider2D.isTrigger = true;
        roleFeetBox.layer = LayersMgr.RoleFeetLayer;
        boxCollider2D.size = new Vector2(0.1f, 0.01f);
        boxCollider2D.transform.SetParent(parent, false);
        boxCollider2D.transform.localPosition = Vector3.zero;

        roleJumpFeetBox = new GameObject("RoleJumpFeet");
        BoxCollider2D jumpFeetBox = roleJumpFeetBox.AddComponent<BoxCollider2D>();
        jumpFeetBox.isTrigger = true;
        roleJumpFeetBox.layer = LayersMgr.RoleJumpFeetLayer;
        jumpFeetBox.size = new Vector2(0.1f, 0.01f);
        jumpFeetBox.transform.SetParent(parent, false);
        jumpFeetBox.transform.localPosition = Vector3.zero;
    }

    public void SetHitBoxLayer(int layer, string tagName = null)
    {
        if (bodyBox != null)
        {
            bodyBox.gameObject.layer = layer;
            // The tag is changed only when a non-empty name is given.
            if (!string.IsNullOrEmpty(tagName))
                bodyBox.tag = tagName;
        }
    }

    public void ScaleAttackBox(Vector3 scale)
    {
        attackBox.transform.localScale = scale;
    }

    public void ChangeSkinPart(EquipType type, string suitId)
    {
        GameUtils.ChangeSkinSlot(type, skel.Skeleton, suitId);
    }

    /// <summary>
    /// 获取骨骼位置
    /// </summary>
    public Vector3 GetBonePosition(string boneName)
    {
        Bone bone = null;
        // An empty or unknown name returns the object's own position. The bone offset is added
        // without the transform's rotation or scale.
        if (!string.IsNullOrEmpty(boneName)) bone = skel.skeleton.FindBone(boneName);
        if (bone == null)
            return transform.position;
        else
            return transform.position + new Vector3(bone.WorldX, bone.WorldY, 0);
    }

    public Transform GetOrCreateBone(string boneName)
    {
        Bone bone = skel.skeleton.FindBone(boneName);
        if (bone == null)
            return null;

        // One follower per bone; repeated requests return the existing Transform.
        for (int i = 0; i < bones.Count; ++i)
        {
            if (bones[i].bone == bone)
                return bones[i].trans;
        }

        GameObject follower = new GameObject(boneName);
        follower.transform.parent = skel.transform;

        bones.Add(new BoneFollow(bone, skel.skeleton, follower.transform));
        return follower.transform;
    }

    public PolygonCollider2D GetOrCreateBoundingBox(string slotName, string attachmentName)
    {
        int slotIndex = skel.skeleton.FindSlotIndex(slotName);
        if (slotIndex == -1)
            return null;

        // Null when the attachment is missing or is not a bounding box.
        var attachment = skel.skeleton.GetAttachment(slotIndex, attachmentName) as BoundingBoxAttachment;
        if (attachment == null)
            return null;

        // One collider per attachment; repeated requests return the existing one.
        for (int i = 0; i < boundingBoxes.Count; ++i)
        {
            if (boundingBoxes[i].attachment == attachment)
                return boundingBoxes[i].collider;
        }


        GameObject box = new GameObject(attachmentName);

        var slot = skel.skeleton.Slots.Items[slotIndex];
        var trans = GetOrCreateBone(slot.Bone.Data.Name);
        // Parented under the bone follower so the polygon moves with its bone.
        box.transform.SetParent(trans, false);
        var collider = SkeletonUtility.AddBoundingBoxAsComponent(attachment, box, false);
        // Starts disabled; BoundingBoxFollow.Follow enables it while the slot shows this
        // attachment.
        collider.enabled = false;
        boundingBoxes.Add(new BoundingBoxFollow(attachment, slotIndex, slot, collider));

        return collider;
    }

    public static bool AnimationExist(SkeletonAnimation skeletonAnimation, string animationName)
    {
        return skeletonAnimation.AnimationState.Data.SkeletonData.FindAnimation(animationName) != null;
    }

    public bool AnimationExist(string animationName)
    {
        return AnimationExist(skel, animationName);
    }

    #region Utils


    /// <summary>
    /// Over a frame array of step-sized entries, returns the offset of the first entry whose time
    /// is later than target. Example: keys at 0, 0.5 and 1 with step 3 and target 0.3 give 3. With
    /// step 1 and keys 0, 0.1, 0.2, 0.3, target 0.15 gives 2. With exactly two entries it returns
    /// step at once.
    /// </summary>
    internal static int BinarySearch(float[] values, float target, int step)
    {
        int low = 0;
        int high = values.Length / step - 2;
        if (high == 0) return step;
        int current = (int)((uint)high >> 1);
        while (true)
        {
            if (values[(current + 1) * step] <= target)
                low = current + 1;
            else
                high = current;

            if (low == high) return (low + 1) * step;
            current = (int)((uint)(low + high) >> 1);
        }
    }
    #endregion
}
