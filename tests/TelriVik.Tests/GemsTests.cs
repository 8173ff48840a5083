/*
 * Drives the gem screens through the Player's console actions and checks each result twice: on
 * screen, by matching regular expressions against the `list` output, and on the server, through a
 * separate HTTP session of the same account. Each test starts from MainMenu, which restarts the
 * server from its seed and logs in. It then opens either the GemReveal scene (reveal and fuse) or
 * the Socketing scene (socket and unsocket), acts, and uses TickUntil to wait until the screen
 * shows the expected counts before it asks the server. Starting counts are read at the beginning
 * of each test, so the assertions are relative to them and not to fixed seed numbers. ServerGet
 * and ServerPost log in again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>
    /// Gems, from the Player: the main menu's gem button (reveal and fuse) and the raider menu's Socketing shortcut (socket
    /// and unsocket). Nyx (102) holds the socketing items (seed.json: Bronze Circlet, free; Thorn Whip, a Diamond in it).
    /// The server is shared by the whole run, so each test reads the counts it starts from.
    /// </summary>
    public class GemsTests
    {
        private const string Reveal = "Canvas/GemReveal";
        private const string FuseList = "Canvas/Fuse/Scroller/Container";
        private const string ItemList = "Canvas/Socketing/Items/Scroller/Container";
        private const string GemList = "Canvas/Socketing/SocketPanel/Gems/Scroller/Container";
        /// <summary>
        /// The label the raider selectors of the reveal and fuse panels show for raider 103; the
        /// "set" action picks the option with this exact text.
        /// </summary>
        private const string Wren = "(#103) Wren - Level 2";
        private const string Inventory = "Canvas/RaiderMenu/Inventory/InventoryMenu";

        [Fact]
        public void Revealing_shows_the_gem_received_and_the_count_drops_and_with_none_left_it_is_refused()
        {
            var game = OpenGemReveal();
            int left = GemsLeft(game);
            int owned = Fusables(game).Sum(f => f.count);
            // This is a precondition. With no unrevealed gems the reveal below could not lower the
            // count, and the rest of the test would prove nothing.
            Assert.True(left >= 1, "the seed gives the account unrevealed gems");

            game.Do($"set {Reveal}/RevealRaider {Wren}", $"click {Reveal}/RevealButton");
            // All three conditions must hold in the same frame: one gem fewer left, one more gem
            // across all fuse rows, and exactly one revealed label. Waiting on any one of them
            // alone could read the screen halfway through its update.
            game.TickUntil(() => GemsLeft(game) == left - 1 && Fusables(game).Sum(f => f.count) == owned + 1 && Revealed(game).Count == 1, 10);

            // The newest entry of raider 103's inventory is taken to be the revealed gem. Its
            // rarity goes through Grade, so for example "uncommon" becomes the "Cut" shown in the
            // label.
            var gem = (JsonObject)ServerGet("api/raider?id=103&inventory=true")["inventory"].AsArray().Last()["item"];
            Assert.Equal($"{gem["name"]} ({Grade((string)gem["rarity"])})", Revealed(game).Single());
            // The server returns the balance as a string, hence the parse.
            Assert.Equal(left - 1, int.Parse((string)ServerGet("api/balance")["balance"]["UNREVEALED_GEM"]));

            // Another session reveals the rest: the screen still counts them, the server refuses, and the screen catches up.
            for (int i = 0; i < left - 1; i++) Assert.Equal(200, ServerPost("api/gems/reveal", "{\"raider_id\":103}"));
            // The other session has already spent every remaining gem, but this screen still
            // counts them, so the click is allowed. The wait expects the count to reach 0 and the
            // button to be disabled. It also expects all `left` revealed gems to appear in the
            // fuse totals.
            game.Do($"click {Reveal}/RevealButton");
            game.TickUntil(() => GemsLeft(game) == 0 && game.List().Contains($"button   {Reveal}/RevealButton \"Reveal\" (disabled)")
                && Fusables(game).Sum(f => f.count) == owned + left, 10);
            Assert.Empty(Revealed(game));
            // With nothing left, the server answers 402 Payment Required.
            Assert.Equal(402, ServerPost("api/gems/reveal", "{\"raider_id\":103}"));
            // PlayerLoop.Exceptions collects what game code threw during the frames; an empty list
            // means nothing failed along the way.
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Three_gems_of_a_kind_and_rarity_fuse_into_one_of_the_next_rarity()
        {
            var game = OpenGemReveal();
            // Single throws unless exactly one Rough Amber row exists, so a missing or split stack
            // fails here instead of in the counts below.
            var rough = Fusables(game).Single(f => f.grade == "Rough" && f.name == "Amber");
            // Sum over no rows gives 0, so having no Cut ambers yet is a valid start.
            int cut = Fusables(game).Where(f => f.grade == "Cut" && f.name == "Amber").Sum(f => f.count);
            Assert.True(rough.count >= 3, "Wren holds three rough ambers (seed.json)");

            game.Do($"set Canvas/Fuse/FuseRaider {Wren}", $"click {rough.cell}/FuseButton");
            // Three rough ambers go into one fuse. For example, 4 rough and 0 cut become 1 rough
            // and 1 cut.
            game.TickUntil(() => Count(game, "Rough", "Amber") == rough.count - 3 && Count(game, "Cut", "Amber") == cut + 1, 10);

            var counts = ServerGet("api/gems/count");
            Assert.Equal(cut + 1, (int)counts["GEM_AMBER-uncommon"]);
            // The key disappears once the count reaches zero. Indexing the missing key yields
            // null, which the cast keeps as null, and ?? turns it into 0.
            Assert.Equal(rough.count - 3, (int?)counts["GEM_AMBER-common"] ?? 0);
            Assert.Contains(ServerGet("api/raider?id=103&inventory=true")["inventory"].AsArray(),
                e => (string)e["item"]["internalName"] == "GEM_AMBER" && (string)e["item"]["rarity"] == "uncommon");
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Socketing_puts_the_chosen_gem_in_the_chosen_item_for_the_socket_price()
        {
            var game = OpenSocketing("Nyx Thornveil");
            double aurum = Balance(game);
            int emeralds = (int)ServerGet("api/gems/count")["GEM_EMERALD-uncommon"];
            // The price table must show the fee for each grade before anything is chosen; the Fee
            // line below is checked against it.
            Assert.Contains("Canvas/Socketing/SocketPanel/Prices \"Aurum Price to Socket\\nRough: 10\\nCut: 25\\nPristine: 50\\nEnchanted: 100\"", game.List());

            // The item is chosen first and then the gem; Row throws KeyNotFoundException if either
            // label is missing from its list.
            game.Do("click " + Row(game, ItemList, "Bronze Circlet"), "click " + Row(game, GemList, "Emerald"));
            // An uncommon emerald is a Cut gem, so the fee is 25, taken from the price table
            // above.
            Assert.Contains("Canvas/Socketing/SocketPanel/Fee \"Fee: 25\"", game.List());
            game.Do("click Canvas/Socketing/ConfirmButton");
            // After it is socketed, the circlet drops out of the item list, and the balance falls
            // by the fee.
            game.TickUntil(() => Near(Balance(game), aurum - 25) && !Rows(game, ItemList).ContainsKey("Bronze Circlet"), 10);

            var circlet = ServerGet("api/raider?id=102&inventory=true")["inventory"].AsArray().Select(e => e["item"])
                .Single(i => (string)i["name"] == "Bronze Circlet");
            Assert.Equal("GEM_EMERALD", (string)circlet["gem_sockets"]["SOCKET_ONE"]["internalName"]);
            Assert.Equal("uncommon", (string)circlet["gem_sockets"]["SOCKET_ONE"]["rarity"]);
            // One uncommon emerald is used up; the key may disappear at zero, as for the ambers.
            Assert.Equal(emeralds - 1, (int?)ServerGet("api/gems/count")["GEM_EMERALD-uncommon"] ?? 0);

            // The item's tooltip in the raider's inventory names its gem.
            game.Do("click Canvas/Socketing/ExitButton");
            // "Dungeon Keys:" appearing is the same readiness signal MainMenu waits for.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && game.List().Contains("Dungeon Keys:"), 10);
            SelectRaider(game, "Nyx Thornveil");
            // The raider menu opens first and then its inventory tab. Do adds a second of frames
            // after the EquipmentButton click so the menu's downloads land.
            game.Do("click Canvas/RaiderSelector/EquipmentButton", "click Canvas/Menus/MenuBase/MainPanel/NavBar/Inventory_button");
            string card = null;
            // Groups[1].Value is the empty string when nothing matches, so the loop keeps ticking
            // until the circlet's card path appears in the inventory grid.
            game.TickUntil(() => (card = Regex.Match(game.List(), $@"^button\s+({Inventory}/Scroll/Items/\d+/\d+ : Bronze Circlet) *$", RegexOptions.Multiline)
                .Groups[1].Value) != "", 10);
            game.Do("hover " + card);
            game.TickUntil(() => game.List().Contains($"{Inventory}/ItemInfo/Name"), 5);
            // The rich-text tags are stripped before comparing, and the name must end with the
            // gem's grade and kind.
            Assert.Equal("Bronze Circlet (Lvl 7) (Cut Emerald)",
                Regex.Replace(Player.ConsoleActions.Find($"{Inventory}/ItemInfo/Name").GetComponent<TMPro.TMP_Text>().text, "<[^>]*>", ""));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Unsocketing_empties_the_socket_and_the_popup_lists_the_gem_retrieved_or_destroyed()
        {
            var game = OpenSocketing("Nyx Thornveil");
            double aurum = Balance(game);
            // Nyx may hold no loose common diamonds, so a missing key counts as 0.
            int diamonds = (int?)ServerGet("api/gems/count")["GEM_DIAMOND-common"] ?? 0;
            // ModeButton switches to unsocketing, where the item list shows items that hold gems,
            // such as the Thorn Whip.
            game.Do("click Canvas/Socketing/ModeButton");
            game.TickUntil(() => Rows(game, ItemList).ContainsKey("Thorn Whip"), 5);

            game.Do("click " + Row(game, ItemList, "Thorn Whip"));
            Assert.Contains("Canvas/Socketing/UnsocketPanel/Queue/UnsocketSlot(Clone)/GemName \"Diamond\"", game.List());
            game.Do("click Canvas/Socketing/ConfirmButton");
            // The popup appears once the server has answered.
            game.TickUntil(() => game.List().Contains("Canvas/GemsPopup/Window/Title"), 10);

            string screen = game.List();
            bool retrieved = screen.Contains("Canvas/GemsPopup/Window/Retrieved/GemResultRow(Clone)/Name \"Diamond\"");
            bool destroyed = screen.Contains("Canvas/GemsPopup/Window/Destroyed/GemResultRow(Clone)/Name \"Diamond\"");
            // The gem must be in exactly one of the two lists, Retrieved or Destroyed; the test
            // accepts either outcome.
            Assert.True(retrieved ^ destroyed);
            string list = retrieved ? "Retrieved" : "Destroyed";
            Assert.Contains($"Canvas/GemsPopup/Window/{list}/GemResultRow(Clone)/Grade \"Rough\"", screen);
            Assert.Contains($"Canvas/GemsPopup/Window/{list}/GemResultRow(Clone)/Count \"1\"", screen);

            // Unsocketing costs 5 Aurum. The whip leaves the list because its only socket is now
            // empty.
            game.TickUntil(() => !Rows(game, ItemList).ContainsKey("Thorn Whip") && Near(Balance(game), aurum - 5), 10);
            var whip = ServerGet("api/raider?id=102&inventory=true")["inventory"].AsArray().Select(e => e["item"])
                .Single(i => (string)i["name"] == "Thorn Whip");
            Assert.Null(whip["gem_sockets"]["SOCKET_ONE"]);
            // The loose diamond count rises by one only when the gem was retrieved; a destroyed
            // gem leaves it unchanged.
            Assert.Equal(diamonds + (retrieved ? 1 : 0), (int?)ServerGet("api/gems/count")["GEM_DIAMOND-common"] ?? 0);

            game.Do("click Canvas/GemsPopup/Window/CloseButton");
            Assert.DoesNotContain("Canvas/GemsPopup/Window", game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Only_fusable_shows_just_the_stacks_of_three_below_epic()
        {
            var game = OpenGemReveal();
            var all = Fusables(game);
            // This is a precondition. At least one row must be one the filter hides, or the
            // comparison below could not tell the filter from no filter.
            Assert.Contains(all, f => f.count < 3 || f.grade == "Enchanted");

            game.Do("set Canvas/Fuse/OnlyOpenFuses on");
            game.Ticks(3);
            var open = Fusables(game);
            // The filtered rows must be exactly the rows with 3 or more gems whose grade is not
            // Enchanted, in the same order.
            Assert.Equal(all.Where(f => f.count >= 3 && f.grade != "Enchanted").Select(f => (f.grade, f.name)), open.Select(f => (f.grade, f.name)));
            Assert.All(open, f => Assert.Contains($"button   {f.cell}/FuseButton \"Fuse\"", game.List()));

            game.Do("set Canvas/Fuse/OnlyOpenFuses off");
            game.Ticks(3);
            // Turning the filter off brings back as many rows as before.
            Assert.Equal(all.Count, Fusables(game).Count);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // --- the game as the Player drives it ---

        private static Game MainMenu()
        {
            // Game.Start restarts the server from its seed. The wait also needs the stash balance
            // loaded, because the socketing screen reads its balance from there.
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Dungeon Keys:") && GameManager.StashCurrency.Balance != null, 15);
            return game;
        }

        /// <summary>The main menu's gem button: the GemReveal scene with the unrevealed count and the fuse list loaded.</summary>
        private static Game OpenGemReveal()
        {
            var game = MainMenu();
            game.Do("click Canvas/GemRevealButton");
            // At least one fuse row must exist, because every test that opens this screen reads
            // the fuse rows right away.
            game.TickUntil(() => game.List().Contains($"{Reveal}/GemsLeft") && Fusables(game).Count > 0, 10);
            return game;
        }

        /// <summary>Selects the raider on the roster, opens its raider menu and takes the equipment preview's Socketing shortcut.</summary>
        private static Game OpenSocketing(string raider)
        {
            var game = MainMenu();
            SelectRaider(game, raider);
            // Keeps a reference to the first inventory item so the wait below can tell when the
            // menu's download has replaced the items.
            var shown = GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory.FirstOrDefault();
            game.Do("click Canvas/RaiderSelector/EquipmentButton");
            game.TickUntil(() => game.List().Contains("Canvas/RaiderMenu/EquippedItems/SocketingButton"), 5);
            // Opening the menu downloads the raider again (the inventory tab) and replaces its items with the copies received.
            // A user reads the menu first; taken before that, the shortcut's screen would hold the replaced copies, and the
            // item it sends would be found nowhere in the raider's inventory.
            var until = DateTime.UtcNow.AddSeconds(2);
            // The wait ends when the reference changes, or after 2 seconds if it never does. That
            // inner limit keeps TickUntil's 5-second timeout from failing a run that has no
            // replacement.
            game.TickUntil(() => GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory.FirstOrDefault() != shown || DateTime.UtcNow > until, 5);
            game.Do("click Canvas/RaiderMenu/EquippedItems/SocketingButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Socketing" && game.List().Contains("Canvas/Socketing/SocketPanel/Prices")
                && Rows(game, GemList).Count > 0 && Rows(game, ItemList).Count > 0, 10);
            // Only the text before " of [" is checked, so the raider label must read like "(#102)
            // Nyx Thornveil - Level".
            Assert.Contains($") {raider} - Level", game.List().Split('\n').First(l => l.Contains("Canvas/Socketing/Raider ")).Split(" of [")[0]);
            // What the main menu and the raider menu threw on the way is theirs; from here on the exceptions are this area's.
            PlayerLoop.Exceptions.Clear();
            return game;
        }

        private static void SelectRaider(Game game, string raider)
        {
            // Finds the roster line whose itemName label is the raider's name. It keeps the path
            // that follows the first word and then clicks the sibling "backer" of that label.
            string cell = game.List().Split('\n').Select(l => l.Trim()).First(l => l.EndsWith($"/itemName \"{raider}\"")).Split(' ', 2)[1].Trim();
            game.Do("click " + cell.Substring(0, cell.IndexOf("/itemName", StringComparison.Ordinal)) + "/backer");
            // The ?. allows for frames when no raider is active yet.
            game.TickUntil(() => GameManager.PlayerRaiders.ActiveRaider?.raiderData.name == raider, 5);
        }

        /// <summary>
        /// int.Parse throws a FormatException when the label is absent, because the match value is
        /// then empty.
        /// </summary>
        private static int GemsLeft(Game game) =>
            int.Parse(Regex.Match(game.List(), $"{Reveal}/GemsLeft \"Gems Remaining: (\\d+)\"").Groups[1].Value);

        /// <summary>The revealed gems' labels ("Name (Grade)"), in order.</summary>
        private static List<string> Revealed(Game game) =>
            Regex.Matches(game.List(), $"{Reveal}/Revealed/GemRow\\(Clone\\)[^/]*/Gem\\(Clone\\)[^/]*/Name \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();

        /// <summary>The fuse list's rows: "&lt;grade&gt; Name (count)".</summary>
        private static List<(string cell, string grade, string name, int count)> Fusables(Game game) =>
            Regex.Matches(game.List(), $"({FuseList}/Cell \\d+)/Name \"<color=#\\w+>(\\w+)</color> (\\w+) \\((\\d+)\\)\"")
                .Select(m => (m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, int.Parse(m.Groups[4].Value))).ToList();

        /// <summary>
        /// Adds up the counts of every row of that grade and name, and gives 0 when there is none.
        /// </summary>
        private static int Count(Game game, string grade, string name) =>
            Fusables(game).Where(f => f.grade == grade && f.name == name).Sum(f => f.count);

        /// <summary>A list's rows by their label: the path to click.</summary>
        private static Dictionary<string, string> Rows(Game game, string list)
        {
            var rows = new Dictionary<string, string>();
            // Only clickable rows match: the word "button" followed by three spaces, the escaped
            // list path, a cell number and the quoted label.
            foreach (Match m in Regex.Matches(game.List(), $"button   ({Regex.Escape(list)}/Cell \\d+) \"([^\"]*)\""))
            {
                // TryAdd keeps the first cell when two rows share a label, so Row always clicks
                // the topmost one.
                rows.TryAdd(m.Groups[2].Value, m.Groups[1].Value);
            }
            return rows;
        }

        private static string Row(Game game, string list, string label) => Rows(game, list)[label];

        /// <summary>
        /// The invariant culture makes "." the decimal separator whatever the machine's locale; the
        /// parse throws when no balance is shown.
        /// </summary>
        private static double Balance(Game game) =>
            double.Parse(Regex.Match(game.List(), "Canvas/Socketing/Balance \"Balance: ([\\d.]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        // The screen shows the balance as a double of AURUM (1e-18 units), so it is compared to within a fraction.
        private static bool Near(double a, double b) => Math.Abs(a - b) < 1e-6;

        /// <summary>
        /// Maps the server's rarity to the grade word the screens show; an unknown rarity throws
        /// KeyNotFoundException.
        /// </summary>
        private static string Grade(string rarity) =>
            new Dictionary<string, string> { ["common"] = "Rough", ["uncommon"] = "Cut", ["rare"] = "Pristine", ["epic"] = "Enchanted" }[rarity];

        // --- the server, asked with the game's session token (as another client of the same account) ---

        private static HttpClient Http() => Game.Server();

        /// <summary>
        /// Each call logs in anew through Game.Server and disposes the client afterwards; .Result
        /// blocks until the body arrives.
        /// </summary>
        private static JsonNode ServerGet(string path)
        {
            using var http = Http();
            return JsonNode.Parse(http.GetStringAsync(path).Result);
        }

        private static int ServerPost(string path, string body)
        {
            using var http = Http();
            // PostAsync does not throw on error statuses, so a refusal such as 402 comes back as a
            // number the tests can assert.
            return (int)http.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/json")).Result.StatusCode;
        }
    }
}
