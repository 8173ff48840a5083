/*
 * Opens and closes menus described by named presets. OpenMenu finds the preset, shows the shared
 * base and sizes the main panel. It then rebuilds the nav bar with one tab per preset entry and
 * hooks both close buttons. The preset it applied is kept in _currentParentMenu, which
 * CloseCurrentMenu reads on click to run the preset's close event and hide everything. A non-empty
 * testing id opens that menu whenever the object is enabled. Two extra methods switch to the trade
 * and gem reveal scenes.
 */
using System;
using System.Collections.Generic;
using TelriVik.Data;
using TelriVik.GameServices;
using Enums;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BasicMenuScalerManager : MonoBehaviour
{
    public GameObject MenuBase;
    public Image MainPanel;
    public Transform NavBar;
    public GameObject TabPrefab;
    public Button CloseInPanelButton;
    public Button BlackCloseBackground;
    public float NavBarOffsetY;
    public List<MenuPreset> presets = new List<MenuPreset>();
    private MenuPreset _currentParentMenu;
    private System.Action _currentParentCloseAction;
    /// <summary>
    /// When set, OnEnable opens this preset each time the object is re-enabled, not just once.
    /// </summary>
    [Header("Testing")] public string testingMenuId;

    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(testingMenuId)) OpenMenu(testingMenuId);
    }

    public void OpenMenu(string menuName)
    {
        // The loop has no break, so if presets share a name each one is applied in turn and the
        // last becomes the current menu.
        for (var i = 0; i < presets.Count; i++)
        {
            if (presets[i].PresetName != menuName) continue;
            MenuBase.SetActive(true);
            SetPanelSize(presets[i].PanelMargins);
            AddTabsToNavBar(presets[i].Tabs, presets[i].AllCanvasInMenu, presets[i].NavBarMargins, presets[i].MenuParent);
            _currentParentMenu = presets[i];
            CloseInPanelButton.gameObject.SetActive(true);
            // The listener reads _currentParentMenu when clicked, not when added, so it closes
            // whichever preset was applied last.
            CloseInPanelButton.onClick.RemoveListener(CloseCurrentMenu);
            CloseInPanelButton.onClick.AddListener(CloseCurrentMenu);
            BlackCloseBackground.onClick.RemoveListener(CloseCurrentMenu);
            BlackCloseBackground.onClick.AddListener(CloseCurrentMenu);

        }
    }

    private void CloseCurrentMenu()
    {
        CloseMenu(_currentParentMenu.MenuParent, _currentParentMenu.OnCloseAction);
    }

    public void GoTrading()
    {
        GameManager.ScenesTransition.ChangeToScene(ESceneID.TradeHome);
    }

    public void GoGemRevealing()
    {
        GameManager.ScenesTransition.ChangeToScene(ESceneID.GemReveal);
    }

    public void SetPanelSize(Vector2 sizes)
    {
        // The margins are negated into sizeDelta, so with stretched anchors margins of (100, 50)
        // make the panel 100 narrower and 50 shorter than its anchor area.
        MainPanel.rectTransform.sizeDelta = sizes * -1;
    }

    //Add the navbar for the new menu
    public void AddTabsToNavBar(List<string> tabStrings, List<Canvas> canvasInMenu, Vector2 sizes, GameObject menuParent)
    {
        //Delete All the tabConfigurations inside the menu
        foreach (Transform child in NavBar)
        {
            // Unity destroys the old tabs at the end of the frame, so they are still children of
            // NavBar while this method runs.
            Destroy(child.gameObject);
        }

        var itemHandlerList = new List<InventoryItemHandler>();
        // Tab i is bound to canvasInMenu[i], so the canvas list needs at least as many entries as
        // the tab list or the index throws.
        for (var i = 0; i < tabStrings.Count; i++)
        {
            var item = Instantiate(TabPrefab, NavBar);
            item.name = tabStrings[i] + "_button";

            item.transform.GetComponentInChildren<TMP_Text>().SetText(tabStrings[i]);
            item.GetComponent<InventoryItemHandler>().SetRefs(canvasInMenu[i], menuParent.GetComponent<PopupManager>());
            itemHandlerList.Add(item.GetComponent<InventoryItemHandler>());
        }

        // The parent is shown before EnableMainMenu receives the new tab handlers.
        menuParent.SetActive(true);
        if (menuParent.TryGetComponent(out PopupManager p))
        {
            p.EnableMainMenu(itemHandlerList);
        }
    }

    public void CloseMenu(GameObject menuParent, UnityEvent actionToDo = null)
    {
        // The close event runs while the menu parent is still active, before both objects are
        // hidden.
        if (actionToDo != null) actionToDo.Invoke();
        menuParent.SetActive(false);
        MenuBase.SetActive(false);
    }

    [Serializable]
    public class MenuPreset
    {
        public string PresetName;
        public Vector2 PanelMargins;
        public Vector2 NavBarMargins;
        public GameObject MenuParent;
        public List<string> Tabs = new List<string>();
        public List<Canvas> AllCanvasInMenu = new List<Canvas>();
        public UnityEvent OnOpenAction;
        public UnityEvent OnCloseAction;
    }
}
