using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a tabbed popup menu opened by BasicMenuScalerManager. It keeps the nav bar tabs built
/// for the menu and shows the canvas of the selected tab, hiding the canvases of the others.
/// </summary>
public class PopupManager : MonoBehaviour
{
    private List<InventoryItemHandler> _tabs = new List<InventoryItemHandler>();

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Called each time the menu opens, with the new tabs in nav bar order. The first tab is shown.
    /// </summary>
    public void EnableMainMenu(List<InventoryItemHandler> tabs)
    {
        _tabs = tabs;
        if (_tabs.Count > 0)
        {
            ShowTab(_tabs[0]);
        }
    }

    /// <summary>
    /// Called by a tab when it is clicked.
    /// </summary>
    public virtual void SelectTab(InventoryItemHandler tab)
    {
        ShowTab(tab);
    }

    private void ShowTab(InventoryItemHandler tab)
    {
        foreach (var t in _tabs)
        {
            t.ShowCanvas(t == tab);
        }
    }
}
