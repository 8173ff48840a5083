// Stand-in for Unity: UnityEngine.EventSystems.EventSystem (the current system and the selected object).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Enabled = new List<EventSystem>();
        private GameObject _selected;

        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject => _selected;

        protected override void OnEnable()
        {
            Enabled.Add(this);
            current = this;
        }

        protected override void OnDisable()
        {
            Enabled.Remove(this);
            if (current == this) current = Enabled.Count > 0 ? Enabled[Enabled.Count - 1] : null;
        }

        /// <summary>Selects an object (null clears the selection); the previous one gets OnDeselect.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == _selected) return;
            GameObject previous = _selected;
            _selected = selected;
            if (previous == null) return;
            var data = new BaseEventData(this);
            // Unity also sends OnSelect to the new selection and skips disabled handlers; this
            // stub does neither.
            foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>()) handler.OnDeselect(data);
        }
    }
}
