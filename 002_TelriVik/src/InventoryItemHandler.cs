using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One nav bar tab of a popup menu (on BasicMenuScalerManager.TabPrefab, with a Button). It is
/// paired with the canvas it shows and with the PopupManager of the menu.
/// </summary>
[RequireComponent(typeof(Button))]
public class InventoryItemHandler : MonoBehaviour
{
    private Canvas _canvas;
    private PopupManager _popupManager;

    public void SetRefs(Canvas canvas, PopupManager popupManager)
    {
        _canvas = canvas;
        _popupManager = popupManager;
        GetComponent<Button>().onClick.AddListener(SelectTab);
    }

    public void SelectTab()
    {
        _popupManager.SelectTab(this);
    }

    public void ShowCanvas(bool show)
    {
        _canvas.enabled = show;
    }
}
