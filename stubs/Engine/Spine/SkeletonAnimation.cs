// Plain stand-in of spine-unity's skeleton components (Spine): SkeletonDataAsset, SkeletonRenderer/SkeletonAnimation advancing their AnimationState each Update, the inspector attributes and the modules the game names; nothing is drawn.
using System;
using System.IO;
using UnityEngine;

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animatedSkeletonComponent);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;
        Skeleton Skeleton { get; }
    }

    /// <summary>
    /// Holds the skeleton JSON text (Spine's export shape, see SkeletonJson; Unity holds it in a
    /// TextAsset, here a string, which a bundle may write inline as a JSON object). No JSON, or one
    /// without bones, gives a placeholder SkeletonData that names whatever is asked of it.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public string skeletonJSON;
        public float scale = 0.01f;
        SkeletonData skeletonData;
        AnimationStateData stateData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null) return skeletonData;
            if (!string.IsNullOrWhiteSpace(skeletonJSON))
                skeletonData = new SkeletonJson { Scale = scale }.ReadSkeletonData(new StringReader(skeletonJSON));
            // When the JSON is empty, this stub ignores quiet and builds placeholder data.
            // spine-unity instead logs an error unless quiet is set, and returns null.
            if (skeletonData == null || skeletonData.Bones.Count == 0)
                skeletonData = new SkeletonData(true);
            skeletonData.Name = name;
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            // Unlike spine-unity, this stub copies no default or per-pair mix durations into the
            // new state data.
            if (stateData == null) stateData = new AnimationStateData(GetSkeletonData(false));
            return stateData;
        }

        // A missing asset plays a placeholder skeleton of its own.
        internal static AnimationStateData StateDataOf(SkeletonDataAsset asset)
        {
            return asset != null ? asset.GetAnimationStateData() : new AnimationStateData(new SkeletonData(true));
        }
    }

    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        [NonSerialized] public bool valid;
        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] internal AnimationStateData stateData;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake() { Initialize(false); }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            // spine-unity returns with valid still false when the asset is missing or its data
            // fails to load. Here a placeholder takes over, so valid ends true.
            stateData = SkeletonDataAsset.StateDataOf(skeletonDataAsset);
            skeleton = new Skeleton(stateData.SkeletonData);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            // Spine gives the renderer its atlas material; here a blank one stands in for it.
            var meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer != null && meshRenderer.sharedMaterial == null)
                meshRenderer.sharedMaterial = new Material(Shader.Find("Spine/Skeleton")) { name = stateData.SkeletonData.Name + "_Material" };
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        [NonSerialized] public Spine.AnimationState state;
        public event UpdateBonesDelegate UpdateLocal, UpdateWorld, UpdateComplete;
        [SerializeField] string _animationName;
        public bool loop;
        public float timeScale = 1;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) AnimationState.ClearTrack(0);
                else AnimationState.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new Spine.AnimationState(stateData);
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
                Update(0);
            }
        }

        public void Update() { Update(Time.deltaTime); }

        public void Update(float deltaTime)
        {
            if (valid) Step(this, skeleton, state, deltaTime * timeScale, UpdateLocal, UpdateWorld, UpdateComplete);
        }

        internal static void Step(ISkeletonAnimation self, Skeleton skeleton, Spine.AnimationState state, float deltaTime,
            UpdateBonesDelegate updateLocal, UpdateBonesDelegate updateWorld, UpdateBonesDelegate updateComplete)
        {
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
            if (updateLocal != null) updateLocal(self);
            skeleton.UpdateWorldTransform();
            if (updateWorld != null)
            {
                updateWorld(self);
                skeleton.UpdateWorldTransform();
            }
            if (updateComplete != null) updateComplete(self);
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.A = color.a;
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
        }
    }

    public abstract class SpineAttributeBase : PropertyAttribute
    {
        public string dataField = "";
        public string startsWith = "";

        protected SpineAttributeBase(string startsWith, string dataField)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
        }
    }

    public class SpineSlot : SpineAttributeBase
    {
        public bool containsBoundingBoxes;

        public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false) : base(startsWith, dataField)
        {
            this.containsBoundingBoxes = containsBoundingBoxes;
        }
    }

    public class SpineSkin : SpineAttributeBase
    {
        public SpineSkin(string startsWith = "", string dataField = "") : base(startsWith, dataField) { }
    }
}

namespace Spine.Unity.Modules
{
    public class SkeletonGhost : MonoBehaviour
    {
        /// <summary>
        /// The flag is only stored here. spine-unity's SkeletonGhost draws fading copies of the
        /// skeleton while it is set.
        /// </summary>
        public bool ghostingEnabled = true;
    }

    public class SkeletonRenderSeparator : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
    }
}
