// Stand-in for Unity: UnityEngine.UI.Selectable (interactable flag, target graphic, selection, automatic up/down navigation).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IDeselectHandler
    {
        private static readonly List<Selectable> Active = new List<Selectable>();

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                // A selectable that stops being interactable loses the selection, as in Unity.
                EventSystem system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject) system.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// The graphic the selectable tints. Unset, it is the object's own Graphic, as when the component is added in the
        /// editor; an object with none gets an Image, the graphic a scene's selectable always carries.
        /// </summary>
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null && gameObject != null)
                {
                    m_TargetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
                }
                return m_TargetGraphic;
            }
            set => m_TargetGraphic = value;
        }

        internal bool IsUsable => isActiveAndEnabled && m_Interactable;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Active.Contains(this)) Active.Add(this);
        }

        protected override void OnDisable()
        {
            Active.Remove(this);
            EventSystem system = EventSystem.current;
            if (system != null && system.currentSelectedGameObject == gameObject) system.SetSelectedGameObject(null);
            base.OnDisable();
        }

        /// <summary>Makes this the current event system's selected object.</summary>
        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null) return;
            system.SetSelectedGameObject(gameObject);
        }

        /// <summary>Nothing is drawn: this is where Unity drops the selected highlight.</summary>
        public virtual void OnDeselect(BaseEventData eventData) { }

        public Selectable FindSelectableOnUp() => FindSelectable(Vector3.up);
        public Selectable FindSelectableOnDown() => FindSelectable(-Vector3.up);

        /// <summary>
        /// Automatic navigation: of the other active, interactable selectables lying in the direction, the one scoring best
        /// on alignment over distance (dot(dir, offset) / |offset|²).
        /// </summary>
        private Selectable FindSelectable(Vector3 localDir)
        {
            Vector3 dir = (transform.rotation * localDir).normalized;
            Vector3 from = Centre(this);
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable other in Active)
            {
                if (other == this || other == null || !other.IsUsable) continue;
                Vector3 offset = Centre(other) - from;
                float along = dir.x * offset.x + dir.y * offset.y + dir.z * offset.z;
                if (along <= 0f) continue;
                float score = along / (offset.x * offset.x + offset.y * offset.y + offset.z * offset.z);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }

        private static Vector3 Centre(Selectable s)
        {
            Transform t = s.transform;
            if (!(t is RectTransform rt)) return t.position;
            Rect r = rt.rect;
            return rt.TransformPoint(new Vector3(r.x + r.width / 2f, r.y + r.height / 2f, 0f));
        }
    }
}
