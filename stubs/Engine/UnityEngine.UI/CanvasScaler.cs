// Plain stand-in of UnityEngine.UI.CanvasScaler (uGUI): sets the root canvas's scale factor (constant pixel size).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected float m_ScaleFactor = 1f;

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

        /// <summary>
        /// Unlike uGUI's CanvasScaler, this stub has no choice of scale mode and no separate path
        /// for world-space canvases.
        /// </summary>
        protected virtual void Handle()
        {
            if (m_Canvas == null || !m_Canvas.isRootCanvas)
                return;
            if (m_Canvas.scaleFactor != m_ScaleFactor)
                m_Canvas.scaleFactor = m_ScaleFactor;
        }
    }
}
