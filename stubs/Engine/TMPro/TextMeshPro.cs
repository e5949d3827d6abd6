// Plain stand-in of TextMesh Pro's text components (TextMeshPro): the 3D TextMeshPro and the uGUI TextMeshProUGUI, each holding its text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected Color m_fontColor = Color.white;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public virtual Color color
        {
            get { return m_fontColor; }
            set { m_fontColor = value; }
        }
    }

    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
