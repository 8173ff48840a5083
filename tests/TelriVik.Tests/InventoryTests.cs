/*
 * Drives the inventory screens the way a user would: the raider menu's inventory tab, the stash,
 * Laz's shop and a dungeon's loot popup. Each test starts a fresh game and server from the seed
 * through OpenInventory, OpenStash or Game.Start, sends console actions, and checks `list` lines,
 * TMP texts and client state. The nested Server class reads the server's JSON to compare against,
 * logging in anew for every request. Some tests change the server behind the client's back, with a
 * direct Laz sale or purchase, to check that a reload or a refusal brings the client back in line.
 * AURUM amounts are integers in units of 10^18 (Unit), and the screen shows them with two
 * decimals.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Numerics;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using TelriVik.GameServices;
using TelriVik.Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>
    /// The inventory area from the Player: the raider menu's inventory tab (grid, tabs, filters, equipping, tooltips,
    /// potions), the stash, selling at Laz and a dungeon's loot list. Sir Aldric (101) holds the Rusty Mace and the Frayed
    /// Cloak the Laz test offers, selling the mace (seed.json); stash tests buy scrolls of knowledge, never keys.
    /// </summary>
    public class InventoryTests
    {
        /// <summary>
        /// Path prefix of the inventory tab's grid, tabs, filters and item info panel.
        /// </summary>
        private const string Inv = "Canvas/RaiderMenu/Inventory/InventoryMenu";
        /// <summary>
        /// The stash entry for the scroll of knowledge; its Amount, Bundle, Price and BuyButton
        /// children are used below.
        /// </summary>
        private const string Scroll = "Canvas/Stash/Items/GAME_SCROLL_OF_KNOWLEDGE_0002";

        [Fact]
        public void The_grid_shows_the_raiders_items_and_the_tabs_sorts_filters_and_search_narrow_it()
        {
            // OpenInventory waits until at least one card shows, so the first read of the grid is
            // not empty.
            var game = OpenInventory();
            var equipment = Cards(game);
            Assert.Contains("Longsword", equipment);
            Assert.Contains("Iron Dagger", equipment);
            Assert.DoesNotContain("Rune of Enflame", equipment);
            Assert.Equal("Frayed Cloak", equipment[0]); // the most recent item first
            // The tab downloads the raider again: a card shows a gem socket only where the item holds a gem.
            game.TickUntil(() => Socket(game, "Longsword").activeSelf && !Socket(game, "Knight Plate").activeSelf, 10);

            // Each tab shows only its kind of item, in the order the assertions give.
            game.Do($"click {Inv}/Tabs/Runes");
            Assert.Equal(new[] { "Rune of Stone Skin", "Rune of Enflame" }, Cards(game));
            game.Do($"click {Inv}/Tabs/Gems");
            Assert.Equal(new[] { "Sapphire Gem", "Amber Gem" }, Cards(game));

            // With "Level ↓" the highest-level gear comes first.
            game.Do($"click {Inv}/Tabs/Equipment", $"click {Inv}/Filters/SortBy/Level ↓");
            Assert.Equal(new[] { "King's Girdle", "Knight Plate", "Longsword" }, Cards(game).Take(3));
            // The Str filter leaves five items, and Iron Dagger, shown before, is not among them.
            game.Do($"click {Inv}/Filters/StatMenu/Filter/Str");
            Assert.Equal(new[] { "King's Girdle", "Knight Plate", "Longsword", "Iron Helm", "Rusty Mace" }, Cards(game));
            // The search text "iron" matches "Iron Helm" despite the case, and it combines with
            // the Str filter, which keeps Iron Dagger out.
            game.Do($"type {Inv}/Filters/Search iron");
            Assert.Equal(new[] { "Iron Helm" }, Cards(game));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Equipping_a_card_takes_the_slot_from_the_worn_item_and_unequipping_empties_it()
        {
            var game = OpenInventory();
            var raider = GameManager.PlayerRaiders.ActiveRaider;
            // The weapon slot's tooltip manager, whose equipedItem tracks what the slot shows.
            var weapon = ConsoleActions.Find("Canvas/RaiderMenu/EquippedItems/Weapon").GetComponent<EquipedItemTooltipManager>();
            Assert.Equal("Longsword", weapon.equipedItem.name);

            // Clicking an unworn card equips it in its slot; the sword it replaces is flagged as
            // unequipped.
            game.Do($"click {CardPath(game, "Rusty Mace")}");
            game.TickUntil(() => weapon.equipedItem?.name == "Rusty Mace", 10);
            Assert.Equal("Rusty Mace", raider.GetEquippedItem(ESlot.Main_Hand).name);
            Assert.False(raider.raiderData.inventory.Single(i => i.item.name == "Longsword").equipped);

            // Clicking the worn card again unequips it; Do's three frames are enough for both the
            // raider and the slot to empty.
            game.Do($"click {CardPath(game, "Rusty Mace")}");
            Assert.Null(raider.GetEquippedItem(ESlot.Main_Hand));
            Assert.Null(weapon.equipedItem);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Pulling_the_grid_down_downloads_the_raider_again()
        {
            var game = OpenInventory();
            var inventory = Server.Raider(101)["inventory"].AsArray();
            // The mace's position in the server's inventory, which is what the sale sends as its
            // item id.
            int mace = Enumerable.Range(0, inventory.Count).First(i => (string)inventory[i]["item"]["name"] == "Rusty Mace");
            // Sells the mace directly on the server, with hashes built as the client would build
            // them, so the client still holds it.
            Assert.Equal(200, Server.Status(HttpMethod.Post, "api/laz/sell", Sale(mace, InventoryHash(inventory), SoldHash(inventory, mace))));
            Assert.Contains(GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory, i => i.item.name == "Rusty Mace");

            // A 50-unit drag is too short to reload: after a second the client still has the mace.
            game.Do($"drag {CardPath(game, "Longsword")} 0 -50");
            game.TickFor(1f);
            Assert.Contains(GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory, i => i.item.name == "Rusty Mace");
            int cards = Cards(game).Length;
            // A 200-unit drag reloads the raider, after which the mace is gone from the client.
            game.Do($"drag {CardPath(game, "Longsword")} 0 -200");
            game.TickUntil(() => !GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory.Any(i => i.item.name == "Rusty Mace"), 10);
            // The grid shows the downloaded inventory: the sold card is gone, the others stay.
            game.TickUntil(() => !Cards(game).Contains("Rusty Mace"), 10);
            // Exactly one card fewer: the reload removed only the sold item.
            Assert.Equal(cards - 1, Cards(game).Length);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Hovering_an_item_shows_its_stats_beside_the_equipped_item_of_its_slot()
        {
            var game = OpenInventory();
            game.Do($"hover {CardPath(game, "Rusty Mace")}");
            // Waits until the equipped item's column of the info panel shows.
            game.TickUntil(() => game.List().Contains($"{Inv}/ItemInfo/EquippedName"), 5);

            Assert.Equal("Rusty Mace (Lvl 6)", Text($"{Inv}/ItemInfo/Name"));
            Assert.Equal("Common gear - Main Hand", Text($"{Inv}/ItemInfo/Rarity"));
            // The total if worn: the gear's strength with the mace (3) in place of the sword (12 and its garnet), plus the base 7.
            Assert.Equal("+3 Strength  (Total: 33)\n", Text($"{Inv}/ItemInfo/Stats"));
            Assert.Equal("Longsword (Lvl 14) (Cut Garnet)", Text($"{Inv}/ItemInfo/EquippedName"));
            Assert.StartsWith("+12 Strength", Text($"{Inv}/ItemInfo/EquippedStats"));
            Assert.Equal("Req. Class: Knight", Text($"{Inv}/ItemInfo/EquippedClassReq"));

            // Hovering something other than a card hides the whole info panel.
            game.Do($"hover {Inv}/Tabs/Runes");
            Assert.DoesNotContain($"{Inv}/ItemInfo/", game.List());

            // A rune's description is its ability's text tooltip.
            game.Do($"click {Inv}/Tabs/Runes");
            game.Do($"hover {CardPath(game, "Rune of Enflame")}");
            game.TickUntil(() => game.List().Contains($"{Inv}/ItemInfo/Description"), 5);
            // The rune's description must equal the tooltip text for its ability.
            Assert.Equal(Tooltips.GetDescriptionOnly("rune_enflame"), Text($"{Inv}/ItemInfo/Description"));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_potions_tab_lists_the_potions_of_the_balance_with_their_counts()
        {
            var game = OpenInventory();
            game.Do($"click {Inv}/Tabs/Potions");
            // Waits until the potions' path text occurs exactly three times in the list.
            game.TickUntil(() => Regex.Matches(game.List(), "/Potions/Potion").Count == 3, 10);

            string screen = game.List();
            // Repeated object names get "#2", "#3" suffixes in `list`, which tells the three
            // potion entries apart.
            Assert.Contains($"{Inv}/Scroll/Potions/Potion(Clone)/Amount \"5\"", screen);
            Assert.Contains($"{Inv}/Scroll/Potions/Potion(Clone)#2/Amount \"2\"", screen);
            Assert.Contains($"{Inv}/Scroll/Potions/Potion(Clone)#3/Amount \"1\"", screen);
            // The potions tab shows no item cards.
            Assert.Empty(Cards(game));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Buying_a_scroll_in_the_stash_raises_its_count_and_lowers_the_AURUM()
        {
            var game = OpenStash();
            int scrolls = Scrolls();
            BigInteger aurum = Aurum();
            // The stash shows the server's scroll count as "Your Balance".
            Assert.Contains($"{Scroll}/Amount \"Your Balance: {scrolls}\"", game.List());

            game.Do($"set {Scroll}/Bundle 5");
            // A bundle of 5 costs 1250, so one scroll costs 250.
            Assert.Equal("1250", Text($"{Scroll}/Price"));
            game.Do($"set {Scroll}/Bundle 1", $"click {Scroll}/BuyButton");
            game.TickUntil(() => Scrolls() == scrolls + 1 && Text($"{Scroll}/Amount") == $"Your Balance: {scrolls + 1}", 10);

            // One scroll takes 250 AURUM from the server's balance, counted in units of 10^18.
            Assert.Equal(aurum - 250 * Unit, Aurum());
            // The stash's AURUM text shows the new balance to two decimals.
            game.TickUntil(() => Text("Canvas/Stash/Aurum") == Format(aurum - 250 * Unit), 5);
            Assert.DoesNotContain("Canvas/Stash/Warning", game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_bundle_beyond_the_balance_shows_the_warning_and_buys_nothing()
        {
            var game = OpenStash();
            int scrolls = Scrolls();
            BigInteger aurum = Aurum();

            game.Do($"set {Scroll}/Bundle 20", $"click {Scroll}/BuyButton"); // 5000 AURUM
            // The client refuses on its own: the warning shows at once, before any server answer.
            Assert.Contains("Canvas/Stash/Warning/Text \"Not enough AURUM\"", game.List());
            game.TickFor(1f);
            // A second later nothing has changed on the server.
            Assert.Equal(scrolls, Scrolls());
            Assert.Equal(aurum, Aurum());
            game.TickFor(1.5f);
            // The warning clears by itself, some time within 2.5 seconds of the click.
            Assert.DoesNotContain("Canvas/Stash/Warning", game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void When_the_server_refuses_a_purchase_for_lack_of_AURUM_the_warning_shows_and_its_counts_come_back()
        {
            var game = OpenStash();
            int scrolls = Scrolls();
            BigInteger aurum = Aurum();
            // The client believes it is rich: it sends the purchase and shows it at once; the server answers 402.
            GameManager.StashCurrency.Balance.BalanceCurrency["AURUM"] = (aurum * 10).ToString();

            game.Do($"set {Scroll}/Bundle 20", $"click {Scroll}/BuyButton");
            game.TickUntil(() => game.List().Contains("Canvas/Stash/Warning/Text \"Not enough AURUM\""), 10);
            // The stash and the balance are downloaded again: the client's balance is the server's once more.
            game.TickUntil(() => GameManager.StashCurrency.Balance.BalanceCurrency["AURUM"] == aurum.ToString(), 10);
            game.TickUntil(() => Text($"{Scroll}/Amount") == $"Your Balance: {scrolls}" && Text("Canvas/Stash/Aurum") == Format(aurum), 10);

            Assert.Equal(scrolls, Scrolls());
            Assert.Equal(aurum, Aurum());
            // Asked directly for 1000 scrolls, the server answers 402, confirming the refusal is
            // its own.
            Assert.Equal(402, Server.Status(HttpMethod.Post, "api/stash/purchase", "{\"sku\":\"GAME_SCROLL_OF_KNOWLEDGE_0002\",\"count\":1000}"));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Laz_buys_the_chosen_items_in_his_range_for_the_price_he_quotes()
        {
            var game = OpenInventory();
            game.Do("click Canvas/RaiderMenu/EquippedItems/LazButton");
            // Waits for the Laz scene and its cards before reading the balance, so the baseline is
            // taken in the shop.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Laz" && LazCards(game).Length > 0, 15);
            BigInteger aurum = Aurum();

            // Laz's level range for this raider is shown as "5 - 11".
            Assert.Equal("5 - 11", Text("Canvas/LevelRange"));
            var cards = LazCards(game);
            Assert.Contains("Rusty Mace", cards);
            Assert.Contains("Frayed Cloak", cards);
            // Worn gear, runes and gems are not offered for sale.
            Assert.DoesNotContain("Longsword", cards); // worn
            Assert.DoesNotContain("Rune of Stone Skin", cards);
            Assert.DoesNotContain("Amber Gem", cards);

            game.Do($"click {LazCardPath(game, "Rusty Mace")}", $"click {LazCardPath(game, "Frayed Cloak")}");
            game.TickUntil(() => game.List().Contains("Canvas/SalesPanel/SellButton \"Sell for 20\""), 10); // 6 x 1 + 7 x 2
            // The cloak is listed in the sales panel as its second entry.
            Assert.Contains("Canvas/SalesPanel/Scroll/Items/0/1 : Frayed Cloak", game.List());
            // Clicking a chosen card again takes it out of the sale, leaving the mace's price of
            // 6.
            game.Do($"click {LazCardPath(game, "Frayed Cloak")}");
            game.TickUntil(() => game.List().Contains("Canvas/SalesPanel/SellButton \"Sell for 6\""), 10);
            game.Do("click Canvas/SalesPanel/SellButton");
            // After the sale the button resets to "Choose Item".
            game.TickUntil(() => game.List().Contains("Canvas/SalesPanel/SellButton \"Choose Item\""), 10);
            // Gives the sale's follow-up updates time to land before the server and screen checks.
            game.TickFor(1.5f);

            var names = Server.Raider(101)["inventory"].AsArray().Select(e => (string)e["item"]["name"]).ToList();
            Assert.DoesNotContain("Rusty Mace", names);
            Assert.Contains("Frayed Cloak", names);
            // The server credited exactly 6 AURUM, in units of 10^18.
            Assert.Equal(aurum + 6 * Unit, Aurum());
            Assert.DoesNotContain("Rusty Mace", LazCards(game));
            Assert.Equal(Format(aurum + 6 * Unit), Text("Canvas/Aurum"));

            // The items kept are read again after the sale, with Unity's JSON reader (an empty socket is an empty gem there).
            game.Do($"hover {LazCardPath(game, "Frayed Cloak")}");
            game.TickUntil(() => game.List().Contains("Canvas/ItemInfo/_currentlyItemStats"), 5);
            // The kept cloak's info still shows after the inventory is read again following the
            // sale.
            Assert.Equal("Frayed Cloak (Lvl 7)", Text("Canvas/ItemInfo/_currentlyItemName"));
            Assert.StartsWith("+2 Agility", Text("Canvas/ItemInfo/_currentlyItemStats"));

            // A full pull downloads the raider again and stays with Laz.
            game.Do($"drag {LazCardPath(game, "Frayed Cloak")} 0 -200");
            game.TickFor(2f);
            Assert.Equal("Laz", SceneManager.GetActiveScene().name);
            // The pull reloads but stays in the Laz scene, and the cloak keeps its card.
            Assert.Contains("Frayed Cloak", LazCards(game)); // the grid keeps its cards

            game.Do("click Canvas/ExitButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15);
            // On return to the main menu, the client's raider no longer holds the sold mace.
            Assert.DoesNotContain(GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory, i => i.item.name == "Rusty Mace");
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_dungeon_cards_loot_button_lists_that_dungeons_loot()
        {
            var game = Game.Start().LogIn();
            // Waits for both the key count and the Adventures button before clicking.
            game.TickUntil(() => game.List().Contains("Dungeon Keys: ") && game.List().Contains("Canvas/RaiderSelector/AdventuresButton"), 15);
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            // The second dungeon card, by its "#2" suffix.
            const string card = "Canvas/Adventures/Dungeons/Scroll/Content/DungeonCard(Clone)#2";
            game.TickUntil(() => game.List().Contains($"{card}/Title \"Glimmer of Hope\""), 10);

            game.Do($"click {card}/LootButton");
            string screen = game.List();
            // The expected loot is read from the server, keyed by the dungeon's upper-case name.
            var loot = Server.Get("api/dungeons/loot")["GLIMMER_OF_HOPE"].AsArray();
            for (int i = 0; i < loot.Count; i++)
            {
                // Card 0 has no suffix and card i has "#(i+1)", following how `list` names
                // repeated objects.
                string path = "Canvas/Adventures/LootPopup/Cards/LootCard(Clone)" + (i == 0 ? "" : "#" + (i + 1));
                Assert.Contains($"{path}/Name \"{loot[i]["name"]}\"", screen);
                Assert.Contains($"{path}/Affinity \"{loot[i]["statAffinity"]}\"", screen);
            }
            // No card beyond the last loot entry, so the popup shows exactly the server's list.
            Assert.DoesNotContain($"LootCard(Clone)#{loot.Count + 1}/", screen);

            game.Do("click Canvas/Adventures/LootPopup/CloseButton");
            // Closing removes the popup from the list entirely.
            Assert.DoesNotContain("LootPopup", game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // --- the Player's side ---

        private static readonly BigInteger Unit = BigInteger.Pow(10, 18);

        /// <summary>Logs in, opens Sir Aldric's raider menu and its inventory tab.</summary>
        private static Game OpenInventory()
        {
            // Waits until the selector names Sir Aldric, so the menu opens on the raider the tests
            // expect.
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/SelectedRaiderName \"Sir Aldric\""), 15);
            game.Do("click Canvas/RaiderSelector/EquipmentButton", "click Canvas/Menus/MenuBase/MainPanel/NavBar/Inventory_button");
            game.TickUntil(() => Cards(game).Length > 0, 10);
            return game;
        }

        private static Game OpenStash()
        {
            var game = Game.Start().LogIn();
            // Waits for the stash button and for both the balance and the stash products, since
            // the stash screen reads them.
            game.TickUntil(() => game.List().Contains("Canvas/StashButton") && GameManager.StashCurrency.Balance != null
                && GameManager.StashCurrency.Stash?.ProductsStash != null, 15);
            game.Do("click Canvas/StashButton");
            // Waits until the scroll's balance line shows.
            game.TickUntil(() => game.List().Contains($"{Scroll}/Amount \"Your Balance:"), 10);
            return game;
        }

        /// <summary>
        /// Cards of the raider menu's inventory tab.
        /// </summary>
        private static string[] Cards(Game game) => CardNames(game, $"{Inv}/Scroll/Items");

        /// <summary>
        /// Cards of Laz's grid, which uses a different path.
        /// </summary>
        private static string[] LazCards(Game game) => CardNames(game, "Canvas/InventoryPanel/Scroll/Items");

        /// <summary>The grid's cards in order, as item names (a card is named "index : item").</summary>
        private static string[] CardNames(Game game, string grid) =>
            Regex.Matches(game.List(), $@"^button\s+{Regex.Escape(grid)}/\d+/\d+ : (.+?) *$", RegexOptions.Multiline)
                .Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Full path of a card in the inventory tab, ready for a click, hover or drag.
        /// </summary>
        private static string CardPath(Game game, string item) => Path(game, $"{Inv}/Scroll/Items", item);

        private static string LazCardPath(Game game, string item) => Path(game, "Canvas/InventoryPanel/Scroll/Items", item);

        /// <summary>
        /// Returns the whole "grid/n/n : item" path; Groups[1].Value is empty when no card matches.
        /// </summary>
        private static string Path(Game game, string grid, string item) =>
            Regex.Match(game.List(), $@"^button\s+({Regex.Escape(grid)}/\d+/\d+ : {Regex.Escape(item)}) *$", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>
        /// The card's socketSlot child, active only where the item holds a gem.
        /// </summary>
        private static GameObject Socket(Game game, string item) => ConsoleActions.Find(CardPath(game, item)).transform.Find("socketSlot").gameObject;

        /// <summary>A text as shown, without its rich-text tags.</summary>
        private static string Text(string path) => Regex.Replace(ConsoleActions.Find(path).GetComponent<TMP_Text>().text, "<[^>]*>", "");

        /// <summary>
        /// Divides as a double and formats with two decimals in the invariant culture: 1234.5 ×
        /// 10^18 gives "1234.50".
        /// </summary>
        private static string Format(BigInteger aurum) => ((double)aurum / 1e18).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// The server's count of the scroll SKU in the stash's products.
        /// </summary>
        private static int Scrolls() => (int)Server.Get("api/stash")["products"]["GAME_SCROLL_OF_KNOWLEDGE_0002"];

        /// <summary>
        /// The server sends AURUM as a decimal string, parsed into a BigInteger so 10^18 units do
        /// not overflow.
        /// </summary>
        private static BigInteger Aurum() => BigInteger.Parse((string)Server.Get("api/balance")["balance"]["AURUM"]);

        // A Laz sale of Sir Aldric's item at this index, as the client sends it.
        private static string Sale(int index, string inventoryHash, string soldHash) =>
            $"{{\"id\":101,\"itemIds\":\"{index}\",\"unity_inventory_hash\":\"{inventoryHash}\",\"unity_soldItems_hash\":\"{soldHash}\"}}";

        // The client's ItemHashGenerator over the server's inventory: Json.NET text, MD5 as hex.
        private static string InventoryHash(JsonArray inventory) => Md5("[" + string.Join(",", inventory
            .Where(e => (int)e["item"]["level"] > 0)
            .Select(e => $"{{\"internalName\":\"{e["item"]["internalName"]}\",\"level\":{e["item"]["level"]}}}")) + "]");

        /// <summary>
        /// The sold-item hash over one item: its internal name, level and six stats in alphabetical
        /// order.
        /// </summary>
        private static string SoldHash(JsonArray inventory, int index)
        {
            var item = inventory[index]["item"];
            // Negative stats are clamped to zero: a strength of -2 is written as 0.
            string stats = string.Join(",", new[] { "agility", "charm", "intelligence", "luck", "strength", "wisdom" }
                .Select(s => $"\"{s}\":{Math.Max(0, (int)item["stats"][s])}"));
            // Written as an array of one object, matching the shape of the inventory hash.
            return Md5($"[{{\"internalName\":\"{item["internalName"]}\",\"level\":{item["level"]},\"stats\":{{{stats}}}}}]");
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes as lower-case hex.
        /// </summary>
        private static string Md5(string text) =>
            Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        /// <summary>The server stand-in read and asked directly, as the account's own session.</summary>
        private static class Server
        {
            /// <summary>
            /// The raider with its inventory, as the server holds it.
            /// </summary>
            public static JsonNode Raider(int tokenId) => Get($"api/raider?id={tokenId}&inventory=true");

            public static JsonNode Get(string path) => JsonNode.Parse(Send(HttpMethod.Get, path, null));

            /// <summary>
            /// Each request logs in through Game.Server and reads the body synchronously.
            /// </summary>
            public static string Send(HttpMethod method, string path, string body) =>
                Game.Server().Send(Request(method, path, body)).Content.ReadAsStringAsync().Result;

            /// <summary>
            /// Returns only the status code, so a refusal such as 402 can be asserted instead of
            /// failing the request.
            /// </summary>
            public static int Status(HttpMethod method, string path, string body) => (int)Game.Server().Send(Request(method, path, body)).StatusCode;

            private static HttpRequestMessage Request(HttpMethod method, string path, string body)
            {
                var request = new HttpRequestMessage(method, path);
                // GET requests pass a null body and are sent with no content.
                if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                return request;
            }
        }
    }
}
