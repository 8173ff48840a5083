/*
 * Plays the trading screens end to end through Game's text commands (click, set, type, hover),
 * then reads back the screen dump, the account's raider inventories and, for some checks, the
 * server's HTTP API. OpenTrades logs in and opens the trade list, whose three starting rows are a
 * received proposal, a completed trade and a pending proposal of mine with only a Cancel button.
 * NewTrade goes on from there to trade creation with my raider chosen and a recipient searched.
 * Every wait is a TickUntil with a limit, and most tests end by requiring PlayerLoop to have
 * gathered no exceptions.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>
    /// Trading from the Player: the list (main menu → Trades), accept / reject / cancel, and creating trades. These tests
    /// change the server's trades and inventories, so each one runs against a fresh server and leaves a fresh one behind.
    /// </summary>
    public class TradingTests
    {
        /// <summary>
        /// Prefix of every trade list row path; a row's Cell index is its position under the
        /// current filter, so the same trade can change index when the filter changes.
        /// </summary>
        private const string Rows = "Canvas/Listing/Scroller/Container/";
        /// <summary>
        /// The dropdown label of my raider #101, which NewTrade and the accept test pick from
        /// MyRaiders.
        /// </summary>
        private const string Aldric = "(#101) Sir Aldric - Level 12";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts against a fresh server.
        /// </summary>
        public TradingTests() => Game.FreshServer();

        [Fact]
        public void The_trade_list_shows_the_accounts_trades_with_expiry_status_fee_and_filters()
        {
            var game = OpenTrades();
            // Each item shows once its icon is downloaded.
            game.TickUntil(() => game.List().Contains("Cell 0/MySide/Item/EquippedCue"), 10);
            string screen = game.List();

            Assert.Contains("Canvas/TradeHome/Fee \"Aurum fee per trade: 25\"", screen);
            Assert.Contains("Canvas/TradeHome/Aurum \"2500.00\"", screen);
            Assert.Contains(Rows + "Cell 0/Initiator \"Received proposal\"", screen);
            Assert.Contains(Rows + "Cell 0/MySide/Designator \"My Raider #101\"", screen);
            Assert.Contains(Rows + "Cell 0/TheirSide/Designator \"Their Raider #4077\"", screen);
            // Matched by regex since the remaining hours are counted from now; either 65 or 66
            // passes.
            Assert.Matches(Regex.Escape(Rows) + "Cell 0/Expiry \"Expires: 6[56] hours\"", screen);
            Assert.Contains(Rows + "Cell 0/MySide/Item/EquippedCue \"Equipped\"", screen); // the Silver Band 101 wears
            Assert.Contains(Rows + "Cell 0/PositiveButton \"Accept\"", screen);
            Assert.Contains(Rows + "Cell 0/NegativeButton \"Reject\"", screen);
            Assert.Contains(Rows + "Cell 1/Status \"Completed\"", screen);
            Assert.Contains(Rows + "Cell 2/NegativeButton \"Cancel\"", screen);
            // My own proposal can be cancelled but not accepted, so it has no PositiveButton.
            Assert.DoesNotContain(Rows + "Cell 2/PositiveButton", screen);
            game.Do("hover " + Rows + "Cell 0/TheirSide/Item");
            // Hovering an item opens the ItemInfo tooltip, and Tooltip strips the rarity colour
            // tag so only the name and level are compared.
            game.TickUntil(() => Tooltip(game) == "Moonlit Katana (Lvl 16)", 5);
            game.Do("hover " + Rows + "Cell 0/MySide/Item");
            game.TickUntil(() => Tooltip(game) == "Silver Band (Lvl 12)", 5);

            game.Do("set Canvas/Listing/Filter Completed");
            screen = game.List();
            Assert.Contains(Rows + "Cell 0/Status \"Completed\"", screen);
            // With the Completed filter the completed trade moves up to Cell 0 and is the only
            // row.
            Assert.DoesNotContain(Rows + "Cell 1", screen);

            game.Do("set Canvas/Listing/Filter --Rejected");
            Assert.Contains("Canvas/Listing/EmptyCue \"No trades\"", game.List());

            // Back to Pending, then a refresh. The wait ends when the button reads plain Refresh
            // with no suffix such as (disabled) after its label. The list then keeps the received
            // proposal in Cell 0 and my proposal, now Cell 1.
            game.Do("set Canvas/Listing/Filter Pending", "click Canvas/TradeHome/RefreshButton");
            game.TickUntil(() => game.List().Contains("Canvas/TradeHome/RefreshButton \"Refresh\"\n"), 10);
            screen = game.List();
            Assert.Contains(Rows + "Cell 1/NegativeButton \"Cancel\"", screen);
            Assert.DoesNotContain(Rows + "Cell 2", screen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Accepting_a_received_trade_swaps_the_items_and_my_raiders_inventory_shows_it()
        {
            var game = OpenTrades();

            game.Do("click " + Rows + "Cell 0/PositiveButton");
            // Accepting turns the row's status to Completed, then the test waits again until
            // raider 101's inventory in GameManager holds the katana.
            game.TickUntil(() => game.List().Contains(Rows + "Cell 0/Status \"Completed\""), 10);
            game.TickUntil(() => GameManager.PlayerRaiders.AccountRaiders.GetRaiderById(101).raiderData.inventory
                .Any(i => i.item.name == "Moonlit Katana"), 10);
            // The swap goes both ways: the Silver Band offered from my side has left raider 101.
            Assert.DoesNotContain(GameManager.PlayerRaiders.AccountRaiders.GetRaiderById(101).raiderData.inventory, i => i.item.name == "Silver Band");

            // Opening trade creation again shows the items from their new owners' side: Aldric now
            // lists the katana and raider 4077 the Silver Band.
            game.Do("click Canvas/TradeHome/NewTradeButton");
            game.TickUntil(() => game.List().Contains("Canvas/TradeUI/MyItems/Scroller"), 10);
            game.Do("set Canvas/TradeUI/MyRaiders " + Aldric);
            game.TickUntil(() => game.List().Contains("\"Moonlit Katana\""), 10);
            game.Do("type Canvas/TradeUI/RecipientToken 4077", "click Canvas/TradeUI/SearchButton");
            game.TickUntil(() => game.List().Contains("TheirItems/Scroller/Container/Cell 0 \"Silver Band\""), 10);
            Assert.DoesNotContain("TheirItems/Scroller/Container/Cell 0 \"Moonlit Katana\"", game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Rejecting_a_received_trade_and_cancelling_my_proposal_change_their_status()
        {
            var game = OpenTrades();

            game.Do("click " + Rows + "Cell 0/NegativeButton");
            game.TickUntil(() => game.List().Contains(Rows + "Cell 0/Status \"Rejected\""), 10);
            // Cell 2 is my own pending proposal, whose only button cancels it.
            game.Do("click " + Rows + "Cell 2/NegativeButton");
            game.TickUntil(() => game.List().Contains(Rows + "Cell 2/Status \"Cancelled\""), 10);

            game.Do("set Canvas/Listing/Filter Failures");
            string screen = game.List();
            Assert.Contains(Rows + "Cell 0/Status \"Rejected\"", screen);
            // Under Failures the completed trade is hidden, so the cancelled proposal moves from
            // Cell 2 to Cell 1.
            Assert.Contains(Rows + "Cell 1/Status \"Cancelled\"", screen);
            // Nothing moved: Sir Aldric still wears the Silver Band.
            Assert.Contains(GameManager.PlayerRaiders.AccountRaiders.GetRaiderById(101).raiderData.inventory, i => i.item.name == "Silver Band");
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_trade_to_another_players_raider_is_created_and_listed_as_my_pending_proposal()
        {
            var game = NewTrade(Aldric, "4077");

            // Do runs several commands in order, and CellPath finds each item's row by its quoted
            // name rather than a fixed index.
            game.Do("click " + CellPath(game, "MyItems", "Iron Dagger"), "click " + CellPath(game, "TheirItems", "Moonlit Katana"));
            // The newline right after the label means the button has no (disabled) suffix once one
            // item is picked on each side.
            Assert.Contains("Canvas/TradeUI/TradeButton \"Submit Trade\"\n", game.List());
            game.Do("hover Canvas/TradeUI/TheirItems/Slot");
            game.TickUntil(() => Tooltip(game) == "Moonlit Katana (Lvl 16)", 5);
            game.Do("click Canvas/TradeUI/TradeButton");
            // A fourth row after the three starting trades appears once the submission is listed.
            game.TickUntil(() => game.List().Contains(Rows + "Cell 3/"), 10);

            string screen = game.List();
            Assert.Equal("TradeHome", SceneManager.GetActiveScene().name);
            Assert.Contains(Rows + "Cell 3/Initiator \"My proposal\"", screen);
            Assert.Contains(Rows + "Cell 3/MySide/Designator \"My Raider #101\"", screen);
            // A proposal made now shows 71 hours, against the 65 or 66 of the older one in Cell 0.
            Assert.Contains(Rows + "Cell 3/Expiry \"Expires: 71 hours\"", screen);
            Assert.Contains(Rows + "Cell 3/NegativeButton \"Cancel\"", screen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_raider_menus_trade_shortcut_opens_trade_creation_with_that_raider_chosen()
        {
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/EquipmentButton"), 15);
            // Roster Cell 4 is Wren, raider #103, as the main menu test also shows.
            game.Do("click Canvas/Roster/Scroller/Container/Cell 4/backer");
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/SelectedRaiderName \"Wren\""), 10);
            game.Do("click Canvas/RaiderSelector/EquipmentButton");
            game.TickUntil(() => game.List().Contains("Canvas/RaiderMenu/EquippedItems/TradeButton"), 10);

            game.Do("click Canvas/RaiderMenu/EquippedItems/TradeButton");
            game.TickUntil(() => game.List().Contains("Canvas/TradeUI/MyItems/Scroller/Container/Cell 0 "), 10);

            // The dropdown stands at index 2, Wren's entry, so the shortcut chose the raider the
            // menu was opened for.
            Assert.Contains("dropdown Canvas/TradeUI/MyRaiders = 2 \"(#103) Wren - Level 2\"", game.List());
            // The raider id handed through TradeManager has been reset to -1 by the time trade
            // creation is showing.
            Assert.Equal(-1, GameManager.TradeManager.raiderIdToLoadOnStart);
            // (The raider menu's own parts are checked by its tests.)
            Assert.DoesNotContain(PlayerLoop.Exceptions, e => e.ToString().Contains("Trade"));
        }

        [Fact]
        public void A_trade_to_my_own_raider_costs_the_fee_and_completes_at_once()
        {
            // 103 is one of my own raiders (Wren), so the button reads Complete Trade and stays
            // disabled until items are chosen.
            var game = NewTrade(Aldric, "103");
            Assert.Contains("Canvas/TradeUI/TradeButton \"Complete Trade\" (disabled)", game.List());

            game.Do("click " + CellPath(game, "MyItems", "Iron Dagger"), "click " + CellPath(game, "TheirItems", "Onyx"));
            game.Do("click Canvas/TradeUI/TradeButton");
            game.TickUntil(() => game.List().Contains(Rows + "Cell 3/"), 10);

            Assert.Contains(Rows + "Cell 3/Status \"Completed\"", game.List());
            using var http = Http();
            // The 2500 AURUM balance minus the 25 fee leaves 2475, given in base units with
            // eighteen zeros like the 24 AURUM figure in the next test.
            Assert.Equal("2475000000000000000000", (string)Get(http, "api/balance")["balance"]["AURUM"]);
            var wren = Get(http, "api/raider?id=103&inventory=true");
            // The dagger reached Wren marked as traded, and the Onyx went the other way.
            Assert.Contains(wren["inventory"].AsArray(), e => (string)e["item"]["name"] == "Iron Dagger" && (bool)e["item"]["traded"]);
            Assert.DoesNotContain(wren["inventory"].AsArray(), e => (string)e["item"]["name"] == "Onyx");
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_trade_to_my_own_raider_without_the_fee_in_AURUM_is_refused()
        {
            var game = NewTrade(Aldric, "103");
            // Only the client's cached balance is lowered and the server's stays as it was, so the
            // refusal comes from the client.
            GameManager.StashCurrency.Balance.BalanceCurrency["AURUM"] = "24000000000000000000"; // 24 AURUM, the fee is 25

            game.Do("click " + CellPath(game, "MyItems", "Iron Dagger"), "click " + CellPath(game, "TheirItems", "Onyx"), "click Canvas/TradeUI/TradeButton");

            Assert.Contains("Canvas/TradeUI/TradeButton \"Not Enough AURUM\" (disabled)", game.List());
            Assert.Equal("TradeCreation", SceneManager.GetActiveScene().name);
            using var http = Http();
            // Still the three starting trades: nothing reached the server.
            Assert.Equal(3, Get(http, "api/trades").AsArray().Count);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void An_unknown_token_id_finds_no_recipient_and_leaves_the_trade_button_off()
        {
            var game = NewTrade(Aldric, "4077");
            game.Do("click " + CellPath(game, "MyItems", "Iron Dagger"), "click " + CellPath(game, "TheirItems", "Moonlit Katana"));
            // Editing the id drops the items chosen from the raider found before.
            game.Do("type Canvas/TradeUI/RecipientToken 99999");
            Assert.Contains("Canvas/TradeUI/TradeButton \"Submit Trade\" (disabled)", game.List());
            game.Do("click Canvas/TradeUI/SearchButton");
            // The search has finished when the button reads plain Search again.
            game.TickUntil(() => game.List().Contains("Canvas/TradeUI/SearchButton \"Search\"\n"), 10);

            string screen = game.List();
            // No raider matched, so the other side lists no items and the button stays off.
            Assert.DoesNotContain("TheirItems/Scroller/Container/Cell", screen);
            Assert.Contains("Canvas/TradeUI/TradeButton \"Submit Trade\" (disabled)", screen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // The game at the trade list, from the main menu's trades button.
        private static Game OpenTrades()
        {
            var game = Game.Start().LogIn();
            // Trades (1) shows the main menu has loaded the account's trades.
            game.TickUntil(() => game.List().Contains("Canvas/TradesButton \"Trades (1)\""), 15);
            // The trade list reads the AURUM balance the main menu downloads.
            game.TickUntil(() => GameManager.StashCurrency.Balance != null, 10);
            game.Do("click Canvas/TradesButton");
            // Cell 2 is the last of the three starting rows, and the fee label shows the trade
            // home has read its fee.
            game.TickUntil(() => game.List().Contains(Rows + "Cell 2/") && game.List().Contains("Aurum fee per trade"), 10);
            return game;
        }

        // The game at trade creation with my raider chosen and the recipient searched.
        private static Game NewTrade(string myRaider, string recipient)
        {
            var game = OpenTrades();
            game.Do("click Canvas/TradeHome/NewTradeButton");
            game.TickUntil(() => game.List().Contains("Canvas/TradeUI/MyItems/Scroller/Container/Cell 0"), 10);
            game.Do("set Canvas/TradeUI/MyRaiders " + myRaider);
            // Every caller picks Aldric, whose items include the Iron Dagger, so its name shows
            // the selection has loaded.
            game.TickUntil(() => game.List().Contains("\"Iron Dagger\""), 10);
            game.Do("type Canvas/TradeUI/RecipientToken " + recipient, "click Canvas/TradeUI/SearchButton");
            // The recipient search is done once their side lists a first row.
            game.TickUntil(() => game.List().Contains("Canvas/TradeUI/TheirItems/Scroller/Container/Cell 0"), 10);
            return game;
        }

        // The item the tooltip shows (its name without the rarity colour), or null when it is closed.
        private static string Tooltip(Game game)
        {
            // The verbatim string doubles its quotes; group 1 is the text inside the colour tag.
            var match = Regex.Match(game.List(), @"Canvas/ItemInfo/Name ""<color=#\w+>(.*)</color>""");
            // No match means no ItemInfo name on screen, so callers polling with TickUntil keep
            // waiting.
            return match.Success ? match.Groups[1].Value : null;
        }

        // The path of the item row showing the item, on my side or theirs.
        private static string CellPath(Game game, string panel, string item)
        {
            // The item name is escaped so any special characters in it match literally; group 1 is
            // the row path without the label.
            var match = Regex.Match(game.List(), $@"(Canvas/TradeUI/{panel}/Scroller/Container/Cell \d+) ""{Regex.Escape(item)}""");
            // Fails here, naming the item and panel, instead of returning a path the click would
            // not find.
            Assert.True(match.Success, $"no row for {item} in {panel}");
            return match.Groups[1].Value;
        }

        // A client of the server stand-in, logged in as the seed's account.
        private static HttpClient Http() => Game.Server();

        /// <summary>
        /// Blocks on Result for the body, since the tests run synchronously, and parses it as a
        /// JsonNode for indexing.
        /// </summary>
        private static JsonNode Get(HttpClient http, string path) => JsonNode.Parse(http.GetStringAsync(path).Result);
    }
}
