// Plain stand-in of UnityEngine.Canvas (uGUI): a root overlay canvas fits its RectTransform to the screen at its scale factor.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : MonoBehaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; Fit(); }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        void OnEnable()
        {
            Fit();
        }

        // An overlay root canvas spans the screen: one world unit is one screen pixel, origin at the bottom left.
        void Fit()
        {
            var rt = transform as RectTransform;
            if (rt == null || !isRootCanvas)
                return;
            rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            rt.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }
}
