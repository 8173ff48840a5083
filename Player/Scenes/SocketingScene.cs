/*
 * Builds the socketing screen in code under the scene's canvas. A SocketingUI object holds the
 * raider dropdown, the item list with its search and filter menus, the socket and unsocket panels,
 * and the mode, confirm and back buttons; a results popup sits beside it on the canvas. Each part
 * is made as a named child and wired to a SocketingUI handler where the scene fixes one, then all
 * of them are handed to SocketingUI in one chain of Set calls at the end of Build. Click handlers
 * on the row and slot prefabs are persistent listeners, so copies of those prefabs keep the call.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The Socketing scene: a raider's main hand, dress and helmet items, the account's gems and the socket prices;
    /// socket mode puts a chosen gem in a chosen item, unsocket mode empties the queued items' sockets and shows the gems
    /// retrieved and destroyed in a popup.
    /// </summary>
    public static class SocketingScene
    {
        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);

            // InventoryFilterHandler sits on the same object as SocketingUI; root is the parent of
            // everything except the popup and its reopen button.
            var ui = Child(canvas, "Socketing", typeof(InventoryFilterHandler), typeof(SocketingUI)).GetComponent<SocketingUI>();
            Transform root = ui.transform;
            Child<TextMeshProUGUI>(root, "Title").text = "Socketing";
            var raiders = Child<TMP_Dropdown>(root, "Raider");
            // The dropdown's new index is dropped: GetRecipient is called with no argument on
            // every change.
            raiders.onValueChanged.AddListener(_ => ui.GetRecipient());
            var balance = Child<TextMeshProUGUI>(root, "Balance");

            // Left: the items, with search and the filter menus (their toggles are made by SocketingUI).
            var leftHeader = Child<TextMeshProUGUI>(root, "LeftHeader");
            leftHeader.text = "Choose Item to Socket";
            var search = Child<TMP_InputField>(root, "Search");
            search.onValueChanged.AddListener(ui.OnSearchBarInput);
            var filters = Child<RectTransform>(root, "Filters");
            // Sort and Type are one-choice groups; Stats is a plain panel that holds its own
            // filter area and sort group, built on the next lines.
            GameObject sortBy = FilterMenu(filters, "SortBy", "Sort", ui.OnPressSortByFilterDisplay, group: true);
            GameObject equipment = FilterMenu(filters, "Equipment", "Type", ui.OnPressEquipmentFilterDisplay, group: true);
            GameObject statMenu = FilterMenu(filters, "Stats", "Stats", ui.OnPressStatFilterDisplay, group: false);
            GameObject statFilter = Child(statMenu.transform, "StatFilter");
            GameObject statSort = Child(statMenu.transform, "StatSort", typeof(ToggleGroup));
            // With allowSwitchOff, every toggle in the stat sort group may be off at once, so a
            // stat sort can be cleared.
            statSort.GetComponent<ToggleGroup>().allowSwitchOff = true;
            MakeButton(statMenu.transform, "CloseButton", "Close", ui.CloseStatToggleGroupDisplay);
            MakeButton(equipment.transform, "CloseButton", "Close", ui.CloseEquipmentToggleGroupDisplay);

            // This is the template SocketingUI copies for its filter toggles: a Toggle with a
            // Label text, passed on as toggleGO.
            var toggle = Child<Toggle>(prefabs, "FilterToggle");
            Child<TextMeshProUGUI>(toggle.transform, "Label");

            var items = Child<SocketingScrollerController>(root, "Items");
            items.myScroller = Child<EnhancedScroller>(items.transform, "Scroller");
            // The list's row prefab is clickable; the SelectedItem display on the next line uses
            // the same layout without a button.
            items.Set("cellViewPrefab", ItemCell(prefabs, "ItemCell", clickable: true));
            var selectedItem = ItemCell(root, "SelectedItem", clickable: false);

            // Right, socket mode: the gems and the prices; unsocket mode: the queued items.
            var rightHeader = Child<TextMeshProUGUI>(root, "RightHeader");
            rightHeader.text = "Choose Gem To Socket With";
            GameObject socketPanel = Child(root, "SocketPanel");
            var gems = Child<GemScrollerController>(socketPanel.transform, "Gems");
            gems.myScroller = Child<EnhancedScroller>(gems.transform, "Scroller");
            gems.cellViewPrefab = GemCell(prefabs, "GemCell", clickable: true);
            var selectedGem = GemCell(socketPanel.transform, "SelectedGem", clickable: false);
            var prices = Child<TextMeshProUGUI>(socketPanel.transform, "Prices");
            var fee = Child<TextMeshProUGUI>(socketPanel.transform, "Fee");
            GameObject unsocketPanel = Child(root, "UnsocketPanel");
            GameObject queue = Child(unsocketPanel.transform, "Queue");
            // The screen opens in socket mode: the unsocket panel is hidden, and the header texts
            // and button labels set here match that mode.
            unsocketPanel.SetActive(false);

            var slot = Child<UnsocketSlotItem>(prefabs, "UnsocketSlot");
            slot.ItemNameText = Child<TextMeshProUGUI>(slot.transform, "ItemName");
            slot.ItemRarityText = Child<TextMeshProUGUI>(slot.transform, "ItemRarity");
            slot.ItemImage = Child<Image>(slot.transform, "ItemIcon");
            slot.GemNameText = Child<TextMeshProUGUI>(slot.transform, "GemName");
            slot.GemRarityText = Child<TextMeshProUGUI>(slot.transform, "GemRarity");
            slot.GemImage = Child<Image>(slot.transform, "GemIcon");
            var remove = Child<Button>(slot.transform, "RemoveButton");
            Child<TextMeshProUGUI>(remove.transform, "Label").text = "Remove";
            // A persistent listener is serialized with the slot, so each Instantiate copy of this
            // prefab still calls its own OnSlotBUttonPress. A runtime AddListener would not be
            // copied.
            UnityEventTools.AddPersistentListener(remove.onClick, slot.OnSlotBUttonPress);
            slot.Set("_button", remove);

            // Passing null leaves these two buttons without a listener here; they reach
            // SocketingUI as SocketToggleButton and confirmButton.
            var mode = MakeButton(root, "ModeButton", "Switch to Unsocket", null);
            var confirm = MakeButton(root, "ConfirmButton", "Socket Gem", null);
            confirm.interactable = false;
            MakeButton(root, "ExitButton", "Back", ui.Exit);

            // The unsocket results popup: gems retrieved and destroyed, hidden until an unsocketing ends.
            var popup = Child<PopupCanvasManager>(canvas, "GemsPopup");
            var blur = Child<Image>(popup.transform, "Blur");
            GameObject window = Child(popup.transform, "Window");
            Child<TextMeshProUGUI>(window.transform, "Title").text = "Unsocketing results";
            Child<TextMeshProUGUI>(window.transform, "RetrievedTitle").text = "Gems retrieved";
            GameObject retrieved = Child(window.transform, "Retrieved");
            Child<TextMeshProUGUI>(window.transform, "DestroyedTitle").text = "Gems destroyed";
            GameObject destroyed = Child(window.transform, "Destroyed");
            var close = MakeButton(window.transform, "CloseButton", "Close", ui.ClearAllRetrievedGemsList);
            var reopen = MakeButton(canvas, "ResultsButton", "Last results", null);
            // Hands the popup its window, the canvas-level Last results button as its toggle, its
            // close button and the blur image.
            popup.Set("popupCanvas", window).Set("toggleButton", reopen).Set("closeButton", close).Set("backgroundBlur", blur);
            // This non-clickable gem row is the template for each retrieved or destroyed gem line
            // in the popup.
            var resultRow = GemCell(prefabs, "GemResultRow", clickable: false);

            // Every built part reaches SocketingUI here, each under the name string it is stored
            // as. The popup's content parents go as transforms and the queue as a GameObject.
            ui.Set("_unsocketScrollViewContentParent", queue)
                .Set("_gemsRetrievedContentParent", retrieved.transform)
                .Set("_gemsDestroyedContentParent", destroyed.transform)
                .Set("SocketingGemPanel", socketPanel)
                .Set("UnSocketingGemPanel", unsocketPanel)
                .Set("gemsRetrievedPopup", popup)
                .Set("selectedGemDisplay", selectedGem)
                .Set("selectedItemDisplay", selectedItem)
                .Set("_unsocketItemSlotPrefab", slot)
                .Set("_gemRetrievedRowPrefab", resultRow)
                .Set("rightPanelHeaderText", rightHeader)
                .Set("leftPanelHeaderText", leftHeader)
                .Set("aurumPrices", prices)
                .Set("aurumBalance", balance)
                .Set("aurumFee", fee)
                .Set("raiderWithGearDropdown", raiders)
                .Set("itemPanel", items)
                .Set("gemPanel", gems)
                .Set("SocketToggleButton", mode)
                .Set("confirmButton", confirm)
                .Set("_filters", filters)
                .Set("SortByTogglesGroupParent", sortBy)
                .Set("statMenuToggleGroupParent", statMenu)
                .Set("statFilterToggleGroupParent", statFilter)
                .Set("statSortToggleGroupParent", statSort)
                .Set("searchField", search)
                .Set("EquipmentToggleGroupParent", equipment)
                .Set("toggleGO", toggle.gameObject);
        }

        /// <summary>
        /// Makes a Button child with a Label child showing the label text. When onClick is null, no
        /// listener is added, so the caller can hand the button on unwired.
        /// </summary>
        private static Button MakeButton(Transform parent, string name, string label, UnityEngine.Events.UnityAction onClick)
        {
            var button = Child<Button>(parent, name);
            Child<TextMeshProUGUI>(button.transform, "Label").text = label;
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// A filter menu's button and its panel of toggles (one choice at a time when a group). The panel is open when the
        /// scene starts: SocketingUI names each toggle it makes through its label, which it finds only in active objects.
        /// </summary>
        private static GameObject FilterMenu(Transform filters, string name, string label, UnityEngine.Events.UnityAction open, bool group)
        {
            // The opening button is named after its panel: FilterMenu(filters, "SortBy", "Sort",
            // ...) makes a button SortByButton labelled Sort, next to the panel SortBy.
            MakeButton(filters, name + "Button", label, open);
            GameObject panel = group ? Child(filters, name, typeof(ToggleGroup)) : Child(filters, name);
            if (group) panel.GetComponent<ToggleGroup>().allowSwitchOff = true;
            return panel;
        }

        /// <summary>An item row: name, level, rarity, stats and icon; a clickable one (a list's prefab) selects the item.</summary>
        private static TradeCellView ItemCell(Transform parent, string name, bool clickable)
        {
            // ItemRow fills in the row's children. The Image gives the row a raycast target, so
            // the button added below can receive clicks.
            var cell = ItemRow(Child(parent, name, typeof(Image), typeof(TradeCellView)).GetComponent<TradeCellView>());
            if (clickable)
            {
                // Only list prefabs get a Button, so display copies such as SelectedItem ignore
                // clicks. The listener is persistent so every copy of the prefab keeps it.
                UnityEventTools.AddPersistentListener(cell.gameObject.AddComponent<Button>().onClick, cell.CellButtonFixedInteger_OnClick);
            }
            return cell;
        }

        /// <summary>A gem row: name, grade, count and icon; a clickable one (the gem list's prefab) selects the gem.</summary>
        private static GemRow GemCell(Transform parent, string name, bool clickable)
        {
            // Follows the same pattern as ItemCell, but the children are wired here: Name, Grade,
            // Count, Icon and Border.
            var cell = Child(parent, name, typeof(Image), typeof(GemRow)).GetComponent<GemRow>();
            Transform t = cell.transform;
            cell.itemName = Child<TextMeshProUGUI>(t, "Name");
            cell.rarity = Child<TextMeshProUGUI>(t, "Grade");
            cell.gemCount = Child<TextMeshProUGUI>(t, "Count");
            cell.iconImage = Child<Image>(t, "Icon");
            cell.borderImage = Child<Image>(t, "Border");
            if (clickable)
            {
                // The listener is persistent for the same reason as the item cell's: copies of the
                // gem list prefab keep the click.
                UnityEventTools.AddPersistentListener(cell.gameObject.AddComponent<Button>().onClick, cell.CellButtonFixedInteger_OnClick);
            }
            return cell;
        }
    }
}
