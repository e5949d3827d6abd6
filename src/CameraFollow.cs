/*
 * Moves an orthographic camera toward a target each frame and keeps the view inside a rectangular
 * follow area. It layers three timed effects on top: a sine shake of position, a sine sway of
 * rotation, and a zoom-in, hold and zoom-out focus. Init must run before Update, the releseFollow
 * setter or AdjustCamera, since it sets the transform, camera, target and bounds they read. While
 * a focus runs, Update only drives the zoom and skips following, shaking and swaying. The shake
 * offset is kept apart from the follow position so it never builds up across frames.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float moveSpeed = 1f;
    public float lookAheadPos = 2f;
    public float verticalOffset = 1f;

    public float focusOffset = 0.06f;

    public SpriteRenderer flashRen;

    private Transform m_Trans;
    private Camera m_Camera;
    private Transform m_target;

    private float m_OffestZ;

    private Vector2 m_Min;
    private Vector2 m_Max;

    private float m_ShakeValueX;
    private float m_ShakeValueY;
    private float m_MaxShakeValueY;
    private float m_MaxShakeValueX;
    private float m_ShakeTime;
    private float m_ShakeInterval;
    private float m_MaxShakeTime;

    private float m_RotateValue;
    private float m_MaxRotateValue;
    private float m_RotateTime;
    private float m_RotateInterval;
    private float m_MaxRotateTime;

    private float m_FocusEnterSpeed;
    private float m_FocusStayTime;
    private float m_TargetFocusSize;
    private float m_FocusStayTotalTime;
    private float m_FocusQuitSpeed;

    private bool m_FocusEnterFinished;
    private bool m_IsFocusing;

    private bool m_IsReleaseFollow;
    /// <summary>
    /// Follow position without the shake offset, exposed through position.
    /// </summary>
    private Vector3 m_Position;

    public Vector3 position
    {
        get { return m_Position; }
    }

    public bool releseFollow
    {
        get
        {
            return m_IsReleaseFollow;
        }
        set
        {
            // Releasing snaps back to the shake-free position; resuming re-adds the current shake
            // because Update subtracts it from the transform on its next pass.
            if (m_IsReleaseFollow != value)
            {
                if (value)
                {
                    m_Trans.localPosition = position;
                }
                else
                {
                    var pos = m_Trans.localPosition;
                    pos.x += m_ShakeValueX;
                    pos.y += m_ShakeValueY;
                    m_Trans.localPosition = pos;
                }

                m_IsReleaseFollow = value;
            }
        }
    }

    private void Awake()
    {
        var cam = GetComponent<Camera>();
        // Sizes the flash sprite to the visible area in world units, e.g. aspect 1.5 and size 4
        // give a scale of 12 by 8.
        Vector3 flashScale = new Vector3(cam.aspect * cam.orthographicSize * 2, cam.orthographicSize * 2,
            1);
        flashRen.transform.localScale = flashScale;
    }

    public void Init(Transform target, Camera camera, Vector2 min, Vector2 max)
    {
        m_Trans = transform;
        m_Camera = camera;
        m_target = target;
        SetFollowArea(min, max);
        // Keeps the camera's own depth; AdjustPos writes it back, so following never changes z.
        m_OffestZ = m_Trans.localPosition.z;
        m_Trans.localPosition = AdjustPos(m_target.transform.localPosition);
        m_Position = m_Trans.localPosition;
    }

    public void SetFollowArea(Vector2 min, Vector2 max)
    {
        m_Min = min;
        m_Max = max;
    }

    public void StartShake(float interval, float count, float valueX, float valueY)
    {
        m_ShakeValueX = 0.0F;
        m_ShakeValueY = 0.0F;
        m_MaxShakeValueX = valueX;
        m_MaxShakeValueY = valueY;
        m_ShakeTime = 0.0F;
        m_ShakeInterval = interval;
        // Total duration is one sine period per count, e.g. interval 0.1 and count 3 shake for 0.3
        // seconds.
        m_MaxShakeTime = interval * count;
    }

    public void StartRotate(float interval, float count, float value)
    {
        m_RotateValue = 0;
        // The value is divided by 100, so 5 gives a peak offset of 0.05 on the rotation's z
        // component.
        m_MaxRotateValue = value / 100;
        m_RotateTime = 0;
        m_RotateInterval = interval;
        m_MaxRotateTime = interval * count;
    }

    public void StartFocus(float moveSpeed, float enterSpeed, float cameraSize, float stayTime, float quitSpeed)
    {
        m_FocusEnterSpeed = enterSpeed;
        m_TargetFocusSize = cameraSize;
        m_FocusStayTime = 0;
        m_FocusStayTotalTime = stayTime;
        m_FocusQuitSpeed = quitSpeed;
        m_FocusEnterFinished = false;
        m_IsFocusing = true;
    }

    private void UpdateCameraFocus()
    {
        if (!m_FocusEnterFinished)
        {
            m_FocusEnterFinished = Mathf.Approximately(m_Camera.orthographicSize, m_TargetFocusSize);
            if (!m_FocusEnterFinished)
            {
                // Steps the size down by at most deltaTime times enterSpeed without passing the
                // target, e.g. size 3.6, target 2 and step 0.5 give 3.1.
                var sub = Mathf.Min(m_Camera.orthographicSize - m_TargetFocusSize, Time.deltaTime * m_FocusEnterSpeed);
                m_Camera.orthographicSize -= sub;
            }
            else
            {
                // Once the zoom-in ends, the target becomes 3.6, so the zoom-out phase returns
                // there.
                m_TargetFocusSize = 3.6f;
            }
        }
        else if (m_FocusStayTime < m_FocusStayTotalTime)
        {
            m_FocusStayTime += Time.deltaTime;
        }
        else
        {
            var quitFinished = Mathf.Approximately(m_Camera.orthographicSize, m_TargetFocusSize);
            if (!quitFinished)
            {
                // When the size is below the target the difference is negative, and Max keeps the
                // smaller step; subtracting it grows the size, e.g. size 2, target 3.6 and step
                // 0.5 give 2.5.
                var add = Mathf.Max(m_Camera.orthographicSize - m_TargetFocusSize, -Time.deltaTime * m_FocusQuitSpeed);
                m_Camera.orthographicSize -= add;
            }
            else
            {
                m_IsFocusing = false;
            }
        }
    }

    public void StopShake()
    {
        m_ShakeValueX = 0.0F;
        m_ShakeValueY = 0.0F;
        m_MaxShakeValueX = 0;
        m_MaxShakeValueY = 0;
        m_ShakeTime = 0f;
        m_ShakeInterval = 0f;
        m_MaxShakeTime = 0;
    }

    public void AdjustCamera()
    {
        m_Trans.localPosition = AdjustPos(m_target.transform.localPosition);
    }

    public void AdjustCamera(GameObject target)
    {
        m_target = target.transform;
        m_Trans.localPosition = AdjustPos(m_target.transform.localPosition);
    }

    private Vector3 AdjustPos(Vector3 pos)
    {
        var halfW = m_Camera.aspect*m_Camera.orthographicSize;
        var halfH = m_Camera.orthographicSize;
        // Clamps the centre so the view edges stay inside the area, e.g. min x 0, max x 20 and
        // half width 6.4 give x between 6.4 and 13.6.
        pos.x = Mathf.Clamp(pos.x, m_Min.x + halfW, m_Max.x -halfW);
        pos.y = Mathf.Clamp(pos.y, m_Min.y + halfH, m_Max.y - halfH);
        pos.z = m_OffestZ;
        return pos;
    }

    private void Update()
    {
        if (m_target == null || m_IsReleaseFollow)
            return;

        if (m_IsFocusing)
        {
            UpdateCameraFocus();
        }
        else
        {
            // Removes last frame's shake so the follow step works from the shake-free position.
            var currPos = m_Trans.localPosition;
            currPos.y -= m_ShakeValueY;
            currPos.x -= m_ShakeValueX;

            var orgPos = m_target.transform.localPosition;
            var targetPos = (Vector3)new Vector2(orgPos.x, orgPos.y + verticalOffset);
            // moveSpeed is the fraction of the remaining gap closed per frame and is not scaled by
            // deltaTime; 1 snaps to the target, and 0.25 closes a quarter of the gap.
            var newPos = currPos + (AdjustPos(targetPos) - currPos)*moveSpeed;
            m_Position = newPos;

            UpdateShake();
            newPos.y += m_ShakeValueY;
            newPos.x += m_ShakeValueX;
            m_Trans.localPosition = newPos;

            UpdateRotate();
        }
    }

    private void UpdateRotate()
    {
        if (m_MaxRotateValue == 0)
            return;

        var rotate = m_Trans.localRotation;
        // Takes off the previous sway before adding the new one, so offsets don't pile up on the z
        // component.
        rotate.z -= m_RotateValue;

        if (m_RotateTime >= m_MaxRotateTime)
        {
            m_MaxRotateValue = 0;
            m_RotateValue = 0;
            m_Trans.localRotation = Quaternion.identity;
            return;
        }

        // One full sine cycle per interval, swinging between plus and minus the peak.
        m_RotateValue = m_MaxRotateValue*Mathf.Sin(2*Mathf.PI*(m_RotateTime/m_RotateInterval));
        m_RotateTime += Time.deltaTime;
        rotate.z += m_RotateValue;
        m_Trans.localRotation = rotate;
    }

    private void UpdateShake()
    {
        if (m_MaxShakeValueY == 0 && m_MaxShakeValueX == 0)
            return;

        // Zeroing the maxima after the duration also makes later calls return early until
        // StartShake runs again.
        if (m_ShakeTime >= m_MaxShakeTime)
        {
            m_MaxShakeValueY = 0;
            m_MaxShakeValueX = 0;
            m_ShakeValueY = 0;
            m_ShakeValueX = 0;
            return;
        }

        // X and Y share one phase, so the shake moves along a fixed diagonal scaled by the two
        // maxima.
        m_ShakeValueX = m_MaxShakeValueX*Mathf.Sin(2*Mathf.PI*(m_ShakeTime/m_ShakeInterval));
        m_ShakeValueY = m_MaxShakeValueY*Mathf.Sin(2*Mathf.PI*(m_ShakeTime/m_ShakeInterval));
        m_ShakeTime += Time.deltaTime;
    }
}
