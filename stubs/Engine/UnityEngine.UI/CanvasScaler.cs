// Plain stand-in of UnityEngine.UI.CanvasScaler (uGUI): sets the root canvas's scale factor from the screen and a reference resolution.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        [SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;

        private Canvas m_Canvas;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Canvas = GetComponent<Canvas>();
            Handle();
        }

        protected override void OnDisable()
        {
            if (m_Canvas != null)
                m_Canvas.scaleFactor = 1f;
            base.OnDisable();
        }

        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            if (m_Canvas == null || !m_Canvas.isRootCanvas || m_Canvas.renderMode == RenderMode.WorldSpace)
                return;
            float factor = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                float logW = (float)System.Math.Log(Screen.width / m_ReferenceResolution.x, 2);
                float logH = (float)System.Math.Log(Screen.height / m_ReferenceResolution.y, 2);
                if (m_ScreenMatchMode == ScreenMatchMode.MatchWidthOrHeight)
                    factor = Mathf.Pow(2, Mathf.Lerp(logW, logH, m_MatchWidthOrHeight));
                else if (m_ScreenMatchMode == ScreenMatchMode.Expand)
                    factor = Mathf.Min(Screen.width / m_ReferenceResolution.x, Screen.height / m_ReferenceResolution.y);
                else
                    factor = Mathf.Max(Screen.width / m_ReferenceResolution.x, Screen.height / m_ReferenceResolution.y);
            }
            if (m_Canvas.scaleFactor != factor)
                m_Canvas.scaleFactor = factor;
        }
    }
}
