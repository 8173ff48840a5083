using System.Collections.Generic;
using System.Linq;
using Mopsicus.InfiniteScroll;
using TelriVik.Data;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The raider menu's inventory tab: InventoryMenuManager (with its InventoryFilterHandler) and what it shows. The
    /// tab buttons (equipment, runes, gems, potions), the filters (search, sort, item type, stats), the card grid (rows
    /// of four; a card press equips or unequips), the potions list, the scroll buttons and the item tooltip.
    /// </summary>
    public static class InventoryTab
    {
        private static readonly (string name, Enums.EInventoryFilter filter)[] Tabs =
        {
            ("Equipment", Enums.EInventoryFilter.Equipment), ("Runes", Enums.EInventoryFilter.Runes),
            ("Gems", Enums.EInventoryFilter.Gems), ("Potions", Enums.EInventoryFilter.Potions),
        };

        public static InventoryMenuManager Build(Transform tabCanvas, InventoryManager manager, Transform prefabs)
        {
            GameObject host = Child(tabCanvas, "InventoryMenu", typeof(InventoryFilterHandler), typeof(InventoryMenuManager));
            var menu = host.GetComponent<InventoryMenuManager>();
            menu.MainMenuManager = manager;

            // The tab buttons: each has its frame image, its icon (child 0) and a label; the list, the selected and the
            // unselected icons are parallel lists.
            Transform tabBar = Child(host.transform, "Tabs").transform;
            var tabButtons = new List<Transform>();
            foreach (var (name, filter) in Tabs)
            {
                var button = Child(tabBar, name, typeof(Image), typeof(Button)).GetComponent<Button>();
                Child<Image>(button.transform, "Icon");
                Label(button.transform, name);
                Transform t = button.transform;
                button.onClick.AddListener(() => menu.SendFilterButtonInFront(t));
                int value = (int)filter;
                button.onClick.AddListener(() => menu.SetFilterFromButton(value));
                tabButtons.Add(t);
            }
            menu.filtersTransforms = tabButtons;
            menu.selectedIcon = Tabs.Select(t => Blank(t.name + "Selected")).ToList();
            menu.unselectedIcon = Tabs.Select(t => Blank(t.name + "Unselected")).ToList();
            menu.equipFilter = tabButtons[0].GetComponent<Image>();
            menu.Set("_lastButtonFilter", tabButtons[0]);

            // The filters (search, sort, item type, stats, reset); the menu makes their toggles at Awake.
            GameObject filters = FilterPanel(host.transform, prefabs, menu);

            // The card grid (the scroll's content) and, beside it, the potions list the potions tab swaps in.
            var row = Child(prefabs, "InventoryRow");
            for (int i = 0; i < 4; i++)
            {
                var card = Child(row.transform, "Card", typeof(Image), typeof(Button), typeof(MenuItem)).GetComponent<MenuItem>();
                UnityEventTools.AddPersistentListener(card.GetComponent<Button>().onClick, card.EquipOrUnequipItem);
            }
            GameObject scrollObject = Child(host.transform, "Scroll", typeof(ScrollRect), typeof(InfiniteScroll));
            var scroll = scrollObject.GetComponent<InfiniteScroll>();
            scroll.Prefab = row;
            var items = (RectTransform)Child(scrollObject.transform, "Items").transform;
            scrollObject.GetComponent<ScrollRect>().content = items;
            var potions = (RectTransform)Child(scrollObject.transform, "Potions").transform;
            potions.gameObject.SetActive(false);

            var potion = Child(prefabs, "Potion", typeof(Image), typeof(PotionMenuUI)).GetComponent<PotionMenuUI>();
            Child(potion.transform, "Icon", typeof(Image), typeof(LoadSpriteFromURL));
            potion.textAmount = Child<TextMeshProUGUI>(potion.transform, "Amount");

            var scrollbar = Child<Scrollbar>(host.transform, "Scrollbar");
            var up = LabelledButton(host.transform, "ScrollUpButton", "Up", () => menu.ScrollButtonHandler(false));
            var down = LabelledButton(host.transform, "ScrollDownButton", "Down", () => menu.ScrollButtonHandler(true));

            // The item tooltip: its own canvas, off until an item is hovered; the two places it opens at.
            var info = Child(host.transform, "ItemInfo", typeof(Canvas), typeof(ItemInfoShower)).GetComponent<ItemInfoShower>();
            info.GetComponent<Canvas>().enabled = false;
            info.Set("itemInfocanvas", info.GetComponent<Canvas>());
            info.Set("itemInfoRectTransform", info.transform);
            Text(info, "_currentlyItemTitle", "Selected", "Selected item");
            Text(info, "_currentlyItemName", "Name");
            Text(info, "_currentlyItemRarityType", "Rarity");
            Text(info, "_currentlyItemDescription", "Description");
            Text(info, "_currentlyItemStats", "Stats");
            Text(info, "_currentlyItemClassReq", "ClassReq");
            Text(info, "_equipedItemTitle", "EquippedTitle", "Equipped");
            Text(info, "_equipedItemName", "EquippedName");
            Text(info, "_equipedItemRarityType", "EquippedRarity");
            Text(info, "_equipedItemDescription", "EquippedDescription");
            Text(info, "_equipedItemStats", "EquippedStats");
            Text(info, "_equipedItemClassReq", "EquippedClassReq");

            menu.ItemInfoShower = info;
            menu.infiniteScroll = scroll;
            menu.ItemPrefab = row;
            menu.PotionPrefab = potion.gameObject;
            menu.inventoryParent = items;
            menu.potionParent = potions;
            menu.FilterParent = filters;
            menu._inventoryScrollbar = scrollbar;
            menu.scrollUpButton = up;
            menu.scrollDownButton = down;
            menu.Set("StatsDisplayButton", filters.transform.Find("StatsButton").GetComponent<Button>())
                .Set("EquipmentFilterDisplayButton", filters.transform.Find("TypeButton").GetComponent<Button>())
                .Set("mainFiltersParent", filters)
                .Set("_itemInfoSelectItem", Child(host.transform, "ItemInfoAnchor").transform)
                .Set("_itemInfoEquipedItem", Child(host.transform, "EquippedInfoAnchor").transform);
            return menu;
        }

        // A toggle group that lets its one chosen toggle be turned off again (the menu maps "off" to "no sort").

        private static void Text(ItemInfoShower info, string field, string name, string text = null)
        {
            var label = Child<TextMeshProUGUI>(info.transform, name);
            if (text != null) label.text = text;
            info.Set(field, label);
        }

        private static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f), 32f);
            sprite.name = name;
            return sprite;
        }
    }
}
