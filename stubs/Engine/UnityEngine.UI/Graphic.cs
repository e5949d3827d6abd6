// Plain stand-in of UnityEngine.UI.Graphic and MaskableGraphic (uGUI): colour, material and raycast target of a UI element.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                    s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultUI;
            }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// This stub has only a setter, so the value cannot be read back, while Unity's
        /// Graphic.raycastTarget also has a getter.
        /// </summary>
        public virtual bool raycastTarget
        {
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }
}
