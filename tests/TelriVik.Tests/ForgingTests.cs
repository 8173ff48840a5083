/*
 * Drives the Forge the way a user would and checks the results on screen and on the server. Game
 * issues console actions (click, type, set, drag) and ticks the player loop until a condition
 * holds. `list` output is then searched, and the client's raider data is compared with the
 * inventory fetched from the server over HTTP. Every test starts with OpenForge, which starts a
 * fresh game and server from the seed, selects a raider and enters the Forge scene. It also clears
 * PlayerLoop.Exceptions, so each test's final empty-exceptions check covers only the Forge.
 * ForgingUI.forgeInProgress and the NPCsDialogue lists are private and read by reflection, so
 * renaming them breaks these helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using TelriVik.Data;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>
    /// The Forge, from the Player: log in, select a raider, open the Forge; recipes, odds, single and mass forge, and
    /// what the forge refuses. Wren (103) holds the forge's materials (seed.json); each test uses items of its own.
    /// </summary>
    public class ForgingTests
    {
        /// <summary>
        /// Path prefix of the inventory card buttons in `list` output; CardPaths keeps only button
        /// lines that contain it followed by a slash.
        /// </summary>
        private const string Grid = "Canvas/InventoryPanel/Scroll/Items";
        /// <summary>
        /// Stat line paths get a digit appended directly, so StatLine1 through StatLine6 are the
        /// level range, the four rarity chances and the failure rate.
        /// </summary>
        private const string StatLine = "Canvas/RightPanel/ItemStats/Line";

        [Fact]
        public void The_recipes_are_the_helmets_and_from_level_8_the_boots()
        {
            // Null skips the raider selection step in OpenForge, so the raider the game selects
            // after login stays active.
            var game = OpenForge(null); // Sir Aldric, level 12
            // Assert.Contains on a string is a substring check, but the substring holds the
            // selected index, the shown text and every option, so an extra or missing recipe fails
            // it.
            Assert.Contains("dropdown Canvas/RightPanel/ForgedItems = 0 \"Tinkers Cap\" of [Tinkers Cap, Forge Helm, Ember Treads]", game.List());

            // The second OpenForge starts the game and the server again from the seed, so Wren's
            // check does not depend on the first part.
            game = OpenForge("Wren"); // level 2
            Assert.Contains("dropdown Canvas/RightPanel/ForgedItems = 0 \"Tinkers Cap\" of [Tinkers Cap, Forge Helm]", game.List());
            // The NPC line is one of several in the OnForgeEnter list, so the check passes when
            // any of them appears as npcText.
            Assert.Contains(NpcLines("OnForgeEnter"), line => game.List().Contains($"Canvas/NPCPanel/npcText \"{line}\""));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Three_items_in_the_slots_show_the_odds_and_forging_consumes_them()
        {
            var game = OpenForge("Wren");
            // The server's item count before forging; the outcome branch below is chosen by how
            // far it drops.
            int before = ServerInventory(103).Count;
            game.Do("click Canvas/InventoryPanel/InventoryButton");
            ClickCard(game, "Straw Hat");
            // Right after the first card goes into a slot, one of the OnItemAdded lines must be
            // showing.
            Assert.Contains(NpcLines("OnItemAdded"), line => game.List().Contains($"npcText \"{line}\""));
            ClickCard(game, "Cloth Wraps");
            ClickCard(game, "Birch Rod");
            // The odds panel is filled only after the third item, so this waits for its first line
            // before reading the rest.
            game.TickUntil(() => game.List().Contains($"{StatLine}1 \"Level Range: 1 - 4\""), 10);

            string odds = game.List();
            Assert.Contains($"{StatLine}2 \"Common Chance: 60%\"", odds);
            Assert.Contains($"{StatLine}3 \"Uncommon Chance: 25%\"", odds);
            Assert.Contains($"{StatLine}4 \"Rare Chance: 10%\"", odds);
            Assert.Contains($"{StatLine}5 \"Epic Chance: 5%\"", odds);
            Assert.Contains($"{StatLine}6 \"Failure Rate: 7 - 17%\"", odds);
            // Lines compares whole lines after trimming their ends, so unlike the substring checks
            // this fails if anything else is printed on the button's line.
            Assert.Contains("button   Canvas/RightPanel/ForgeButton \"Forge\"", Lines(game)); // enabled

            game.Do("click Canvas/RightPanel/ForgeButton");
            // Both conditions are needed: the count changes when the server answers, and the flag
            // clears only when the client has finished its side of the forge.
            game.TickUntil(() => ServerInventory(103).Count != before && !Forging(), 10);
            game.TickFor(3.5f); // the machine's animation, then Kip's line

            var inventory = ServerInventory(103);
            var names = Names(inventory);
            Assert.DoesNotContain("Straw Hat", names);
            Assert.DoesNotContain("Cloth Wraps", names);
            Assert.DoesNotContain("Birch Rod", names);
            // The client's inventory must hold the same names in the same order as the server's,
            // which shows it was replaced with the server's copy.
            Assert.Equal(names, GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory.Select(i => i.item.name).ToList());
            string screen = game.List();
            // Three fewer items means all three were consumed and nothing was made, which is the
            // break outcome.
            if (inventory.Count == before - 3)
            {
                Assert.Contains(NpcLines("OnBreak"), line => screen.Contains($"npcText \"{line}\""));
            }
            else
            {
                // Otherwise exactly one item was made: for example, 20 items before gives 17 after
                // the consumption and 18 with the new item.
                Assert.Equal(before - 2, inventory.Count);
                // The new item is taken to be the last entry of the server's inventory.
                var made = inventory.Last()["item"];
                Assert.Contains($"{StatLine}1 \"{made["name"]}\"", screen);
                // The rarity is shown with its first letter upper-cased, so "uncommon" must read
                // "Rarity: Uncommon".
                Assert.Contains($"{StatLine}2 \"Rarity: {char.ToUpper(((string)made["rarity"])[0])}{((string)made["rarity"]).Substring(1)}\"", screen);
                // Common and uncommon results draw from OnCommonItem and every other rarity from
                // OnEpicItem.
                var kip = (string)made["rarity"] is "common" or "uncommon" ? NpcLines("OnCommonItem") : NpcLines("OnEpicItem");
                Assert.Contains(kip, line => screen.Contains($"npcText \"{line}\""));
            }
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Mass_forge_forges_the_selected_items_and_lists_what_it_made()
        {
            var game = OpenForge("Wren");
            // A risk limit of 100 accepts any failure rate, so only the level cutoff and the
            // recycling setting shape what the mass forge does.
            game.Do("set Canvas/LeftPanel/ForgeType Mass Forge",
                "type Canvas/LeftPanel/MassForge/riskLimit 100",
                "type Canvas/LeftPanel/MassForge/levelCutoff 9",
                "set Canvas/LeftPanel/MassForge/recycleCommon on",
                "click Canvas/InventoryPanel/InventoryButton");
            // Seven items: two forges of three use six, and the seventh can be left over.
            var chosen = new[] { "Tin Ring", "Twine Charm", "Rope Sash", "Patched Tunic", "Clay Beads", "Felt Hood", "Reed Sandals" };
            foreach (string name in chosen) ClickCard(game, name);
            var before = ServerInventory(103);
            // Before forging, the mass forge's list shows one entry per selected item.
            Assert.Equal(chosen.Length, ForgeList(game).Count);
            Assert.Contains("button   Canvas/RightPanel/ForgeButton \"Forge\"", Lines(game)); // enabled

            game.Do("click Canvas/RightPanel/ForgeButton");
            game.TickUntil(() => !Forging(), 10);
            // A few frames after the flag clears, so the list and inventory updates that follow
            // the answer land.
            game.Ticks(5);

            // Three at a time while three are left (commons below level 9 go back in): six at least are used up.
            var inventory = ServerInventory(103);
            var names = Names(inventory);
            // Counts how many chosen names are still present on the server; at most one may
            // remain.
            Assert.True(chosen.Count(names.Contains) <= 1);
            // Items kept plus items made must equal the new count: for example, 30 before with 6
            // used up leaves 24, and 26 items after with 2 made also gives 24.
            Assert.Equal(before.Count - chosen.Count(n => !names.Contains(n)), inventory.Count - Made(before, inventory).Count);
            // The forge tab lists the new items; the inventory is the server's.
            Assert.Equal(Made(before, inventory).Select(e => (string)e["item"]["name"]).OrderBy(n => n), ForgeList(game).OrderBy(n => n));
            Assert.Equal(names, GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory.Select(i => i.item.name).ToList());
            Assert.Contains("button   Canvas/RightPanel/ForgeButton \"Forge\"", game.List());
            // The risk limit typed earlier is stored in PlayerPrefs as the text "100".
            Assert.Equal("100", PlayerPrefs.GetString("riskLimit"));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_forge_offers_only_forgeable_gear_and_refuses_a_fourth_item_too_few_items_or_no_limits()
        {
            var game = OpenForge("Wren");
            game.Do("click Canvas/InventoryPanel/InventoryButton");
            // Only unequipped gear shows: not the equipped staff and robe, not the gems.
            string grid = game.List();
            // Grid entries are matched by the " : name" part of the card name.
            Assert.Contains(" : Alder Wand", grid);
            Assert.DoesNotContain(" : Oak Staff", grid);
            Assert.DoesNotContain(" : Apprentice Robe", grid);
            Assert.DoesNotContain(" : Onyx", grid);
            Assert.DoesNotContain(" : Amber", grid);

            // A fourth item finds the slots full.
            foreach (string name in new[] { "Alder Wand", "Hemp Cord", "Tin Pot" }) ClickCard(game, name);
            // The fourth card is any card other than the three already placed; Cards reads the
            // grid as it stands now.
            ClickCard(game, Cards(game).First(n => n != "Alder Wand" && n != "Hemp Cord" && n != "Tin Pot"));
            Assert.Contains("Canvas/LeftPanel/SingleForge/slotText \"Slots Full\"", game.List());
            // Three SlotItems hold items, so the fourth click did not replace any of them.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<SlotItem>().Count(s => s.hasItem));

            // Mass forge: without a level cutoff, or with fewer than three items, it refuses.
            game.Do("set Canvas/LeftPanel/ForgeType Mass Forge");
            foreach (string name in new[] { "Alder Wand", "Hemp Cord", "Tin Pot" }) ClickCard(game, name);
            // Typing 5 and then an empty cutoff clears the field, which is what brings up "Inputs
            // required!" on Forge.
            game.Do("type Canvas/LeftPanel/MassForge/riskLimit 5", "type Canvas/LeftPanel/MassForge/levelCutoff 5",
                "type Canvas/LeftPanel/MassForge/levelCutoff ", "click Canvas/RightPanel/ForgeButton");
            Assert.Contains("Canvas/LeftPanel/MassForge/inputError \"Inputs required!\"", game.List());
            game.Do("type Canvas/LeftPanel/MassForge/levelCutoff 5");
            // Clicking Tin Pot again takes it off, leaving two items, which is too few.
            ClickCard(game, "Tin Pot");
            game.Do("click Canvas/RightPanel/ForgeButton");
            Assert.Contains("button   Canvas/RightPanel/ForgeButton \"Insufficient items!\"", game.List());
            // No forge started, so nothing is sent to the server.
            Assert.False(Forging());

            // Three items whose failure rate (9 - 19%) passes the risk limit (5%): the server forges nothing.
            var before = Names(ServerInventory(103));
            // Tin Pot goes back on, making three items again.
            ClickCard(game, "Tin Pot");
            game.Do("click Canvas/RightPanel/ForgeButton");
            game.TickUntil(() => !Forging(), 10);
            game.Ticks(5);
            // The name list, order included, is unchanged because the forge was refused for the
            // risk limit.
            Assert.Equal(before, Names(ServerInventory(103)));
            // The forge list stays empty, since nothing was made.
            Assert.Empty(ForgeList(game));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Leaving_the_forge_waits_until_the_forge_ends()
        {
            var game = OpenForge("Wren");
            game.Do("click Canvas/InventoryPanel/InventoryButton");
            foreach (string name in new[] { "Wicker Helm", "Bast Shoes", "Bone Ring" }) ClickCard(game, name);

            game.Do("click Canvas/RightPanel/ForgeButton");
            // A line from OnForge shows as soon as Forge is clicked, while the forge is still
            // running.
            Assert.Contains(NpcLines("OnForge"), line => game.List().Contains($"npcText \"{line}\""));
            // Exit is clicked mid-forge; the forge keeps running and the scene does not change.
            game.Do("click Canvas/ExitButton");
            Assert.True(Forging());
            Assert.Equal("Forge", SceneManager.GetActiveScene().name);

            game.TickUntil(() => !Forging(), 10);
            // The same button, clicked after the forge ends, leaves for the main menu.
            game.Do("click Canvas/ExitButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
            // The forge that was running when Exit was first clicked still went through on the
            // server.
            Assert.DoesNotContain("Wicker Helm", Names(ServerInventory(103)));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_mass_forge_on_a_stale_inventory_is_refused_and_the_forge_can_be_used_again()
        {
            var game = OpenForge("Wren");
            game.Do("set Canvas/LeftPanel/ForgeType Mass Forge",
                "type Canvas/LeftPanel/MassForge/riskLimit 100",
                "type Canvas/LeftPanel/MassForge/levelCutoff 5",
                "click Canvas/InventoryPanel/InventoryButton");
            foreach (string name in new[] { "Alder Wand", "Hemp Cord", "Tin Pot" }) ClickCard(game, name);

            // Meanwhile, elsewhere, the raider forges three other items: the inventory the client holds is out of date.
            var inventory = GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory;
            // The item's position in the client's list, or -1 if it is not there.
            int Index(string name) => inventory.FindIndex(i => i.item.name == name);
            // The request matches the client's inventory and hash, so the server accepts it and
            // changes the inventory under the game.
            var body = new JsonObject
            {
                ["id"] = 103, ["item1"] = Index("Glass Bead"), ["item2"] = Index("Shell String"), ["item3"] = Index("Leather Thong"),
                ["hash"] = Hash(inventory), ["item_name"] = "tinkers_cap", ["item_slot"] = "helmet", ["clientSeed"] = "1234567890",
            };
            // The direct forge must succeed (200), or the stale check below would test nothing.
            Assert.Equal(200, (int)Http().PostAsync("api/forge", new StringContent(body.ToJsonString())).Result.StatusCode);
            var before = Names(ServerInventory(103));

            // The game's forge still uses the inventory it held before the direct forge.
            game.Do("click Canvas/RightPanel/ForgeButton");
            game.TickUntil(() => !Forging(), 10);
            // The server refused it: the names are exactly as after the direct forge.
            Assert.Equal(before, Names(ServerInventory(103)));
            Assert.Contains("button   Canvas/RightPanel/ForgeButton \"Sorry, error\"", game.List()); // seen before it reads Forge again
            // Waits long enough for the error text to revert to "Forge".
            game.TickFor(2.5f);
            Assert.Contains("button   Canvas/RightPanel/ForgeButton \"Forge\"", game.List());
            Assert.Contains("button   Canvas/InventoryPanel/InventoryButton \"Inventory\"", Lines(game)); // not left disabled

            // A full pull downloads the raider again and stays in the Forge: the grid shows the item forged elsewhere.
            game.Do("click Canvas/InventoryPanel/InventoryButton");
            // A 200-unit downward drag on the first card counts as a full pull.
            game.Do($"drag {CardPaths(game).First()} 0 -200");
            game.TickFor(2f);
            Assert.Equal("Forge", SceneManager.GetActiveScene().name);
            // After the pull the client's names equal the server's in order, so the raider was
            // downloaded again.
            Assert.Equal(Names(ServerInventory(103)), GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory.Select(i => i.item.name));
            // Glass Bead was used up by the direct forge, so its card is gone.
            Assert.DoesNotContain("Glass Bead", Cards(game));
            // The item the direct forge made, last on the server, now has a card.
            Assert.Contains((string)ServerInventory(103).Last()["item"]["name"], Cards(game));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // --- the game as the Player drives it ---

        /// <summary>Starts the game, logs in, selects the raider (null: the first), opens its raider menu and the Forge.</summary>
        private static Game OpenForge(string raider)
        {
            // Game.Start restarts the server from its seed, so each test sees Wren's seeded
            // materials.
            var game = Game.Start().LogIn();
            // "Dungeon Keys:" shows once the main menu has loaded after login.
            game.TickUntil(() => game.List().Contains("Dungeon Keys:"), 15);
            if (raider != null)
            {
                // Finds the raider's itemName line and drops the leading control kind, keeping the
                // path and the quoted name.
                string cell = game.List().Split('\n').First(l => l.Contains($"/itemName \"{raider}\"")).Split(' ', 2)[1].Trim();
                // Cuts at "/itemName", leaving the path of the raider's cell, whose backer child
                // takes the click.
                cell = cell.Substring(0, cell.IndexOf("/itemName", StringComparison.Ordinal));
                game.Do($"click {cell}/backer");
                // Waits until the clicked raider is the active one before opening its menu.
                game.TickUntil(() => GameManager.PlayerRaiders.ActiveRaider.raiderData.name == raider, 5);
            }
            // The raider menu's equipment preview has the shortcut to the Forge.
            game.Do("click Canvas/RaiderSelector/EquipmentButton", "click Canvas/RaiderMenu/EquippedItems/ForgeButton");
            // Waits for the Forge scene and for its recipe dropdown to show a selection.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Forge" && game.List().Contains("dropdown Canvas/RightPanel/ForgedItems = 0 \""), 10);
            // Waits until the inventory's infinite scroll has at least one MenuItem, inactive ones
            // included, so card clicks find their targets.
            game.TickUntil(() => Forge.infiniteScroll.transform.GetComponentsInChildren<MenuItem>(true).Any(), 10);
            PlayerLoop.Exceptions.Clear(); // the checks after a job are about the Forge's part
            return game;
        }

        /// <summary>
        /// Looked up again on each use, so it always refers to the ForgingUI of the current scene.
        /// </summary>
        private static ForgingUI Forge => UnityEngine.Object.FindObjectOfType<ForgingUI>();

        /// <summary>
        /// Reads the private forgeInProgress flag by reflection.
        /// </summary>
        private static bool Forging() => (bool)typeof(ForgingUI).GetField("forgeInProgress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Forge);

        /// <summary>Clicks an inventory card by its item's name (the card is named "index : name").</summary>
        private static void ClickCard(Game game, string name)
        {
            // Matches the " : name" suffix; with two cards of the same name the first is clicked,
            // and First throws if there is none.
            string path = CardPaths(game).First(p => p.EndsWith($" : {name}"));
            game.Do("click " + path);
        }

        /// <summary>
        /// Keeps button lines under the grid and strips the word "button" and its padding, leaving
        /// "…/Items/… : name" ready for a click.
        /// </summary>
        private static IEnumerable<string> CardPaths(Game game) => game.List().Split('\n').Select(l => l.Trim())
            .Where(l => l.StartsWith("button ") && l.Contains($"{Grid}/")).Select(l => l.Substring("button".Length).Trim());

        /// <summary>The item names on the inventory cards.</summary>
        private static List<string> Cards(Game game) =>
            CardPaths(game).Select(p => p.Substring(p.IndexOf(" : ", StringComparison.Ordinal) + 3)).ToList();

        /// <summary>
        /// Reads a private static list of NPCsDialogue by field name, so a test can accept any line
        /// of that list.
        /// </summary>
        private static List<string> NpcLines(string list) =>
            (List<string>)typeof(NPCsDialogue).GetField(list, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>The server, asked with the game's session token.</summary>
        private static HttpClient Http() => Game.Server();

        /// <summary>The raider's inventory as the server holds it.</summary>
        private static JsonArray ServerInventory(int tokenId)
        {
            // Each call logs in anew through Game.Server and disposes the client afterwards.
            using var http = Http();
            // inventory=true makes the raider's answer include its inventory array.
            return JsonNode.Parse(http.GetStringAsync($"api/raider?id={tokenId}&inventory=true").Result)["inventory"].AsArray();
        }

        /// <summary>The items of the second inventory that the first did not have (compared as JSON).</summary>
        private static List<JsonNode> Made(JsonArray before, JsonArray after)
        {
            // Old items are compared as full JSON text, so two items with the same name but other
            // stats count as different.
            var old = before.Select(e => e["item"].ToJsonString()).ToList();
            // Remove takes out one match per new entry, so duplicates are counted: before [A, A]
            // and after [A, A, A] yields one A made.
            return after.Where(e => !old.Remove(e["item"].ToJsonString())).ToList();
        }

        /// <summary>The item names on the mass forge's list.</summary>
        private static List<string> ForgeList(Game game) => game.List().Split('\n')
            .Where(l => l.StartsWith("button ") && l.Contains("Canvas/RightPanel/ForgeList/Scroll/Items/"))
            .Select(l => l.Substring(l.IndexOf(" : ", StringComparison.Ordinal) + 3).Trim()).ToList();

        /// <summary>What `list` prints, line by line.</summary>
        private static List<string> Lines(Game game) => game.List().Split('\n').Select(l => l.TrimEnd()).ToList();

        /// <summary>
        /// Names in the server's order, which the tests compare with the client's order.
        /// </summary>
        private static List<string> Names(JsonArray inventory) => inventory.Select(e => (string)e["item"]["name"]).ToList();

        /// <summary>
        /// Lower-case hex of the digest from the client's ItemHashGenerator over the client's
        /// inventory; the direct forge sends it as its hash.
        /// </summary>
        private static string Hash(List<InventoryItem> inventory)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            // Each byte is formatted "x2", two lower-case hex digits.
            return string.Concat(new Server.ItemHashGenerator().GenerateInventoryHash(inventory, md5).Select(b => b.ToString("x2")));
        }
    }
}
