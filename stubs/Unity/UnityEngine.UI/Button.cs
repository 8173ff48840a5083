// Stand-in for Unity: UnityEngine.UI.Button (onClick, raised by a pointer click when active and interactable).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsUsable) return;
            m_OnClick.Invoke();
        }
    }
}
