using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Main menu part: the stash (the "Stash" preset, a StashManager with its stash cards — dungeon keys and scrolls of
    /// knowledge, each with its bundle, price and buy button — and its currency cards: AURUM and the potions), the main
    /// menu's button that opens it, and the dungeon loot popup's cards (the popup itself is the adventures menu's).
    /// </summary>
    public static class StashMenu
    {
        private static readonly string[] StashItems = { "GAME_DUNGEON_KEY_0001", "GAME_SCROLL_OF_KNOWLEDGE_0002" };
        private static readonly string[] Currencies =
            { "AURUM", "MINOR_HEALTH_POTION", "BASIC_HEALTH_POTION", "MINOR_DAMAGE_POTION", "BASIC_DAMAGE_POTION" };
        private static readonly string[] Bundles = { "1", "5", "10", "20" };

        public static void Add(BasicMenuScalerManager menus, RaiderSelectorManager selector, Transform canvas, Transform prefabs)
        {
            GameObject stashObject = Child(canvas, "Stash", typeof(StashManager));
            stashObject.SetActive(false);
            var stash = stashObject.GetComponent<StashManager>();

            var items = Child<Canvas>(stashObject.transform, "Items");
            var currencies = Child<Canvas>(stashObject.transform, "Currencies");
            var aurum = Child<TextMeshProUGUI>(stashObject.transform, "Aurum");
            GameObject warning = Child(stashObject.transform, "Warning");
            Child<TextMeshProUGUI>(warning.transform, "Text").text = "Not enough AURUM";
            warning.SetActive(false);
            var buyAurum = Child<Button>(stashObject.transform, "BuyAurumButton");
            Child<TextMeshProUGUI>(buyAurum.transform, "Label").text = "Buy AURUM";

            var stashCards = StashItems.Select(n => Card(items.transform, n, stash, true)).ToList();
            var balanceCards = Currencies.Select(n => Card(currencies.transform, n, stash, false)).ToList();
            buyAurum.onClick.AddListener(stashCards[0].OpenBuyWebsite);

            stash.Set("_allStash", stashCards)
                .Set("_allBalance", balanceCards)
                .Set("_stashParent", items.transform)
                .Set("_currenciesParent", currencies.transform)
                .Set("_stashWarning", warning)
                .Set("_aurumText", aurum);

            menus.presets.Add(new BasicMenuScalerManager.MenuPreset
            {
                PresetName = "Stash",
                MenuParent = stashObject,
                Tabs = new List<string> { "Stash", "Currencies" },
                AllCanvasInMenu = new List<Canvas> { items, currencies },
            });

            var open = Child<Button>(canvas, "StashButton");
            Child<TextMeshProUGUI>(open.transform, "Label").text = "Stash";
            open.onClick.AddListener(() => menus.OpenMenu("Stash"));

            DungeonLoot(canvas, prefabs);
        }

        // A card: its icon (child 0 / child 0, loaded from the card's name), name and balance; stash cards also have the
        // bundle dropdown (1, 5, 10 or 20), the price and the buy button.
        private static StashDataCardUI Card(Transform parent, string internalName, StashManager stash, bool forSale)
        {
            var card = Child<StashDataCardUI>(parent, internalName);
            Transform frame = Child(card.transform, "Frame").transform;
            Child(frame, "Icon", typeof(Image), typeof(LoadSpriteFromURL));
            card.InternalName = internalName;
            card.StashManager = stash;
            card.NameText = Child<TextMeshProUGUI>(card.transform, "Name");
            card.AmountText = Child<TextMeshProUGUI>(card.transform, "Amount");
            card.PriceText = Child<TextMeshProUGUI>(card.transform, "Price");
            var bundle = Child<TMP_Dropdown>(card.transform, "Bundle");
            bundle.AddOptions(Bundles.Select(b => new TMP_Dropdown.OptionData(b)).ToList());
            card.Set("_amountDropDown", bundle);
            if (forSale)
            {
                bundle.onValueChanged.AddListener(card.CheckPrice);
                var buy = Child<Button>(card.transform, "BuyButton");
                Child<TextMeshProUGUI>(buy.transform, "Label").text = "Buy";
                buy.onClick.AddListener(card.Purchase);
            }
            else
            {
                // A currency card has no bundle or price to show.
                bundle.gameObject.SetActive(false);
                card.PriceText.gameObject.SetActive(false);
            }
            return card;
        }

        // The dungeon loot popup the adventures menu hands to its dungeon cards (Canvas/Adventures/LootPopup): its card
        // prefab, the cards' parent and its close button. Like a scene's popup it starts active and hides itself on Awake.
        private static void DungeonLoot(Transform canvas, Transform prefabs)
        {
            var popup = canvas.Find("Adventures/LootPopup")?.GetComponent<DungeonLootPopup>();
            if (popup == null) return;

            var card = Child<DungeonLootCard>(prefabs, "LootCard");
            card.Set("_itemImage", Child<Image>(card.transform, "Icon"))
                .Set("_rarityImage", Child<Image>(card.transform, "Rarity"))
                .Set("_itemName", Child<TextMeshProUGUI>(card.transform, "Name"))
                .Set("_itemRarity", Child<TextMeshProUGUI>(card.transform, "RarityName"))
                .Set("_itemAffinity", Child<TextMeshProUGUI>(card.transform, "Affinity"));
            var cards = (RectTransform)Child(popup.transform, "Cards").transform;
            var close = Child<Button>(popup.transform, "CloseButton");
            Child<TextMeshProUGUI>(close.transform, "Label").text = "Close";
            close.onClick.AddListener(popup.ClosePopUp);
            popup.Set("_dungeonLootCardPrefab", card.gameObject).Set("_cardsParent", cards);
            popup.gameObject.SetActive(true);
        }
    }
}
