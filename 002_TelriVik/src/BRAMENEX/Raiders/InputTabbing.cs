/*
 * Moves UI focus with the keyboard: Tab selects the element below the focused one, Shift+Tab the
 * one above, wrapping around at either end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BRAMENEX.Raiders
{
public class InputTabbing : MonoBehaviour
{
    EventSystem system;

    void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        if (!system.currentSelectedGameObject || !Input.GetKeyDown(KeyCode.Tab)) return;

        Selectable sel = system.currentSelectedGameObject.GetComponent<Selectable>();
        if (!sel) return;

        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        Selectable next = shift ? sel.FindSelectableOnUp() : sel.FindSelectableOnDown();

        if (!next)
        {
            // With no neighbour that way, walk the opposite direction until it ends, so Tab past
            // the last element reaches the first.
            next = sel;
            if (shift)
            {
                Selectable tmp;
                while ((tmp = next.FindSelectableOnDown()) != null) next = tmp;
            }
            else
            {
                Selectable tmp;
                while ((tmp = next.FindSelectableOnUp()) != null) next = tmp;
            }
        }

        var input = next.GetComponent<InputField>();
        // A synthetic click puts an input field into edit mode rather than just highlighting it.
        if (input) input.OnPointerClick(new PointerEventData(system));

        system.SetSelectedGameObject(next.gameObject);
    }
}
}
