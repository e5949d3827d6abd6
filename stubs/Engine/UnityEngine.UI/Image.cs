// Plain stand-in of UnityEngine.UI.Image (uGUI): a graphic showing a sprite, with a fill amount and native sizing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [Range(0, 1)] [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
        }

        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (m_Sprite == null || rt == null)
                return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = m_Sprite.rect.size;
        }
    }
}
