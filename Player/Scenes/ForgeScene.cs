using System;
using System.Collections.Generic;
using System.Linq;
using Mopsicus.InfiniteScroll;
using TelriVik.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The Forge: Kip's line (NPC panel), the forge type and the three slots or the mass-forge options (left), the recipe,
    /// the odds or outcome lines, the forge button and the mass-forge list (right), the inventory panel with its filters
    /// and card grid, the exit, and the item tooltip. ForgingUI drives it all.
    /// </summary>
    public static class ForgeScene
    {
        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);

            GameObject host = Child(canvas, "Forge", typeof(ForgingUI), typeof(InventoryFilterHandler));
            var forge = host.GetComponent<ForgingUI>();

            // NPC panel.
            var npcPanel = Rect(canvas, "NPCPanel");
            var npcText = Child<TextMeshProUGUI>(npcPanel, "npcText");

            // Left panel: forge type, the single forge's three slots, the mass forge's options.
            var left = Rect(canvas, "LeftPanel");
            var forgeType = Child<TMP_Dropdown>(left, "ForgeType");
            forgeType.AddOptions(new List<TMP_Dropdown.OptionData> { new("Single Forge"), new("Mass Forge") });
            forgeType.onValueChanged.AddListener(_ => forge.UpdateUI());
            GameObject single = Child(left, "SingleForge");
            var slots = new List<SlotItem>();
            for (int i = 1; i <= 3; i++)
            {
                var slot = Child(single.transform, "Slot" + i, typeof(Image), typeof(Button), typeof(SlotItem)).GetComponent<SlotItem>();
                slot.slotButton = slot.GetComponent<Button>();
                slot.slotImage = Child<Image>(slot.transform, "ItemIcon");
                slot.slotImage.gameObject.SetActive(false);
                slot.slotButton.onClick.AddListener(() => forge.RemoveItemFromSlot(slot));
                slots.Add(slot);
            }
            var slotText = Child<TextMeshProUGUI>(single.transform, "slotText");
            GameObject mass = Child(left, "MassForge");
            var risk = Child<TMP_InputField>(mass.transform, "riskLimit");
            var level = Child<TMP_InputField>(mass.transform, "levelCutoff");
            risk.onValueChanged.AddListener(_ => forge.validateForgeButton());
            level.onValueChanged.AddListener(_ => forge.validateForgeButton());
            Toggle Recycle(string rarity)
            {
                var toggle = Child<Toggle>(mass.transform, "recycle" + rarity);
                Child<TextMeshProUGUI>(toggle.transform, "Label").text = "Recycle " + rarity;
                toggle.isOn = false;
                return toggle;
            }
            forge.recycleCommon = Recycle("Common");
            forge.recycleUncommon = Recycle("Uncommon");
            forge.recycleRare = Recycle("Rare");
            forge.recycleEpic = Recycle("Epic");
            var inputError = Child<TextMeshProUGUI>(mass.transform, "inputError");

            // Right panel: the recipe, six lines of odds or outcome, the forge button, the mass-forge list.
            var right = Rect(canvas, "RightPanel");
            var icon = Child<Image>(right, "ForgedItemIcon");
            var recipes = Child<TMP_Dropdown>(right, "ForgedItems");
            recipes.onValueChanged.AddListener(_ => forge.SetForgeItemIcon());
            GameObject lines = Child(right, "ItemStats");
            var stats = Enumerable.Range(1, 6).Select(i => (TMP_Text)Child<TextMeshProUGUI>(lines.transform, "Line" + i)).ToList();
            var forgeButton = Child<Button>(right, "ForgeButton");
            Child<TextMeshProUGUI>(forgeButton.transform, "Label").text = "Forge";
            forgeButton.interactable = false;
            forgeButton.onClick.AddListener(forge.StartForge);
            GameObject massList = Child(right, "ForgeList");
            forge.forgeScroll = Scroll(massList.transform, "Scroll", CardRow(prefabs, "ForgeRow", 3), "Items");

            // Inventory panel: the open/close button, the filters, the card grid (rows of five).
            var inventory = Rect(canvas, "InventoryPanel");
            var inventoryButton = Child<Button>(inventory, "InventoryButton");
            Child<TextMeshProUGUI>(inventoryButton.transform, "Label").text = "Inventory";
            var filters = Rect(inventory, "Filters");
            var search = Child<TMP_InputField>(filters, "searchField");
            search.onValueChanged.AddListener(forge.OnSearchBarInput);
            LabelledButton(filters, "SortByButton", "Sort", forge.OnPressSortByFilterDisplay);
            LabelledButton(filters, "EquipmentButton", "Type", forge.OnPressEquipmentFilterDisplay);
            LabelledButton(filters, "StatsButton", "Stats", forge.OnPressStatFilterDisplay);
            LabelledButton(filters, "ResetButton", "Reset", forge.ResetAllFilters);
            // The filter menus start open: ForgingUI makes their toggles at Start (reading each toggle's label, found only
            // on active objects), then hides the whole Filters panel until the inventory opens.
            GameObject sortBy = Child(filters, "SortBy", typeof(ToggleGroup));
            GameObject equipment = Child(filters, "Equipment", typeof(ToggleGroup));
            GameObject statMenu = Child(filters, "StatMenu");
            GameObject statFilter = Child(statMenu.transform, "StatFilter");
            GameObject statSort = Child(statMenu.transform, "StatSort", typeof(ToggleGroup));
            // A chosen filter can be switched off again (no filter).
            foreach (GameObject group in new[] { sortBy, equipment, statSort }) group.GetComponent<ToggleGroup>().allowSwitchOff = true;
            var toggle = Child(prefabs, "FilterToggle", typeof(Toggle));
            Child<TextMeshProUGUI>(toggle.transform, "Label");
            forge.infiniteScroll = Scroll(inventory, "Scroll", CardRow(prefabs, "Row", 5), "Items");

            LabelledButton(canvas, "ExitButton", "Exit", forge.ExitForge);

            // The item tooltip: its canvas is off until an item is hovered.
            var info = Child(canvas, "ItemInfo", typeof(Canvas), typeof(ItemInfoShower)).GetComponent<ItemInfoShower>();
            info.GetComponent<Canvas>().enabled = false;
            info.Set("itemInfocanvas", info.GetComponent<Canvas>());

            // 0 = the forge's music, 1 = break, 2 = common, 3 = epic.
            var sfx = new[] { "ForgeMusic", "Break", "Common", "Epic" }.Select(Clip).ToList();

            forge.ItemPrefab = forge.infiniteScroll.Prefab;
            forge.inventoryParent = forge.infiniteScroll.GetComponent<ScrollRect>().content;
            forge.Set("inventoryPanelTransform", inventory)
                .Set("NPCPanel", npcPanel)
                .Set("leftPanel", left)
                .Set("rightPanel", right)
                .Set("inventoryButton", inventoryButton)
                .Set("itemInfoShower", info)
                .Set("npcText", npcText)
                .Set("slotText", slotText)
                .Set("inputError", inputError)
                .Set("itemSlots", slots)
                .Set("_forgeTypeSelection", forgeType)
                .Set("_singleForgeLeftPanel", single)
                .Set("_multiForgeLeftPanel", mass)
                .Set("_multiForgeRightPanel", massList)
                .Set("_filters", filters)
                .Set("SortByTogglesGroupParent", sortBy)
                .Set("statMenuToggleGroupParent", statMenu)
                .Set("statFilterToggleGroupParent", statFilter)
                .Set("statSortToggleGroupParent", statSort)
                .Set("searchField", search)
                .Set("EquipmentToggleGroupParent", equipment)
                .Set("toggleGO", toggle)
                .Set("forgedItemIcon", icon)
                .Set("forgedItemsDropdown", recipes)
                .Set("itemStats", stats)
                .Set("forgingButton", forgeButton)
                .Set("riskLimitInputField", risk)
                .Set("levelCutOffInputField", level)
                .Set("sfxList", sfx);
        }

        private static RectTransform Rect(Transform parent, string name) => (RectTransform)Child(parent, name).transform;

        private static AudioClip Clip(string name)
        {
            var clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
            clip.name = name;
            return clip;
        }
    }
}
