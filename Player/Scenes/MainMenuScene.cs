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
            selector.BasicMenuManager = menus;
            RaiderMenu.Add(menus, selector, canvas, prefabs);
            AdventuresMenu.Add(menus, selector, canvas, prefabs);
            StashMenu.Add(menus, selector, canvas, prefabs);

            var trades = Child<Button>(canvas, "TradesButton");
            Child<TextMeshProUGUI>(trades.transform, "Label").text = "Trades";
            trades.onClick.AddListener(menus.GoTrading);
            var gems = Child<Button>(canvas, "GemRevealButton");
            Child<TextMeshProUGUI>(gems.transform, "Label").text = "Reveal gems";
            gems.onClick.AddListener(menus.GoGemRevealing);
            Child<MainMenuSceneManager>(canvas, "MainMenu")
                .Set("_scrollerController", roster)
                .Set("selectorManager", selector)
                .Set("tradesButton", trades);
        }
    }
}
