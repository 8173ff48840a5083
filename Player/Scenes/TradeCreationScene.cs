using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Trade creation: my raider (dropdown) and the recipient (token id and search), each side's unequipped items to pick
    /// from with search and sort, the five chosen slots per side, and the trade button.
    /// </summary>
    public static class TradeCreationScene
    {
        // The sort matches these texts (ScrollerController.DoSort).
        private static readonly string[] Sorts =
            { "Item Level", "Name", "Rarity", "Strength", "Intelligence", "Agility", "Wisdom", "Charm", "Luck" };

        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);
            Child<TextMeshProUGUI>(canvas, "Title").text = "New trade";
            TradeCellView cell = Cell(prefabs);
            ItemInfoShower info = TradeHomeScene.ItemInfo(canvas);

            var ui = Child<TradeUI>(canvas, "TradeUI");
            var myRaiders = Child<TMP_Dropdown>(ui.transform, "MyRaiders");
            var token = Child<TMP_InputField>(ui.transform, "RecipientToken");
            var search = LabelledButton(ui.transform, "SearchButton", "Search");
            search.interactable = false;
            var trade = LabelledButton(ui.transform, "TradeButton", "Submit Trade");
            trade.interactable = false;
            ui.myPanel = Panel(ui.transform, "MyItems", true, cell, info);
            ui.theirPanel = Panel(ui.transform, "TheirItems", false, cell, info);
            ui.Set("myRaidersDropdown", myRaiders)
                .Set("tokenInputField", token)
                .Set("searchButton", search)
                .Set("tradeButton", trade);

            myRaiders.onValueChanged.AddListener(_ => ui.GetRecipient(true));
            token.onValueChanged.AddListener(ui.SearchUpdate);
            search.onClick.AddListener(() => ui.GetRecipient(false));
            trade.onClick.AddListener(ui.AttemptTradeSubmittal);
            LabelledButton(ui.transform, "ExitButton", "Back").onClick.AddListener(ui.Exit);
        }

        /// <summary>One side's item list: search, sort, the scroller of items and the five chosen slots (a click frees one, hovering shows the item).</summary>
        private static ScrollerController Panel(Transform parent, string name, bool isMe, TradeCellView cell, ItemInfoShower info)
        {
            var panel = Child<ScrollerController>(parent, name);
            panel.itemInfoShower = info;
            panel.isMe = isMe;
            panel.cellViewPrefab = cell;
            var search = Child<TMP_InputField>(panel.transform, "ItemSearch");
            search.onValueChanged.AddListener(_ => panel.DoItemFilter());
            panel.Set("itemSearch", search);
            panel.sorter = Child<TMP_Dropdown>(panel.transform, "Sort");
            panel.sorter.AddOptions(Sorts.Select(s => new TMP_Dropdown.OptionData(s)).ToList());
            panel.sorter.onValueChanged.AddListener(_ => panel.HandleSortChange());
            panel.myScroller = Child<EnhancedScroller>(panel.transform, "Scroller");
            panel.slots = new List<TradeSlotImage>();
            for (int i = 0; i < 5; i++)
            {
                int index = i;
                var slot = Child(panel.transform, "Slot", typeof(Image), typeof(Button), typeof(TradeSlotImage)).GetComponent<TradeSlotImage>();
                slot.backerImage = slot.GetComponent<Image>();
                slot.iconImage = Child<Image>(slot.transform, "Icon");
                slot.myScrollerManager = panel;
                slot.GetComponent<Button>().onClick.AddListener(() => panel.SlotClick(index));
                TradeHomeScene.Hover(slot.gameObject, slot.EnteredMouse, slot.ExitedMouse);
                panel.slots.Add(slot);
            }
            return panel;
        }

        /// <summary>An item row: name, level, rarity and the stats it has; a click selects it (green) or frees it.</summary>
        private static TradeCellView Cell(Transform prefabs)
        {
            var cell = Child(prefabs, "ItemCell", typeof(Image), typeof(Button), typeof(TradeCellView)).GetComponent<TradeCellView>();
            UnityEventTools.AddPersistentListener(cell.GetComponent<Button>().onClick, cell.CellButtonFixedInteger_OnClick);
            return ItemRow(cell);
        }
    }
}
