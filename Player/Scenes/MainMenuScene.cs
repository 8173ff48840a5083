using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TelriVik.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>The main menu: the raider roster and its selection, the trades and keys labels, and the menus it opens.</summary>
    public static class MainMenuScene
    {
        private static readonly string[] Sorts =
            { "Level", "Name", "Class", "Token ID", "Raids Remaining", "Strength", "Intelligence", "Agility", "Wisdom", "Charm", "Luck" };

        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);

            var cell = Child(prefabs, "RaiderCell", typeof(Image), typeof(RaiderCellView)).GetComponent<RaiderCellView>();

            var selector = Child<RaiderSelectorManager>(canvas, "RaiderSelector");
            var roster = Child<RaiderScrollerController>(canvas, "Roster");
            roster.myScroller = Child<EnhancedScroller>(roster.transform, "Scroller");
            roster.cellViewPrefab = cell;
            roster.sorter = Child<TMP_Dropdown>(roster.transform, "sorter");
            roster.sorter.AddOptions(Sorts.Select(s => new TMP_Dropdown.OptionData(s)).ToList());
            roster.Set("manager", selector)
                .Set("_spriteManagers", new[] { PaperDoll(selector.transform, "RaiderPreview") });

            var menus = Child<BasicMenuScalerManager>(canvas, "Menus");
            menus.TabPrefab = Child(prefabs, "Tab", typeof(InventoryItemHandler));
            Child<TextMeshProUGUI>(menus.TabPrefab.transform, "Label");
            menus.presets.Add(Preset("Adventures", Menu<MissionsManager>(canvas, "AdventuresMenu"), "Dungeons"));
            menus.presets.Add(Preset("Raider", Menu<InventoryManager>(canvas, "RaiderMenu"), "Character", "Stats", "Abilities", "Inventory"));
            selector.BasicMenuManager = menus;
            selector.InventoryMenu = menus.presets[1].MenuParent.GetComponent<InventoryManager>();

            var trades = Child<Button>(canvas, "TradesButton");
            Child<TextMeshProUGUI>(trades.transform, "Label").text = "Trades";
            Child<MainMenuSceneManager>(canvas, "MainMenu")
                .Set("_scrollerController", roster)
                .Set("selectorManager", selector)
                .Set("tradesButton", trades);
        }

        private static GameObject Menu<T>(Transform canvas, string name) where T : PopupManager
        {
            GameObject menu = Child(canvas, name, typeof(T));
            menu.SetActive(false);
            return menu;
        }

        private static BasicMenuScalerManager.MenuPreset Preset(string name, GameObject parent, params string[] tabs) =>
            new BasicMenuScalerManager.MenuPreset
            {
                PresetName = name,
                MenuParent = parent,
                Tabs = tabs.ToList(),
                AllCanvasInMenu = tabs.Select(t => Child<Canvas>(parent.transform, t + "Canvas")).ToList(),
            };
    }
}
