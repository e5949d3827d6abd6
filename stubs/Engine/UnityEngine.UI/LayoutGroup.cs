// Plain stand-in of the uGUI layout groups (uGUI): holders of spacing whose minimum height sums their active children.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public virtual float minHeight
        {
            get { return 0f; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>
        /// This sums the heights of the active children plus the gaps between them, so 30 and 50
        /// with spacing 10 give 90; Unity instead uses the children's minimum sizes plus padding.
        /// </summary>
        public override float minHeight
        {
            get
            {
                float total = 0f;
                int count = 0;
                foreach (Transform child in transform)
                {
                    var rt = child as RectTransform;
                    if (rt == null || !child.gameObject.activeInHierarchy)
                        continue;
                    total += rt.sizeDelta.y;
                    count++;
                }
                return count > 0 ? total + m_Spacing * (count - 1) : 0f;
            }
        }
    }
}
