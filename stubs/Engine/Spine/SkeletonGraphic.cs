// Plain stand-in of spine-unity's SkeletonGraphic (Spine): a uGUI graphic playing a skeleton's AnimationState each Update; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool unscaledTime;
        protected Skeleton skeleton;
        protected Spine.AnimationState state;

        public event UpdateBonesDelegate UpdateLocal, UpdateWorld, UpdateComplete;

        public Skeleton Skeleton { get { return skeleton; } }
        public Spine.AnimationState AnimationState { get { return state; } }
        public bool IsValid { get { return skeleton != null; } }

        protected override void Awake()
        {
            base.Awake();
            if (!IsValid) Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            // When no asset is set, spine-unity returns without building a skeleton, so IsValid
            // stays false. Here a placeholder skeleton is built, and IsValid turns true.
            var stateData = SkeletonDataAsset.StateDataOf(skeletonDataAsset);
            skeleton = new Skeleton(stateData.SkeletonData);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            state = new Spine.AnimationState(stateData);
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
                Update(0);
            }
        }

        public virtual void Update()
        {
            if (freeze) return;
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (IsValid) SkeletonAnimation.Step(this, skeleton, state, deltaTime * timeScale, UpdateLocal, UpdateWorld, UpdateComplete);
        }
    }
}
