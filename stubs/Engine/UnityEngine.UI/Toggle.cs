// Plain stand-in of UnityEngine.UI.Toggle and ToggleGroup (uGUI): a click flips isOn; a group keeps one toggle on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); }
            set { m_OnValueChanged = value; }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup)
        {
            var oldGroup = m_Group;
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
            if (newGroup != null && IsActive())
                newGroup.RegisterToggle(this);
            // When called from OnEnable, newGroup equals the stored group, so an enabled toggle
            // that is on does not switch the others off, while Unity's OnEnable does notify the
            // group.
            if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
                newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// eventData is ignored, so any pointer button flips the toggle, while Unity's Toggle
        /// reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in m_Toggles.ToArray())
            {
                if (other != toggle)
                    other.isOn = false;
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }
}
