/*
 * Closes a popup when the user clicks outside it. Pointer enter and exit events track whether the
 * cursor is over this object. On a left-button press while it isn't, the close event fires and
 * every listed object is deactivated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CloseOnContextLoss:MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    private bool inContext;
    [SerializeField] private UnityEvent OnCloseObject;
    [SerializeField] private GameObject[] objectsToClose;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (!inContext)
            {
                OnCloseObject?.Invoke();
                for (var i = 0; i < objectsToClose.Length; i++)
                {
                    objectsToClose[i].SetActive(false);
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        inContext = true;
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        inContext = false;
    }
}
