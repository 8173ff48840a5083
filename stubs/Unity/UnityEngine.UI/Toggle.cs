// Stand-in for Unity: UnityEngine.UI.Toggle (isOn with onValueChanged, group membership, click toggles).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged;

        /// <summary>Setting a different value raises onValueChanged; in a group, turning on turns the others off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.Unregister(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled) JoinGroup();
            }
        }

        private bool InActiveGroup => m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled;

        internal void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            // A group that doesn't allow switching off keeps its last toggle on.
            if (!value && InActiveGroup && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
            m_IsOn = value;
            if (value && InActiveGroup) m_Group.TurnOthersOff(this, notify);
            if (notify) m_OnValueChanged.Invoke(m_IsOn);
        }

        private void JoinGroup()
        {
            m_Group.Register(this);
            if (m_IsOn && InActiveGroup) m_Group.TurnOthersOff(this, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) JoinGroup();
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.Unregister(this);
            base.OnDisable();
        }

        /// <summary>
        /// Any pointer button flips the toggle here; Unity's Toggle ignores clicks other than the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsUsable) return;
            isOn = !isOn;
        }
    }
}
