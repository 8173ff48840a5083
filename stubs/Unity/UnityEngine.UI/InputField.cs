// Stand-in for Unity: UnityEngine.UI.InputField (the legacy text field: a click selects it for typing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsUsable) return;
            Select();
        }
    }
}
