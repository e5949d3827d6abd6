/*
 * Scales a RectTransform evenly so that it fits its parent's rect. It blends the width ratio and
 * the height ratio by matchWidthOrHeight. The scale is recomputed on enable and every frame, even
 * in edit mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform)), ExecuteInEditMode]
public class ContentScaleFitter : UIBehaviour
{
    RectTransform m_RectTrans;
    [Range(0f, 1f)]
    [SerializeField]
    protected float m_MatchWidthOrHeight;
    DrivenRectTransformTracker m_Tracker;

    public float matchWidthOrHeight
    {
        get { return m_MatchWidthOrHeight; }
        set { m_MatchWidthOrHeight = value; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_RectTrans = GetComponent<RectTransform>();
        Handle();
        m_Tracker.Clear();
        // Registering Scale as driven locks it against manual edits while this component is
        // enabled.
        m_Tracker.Add(this, m_RectTrans, DrivenTransformProperties.Scale);
    }

    protected override void OnDisable()
    {
        // Disabling puts the object back to its unscaled size.
        SetScaleFactor(1f);
        base.OnDisable();
    }

    protected virtual void Update()
    {
        Handle();
    }

    protected virtual void Handle()
    {
        RectTransform parent = (RectTransform)m_RectTrans.parent;

        if (parent == null)
        {
            return;
        }

        Vector2 parentSize = parent.rect.size;
        Vector2 size = m_RectTrans.rect.size;
        // With parent 1920x1080, own size 960x720 and match 0.5, the ratios are 2 and 1.5, giving
        // 1.75; match 0 uses the width ratio only and 1 the height ratio only.
        float scaleFactor = Mathf.Lerp(parentSize.x / size.x, parentSize.y / size.y, m_MatchWidthOrHeight);
        SetScaleFactor(scaleFactor);
    }

    protected void SetScaleFactor(float scaleFactor)
    {
        float lastScale = m_RectTrans.localScale.x;
        // Only the x scale is compared, since all three axes are always set together.
        if (scaleFactor == lastScale)
        {
            return;
        }
        m_RectTrans.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
    }
}
