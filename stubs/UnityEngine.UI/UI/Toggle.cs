// Stand-in for Unity's UnityEngine.UI.Toggle: headless. isOn raises onValueChanged when it changes; in a
// ToggleGroup, switching one on switches the others off, and the last one stays on unless the group allows
// switching off. A click of the pointer flips it while it is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private ToggleGroup m_Group;

        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (m_Group != null && m_IsOn && IsActive())
                {
                    m_Group.NotifyToggleOn(this);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null && m_IsOn)
            {
                m_Group.NotifyToggleOn(this);
            }
        }

        internal void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            bool grouped = m_Group != null && m_Group.IsActive() && IsActive();
            if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this))
            {
                return;
            }
            m_IsOn = value;
            if (value && grouped)
            {
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
