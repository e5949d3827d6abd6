// Plain stand-in of Standard Assets' CrossPlatformInputManager (CrossPlatformInput): virtual axes and buttons as in its mobile input mode.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// A button set down reads "down" until the end of the next frame to end, "held" until set up,
    /// and "up" until the end of the next frame after that. Unknown names are registered on first use.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> s_Axes = new Dictionary<string, VirtualAxis>();
        static readonly Dictionary<string, VirtualButton> s_Buttons = new Dictionary<string, VirtualButton>();
        // Frames ended so far: a press stamped with it is "down" until the current frame ends.
        static int s_Frame;

        static CrossPlatformInputManager()
        {
            PlayerLoop.EndOfFrame += () => s_Frame++;
        }

        public static bool AxisExists(string name) { return s_Axes.ContainsKey(name); }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (s_Axes.ContainsKey(axis.name))
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else
                s_Axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            s_Axes.Remove(name);
        }

        static VirtualAxis Axis(string name)
        {
            if (!s_Axes.ContainsKey(name)) RegisterVirtualAxis(new VirtualAxis(name));
            return s_Axes[name];
        }

        static VirtualButton Button(string name)
        {
            if (!s_Buttons.ContainsKey(name)) s_Buttons.Add(name, new VirtualButton());
            return s_Buttons[name];
        }

        public static float GetAxis(string name) { return Axis(name).GetValue; }
        public static void SetAxis(string name, float value) { Axis(name).Update(value); }
        public static bool GetButton(string name) { return Button(name).GetButton; }
        public static bool GetButtonDown(string name) { return Button(name).GetButtonDown; }
        public static bool GetButtonUp(string name) { return Button(name).GetButtonUp; }
        public static void SetButtonDown(string name) { Button(name).Pressed(); }
        public static void SetButtonUp(string name) { Button(name).Released(); }

        public class VirtualAxis
        {
            float m_Value;

            public string name { get; private set; }

            public VirtualAxis(string name) { this.name = name; }

            public void Remove() { UnRegisterVirtualAxis(name); }
            public void Update(float value) { m_Value = value; }
            public float GetValue { get { return m_Value; } }
        }

        class VirtualButton
        {
            int m_LastPressedFrame = -5;
            int m_ReleasedFrame = -5;
            bool m_Pressed;

            public void Pressed()
            {
                if (m_Pressed) return;
                m_Pressed = true;
                m_LastPressedFrame = s_Frame;
            }

            public void Released()
            {
                m_Pressed = false;
                m_ReleasedFrame = s_Frame;
            }

            public bool GetButton { get { return m_Pressed; } }
            public bool GetButtonDown { get { return m_LastPressedFrame == s_Frame; } }
            public bool GetButtonUp { get { return m_ReleasedFrame == s_Frame; } }
        }
    }
}
