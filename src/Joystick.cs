/*
 * Drives a virtual joystick that feeds CrossPlatformInputManager's Horizontal and Vertical axes.
 * Enabling registers fresh axes, replacing any already registered under those names, and disabling
 * removes them. A press moves bg under the pointer, clamped inside this rect; dragging then sends
 * the unit direction from bg to the pointer while the knob follows, held within bg's radius.
 * Releasing restores both start positions and zeroes the axes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// Half of bg's width times the canvas scaler's scale, in screen units; set in Start.
    /// </summary>
    int radius;
    /// <summary>
    /// This rect's size in screen units, used to keep bg inside the touch area.
    /// </summary>
    Vector2 realSize;

    public Transform bg;
    public Transform circle;

    /// <summary>
    /// Start positions of bg and the knob, restored on release.
    /// </summary>
    Vector2 m_StartPos;
    Vector2 m_JoyStart;
    private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
    private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;   // Reference to the joystick in the cross platform input
                                                                           // Use this for initialization
    void Start()
    {
        var ratio = GetComponentInParent<CanvasScaler>().transform.localScale.x;
        m_StartPos = bg.position;
        m_JoyStart = circle.localPosition;
        radius = (int)(bg.GetComponent<RectTransform>().sizeDelta.x / 2 * ratio);
        realSize = GetComponent<RectTransform>().sizeDelta * ratio;

    }

    void OnEnable()
    {
        CreateVirtualAxes();
    }
    void OnDisable()
    {
        // remove the joysticks from the cross platform input
        m_HorizontalVirtualAxis.Remove();
        m_VerticalVirtualAxis.Remove();
    }
    private void UpdateVirtualAxes(Vector2 value)
    {
        m_HorizontalVirtualAxis.Update(value.x);
        m_VerticalVirtualAxis.Update(value.y);
    }
    private void CreateVirtualAxes()
    {
        // create new axes based on axes to use
        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis("Horizontal");
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis("Vertical");

        // if the axis exist then delete them
        if (CrossPlatformInputManager.AxisExists("Horizontal"))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis("Horizontal");
        }
        if (CrossPlatformInputManager.AxisExists("Vertical"))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis("Vertical");
        }
        // register new axes
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    void ChangeColorAlpha(float val)
    {
        var items = GetComponentsInChildren<Image>();
        // The loop starts at 1, so the first Image found keeps its alpha.
        for (int i = 1; i < items.Length; i++)
        {
            var color = items[i].color;
            color.a = val;
            items[i].color = color;
        }
    }

    // 鼠标抬起是重置摇杆
    public void OnPointerUp(PointerEventData data)
    {
        ChangeColorAlpha(0.7f);
        circle.localPosition = m_JoyStart;
        bg.position = m_StartPos;
        UpdateVirtualAxes(Vector2.zero);
    }

    // 鼠标按下
    public void OnPointerDown(PointerEventData data)
    {
        ChangeColorAlpha(1.0f);
        var pos = data.position;
        // For example, radius 50 and width 400 keep x between 50 and 350, so the whole background
        // stays inside the area.
        pos.x = Mathf.Max(radius, Mathf.Min(realSize.x - radius, pos.x));
        pos.y = Mathf.Max(radius, Mathf.Min(realSize.y - radius, pos.y));
        bg.position = pos;
        UpdateJoystick(data);
    }

    // 鼠标拖动处理
    public void OnDrag(PointerEventData data)
    {
        UpdateJoystick(data);
    }

    void UpdateJoystick(PointerEventData data)
    {
        Vector3 pos = data.position;
        Vector3 dir = pos - bg.position;
        // The axes get a unit direction, so the output does not grow with drag distance.
        UpdateVirtualAxes(dir.normalized);
        float distance = Vector2.Distance(pos, bg.position);
        // Beyond the radius the knob sits on the line toward the pointer at radius distance from
        // bg; with radius 50 and the pointer 100 away, it lands halfway.
        Vector3 realPos = distance > radius ? bg.position - radius / distance * -dir : pos;
        circle.position = realPos;
    }
} 
