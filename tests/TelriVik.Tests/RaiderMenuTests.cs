/*
 * Exercises the raider menu tab by tab: the character card, appearance, stats with the radar chart
 * and the scroll of knowledge, abilities and talents, equipment, and ranking. Open logs in against
 * a freshly seeded server, selects the raider by roster cell, waits for its avatar textures and
 * opens the menu. Tab switches tabs and then waits a second for the re-download that each switch
 * starts. Values are read straight from UI components, with the rich-text tags stripped. Leaving
 * for another scene (Forge, Laz, Socketing, TradeCreation) is what saves the raider, so the tests
 * read the server after it. Tests that change server data put it back in finally through the
 * nested Server class.
 */
using System;
using System.Linq;
using System.Net.Http;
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
    /// <summary>The raider menu ("Raider" preset) from the Player: log in, pick a raider, open the menu, use its tabs.</summary>
    public class RaiderMenuTests
    {
        private const string Menu = "Canvas/RaiderMenu";

        [Fact]
        public void The_character_tab_shows_the_raiders_name_level_xp_and_paper_doll()
        {
            // Cell 0 is the raider already selected after login, so Open clicks no roster cell.
            var game = Open(0, "Sir Aldric");

            Assert.Equal("Sir Aldric", Text($"{Menu}/Character/Name"));
            Assert.Equal("Lvl.12", Text($"{Menu}/Character/Level"));
            Assert.Equal("Gen 1", Text($"{Menu}/Character/Generation"));
            Assert.Equal("Id:101", Text($"{Menu}/Character/Id"));
            Assert.Equal("2 Raids Remaining", Text($"{Menu}/Character/RaidsRemaining"));
            // The XP bar's slider prints its value and maximum in the listing.
            Assert.Contains($"slider   {Menu}/Character/XpBar = 340 (max 1200)", game.List());
            // The paper doll's sheets load after the menu opens, so the test waits for them before
            // checking the layers.
            game.TickUntil(() => Layer("Body") != null && Layer("Helmet") != null && Layer("MainHand") != null, 10);
            Assert.NotNull(Layer("Hair"));
            Assert.NotNull(Layer("Dress"));
            NoExceptions();
        }

        [Fact]
        public void A_new_hair_and_name_are_saved_with_the_raider_when_leaving_for_the_forge()
        {
            // Wren sits in roster cell 4 and is raider 103 on the server.
            var game = Open(4, "Wren");
            try
            {
                Tab(game, "Appearance");
                Assert.Equal("Wren", Find($"{Menu}/Appearance/RaiderNameInput").GetComponent<TMP_InputField>().text);
                // Wren's body offers the blue and the red short hair; the red one is hers.
                game.Do($"click {Menu}/Appearance/Hairs/Hair1/AppearanceOption(Clone)",
                    $"click {Menu}/Appearance/Faces/Face2/AppearanceOption(Clone)",
                    $"type {Menu}/Appearance/RaiderNameInput Wrenna");
                var avatar = GameManager.PlayerRaiders.ActiveRaider.raiderData.avatar;
                // The change is read from the raider's in-memory avatar before anything is saved.
                Assert.Equal(("SHORT_FEMALE_BLUE_HAIR", "HUMAN_FEMALE_BASIC_FACE_2"), (avatar.hair, avatar.face));
                // The paper doll is redrawn with the new sheets.
                Assert.Same(avatar.HairTexture, Layer("Hair").texture);
                Assert.Same(avatar.FaceTexture, Layer("Face").texture);
                NoExceptions();

                // Going to the Forge is what triggers the save that the server reads below.
                game.Do($"click {Menu}/EquippedItems/ForgeButton");
                game.TickUntil(() => SceneManager.GetActiveScene().name == "Forge", 15);
                var saved = Server.Raider(103);
                Assert.Equal("Wrenna", (string)saved["name"]);
                Assert.Equal("SHORT_FEMALE_BLUE_HAIR", (string)saved["avatar"]["hair"]);
                Assert.Equal("HUMAN_FEMALE_BASIC_FACE_2", (string)saved["avatar"]["face"]);
            }
            finally
            {
                // Puts back the seed's name and looks so that later starts see Wren unchanged.
                Server.Update(103, new JsonObject
                {
                    ["name"] = "Wren",
                    ["avatar"] = new JsonObject { ["face"] = "HUMAN_FEMALE_BASIC_FACE_1", ["hair"] = "SHORT_FEMALE_RED_HAIR" },
                });
            }
        }

        [Fact]
        public void A_name_too_short_is_marked_red_and_the_servers_refusal_shows_in_the_error_popup()
        {
            var game = Open(4, "Wren");
            Tab(game, "Appearance");
            game.Do($"type {Menu}/Appearance/RaiderNameInput Wy");
            // A two-letter name turns the input text red.
            Assert.Equal(Color.red, Find($"{Menu}/Appearance/RaiderNameInput").GetComponent<TMP_InputField>().textComponent.color);

            game.Do($"click {Menu}/EquippedItems/ForgeButton");
            // The server refuses the save with a 400, and its status line appears in the error
            // popup.
            game.TickUntil(() => game.List().Contains("HTTP/1.1 400 Bad Request"), 15);
            // The server still holds the old name.
            Assert.Equal("Wren", (string)Server.Raider(103)["name"]);
        }

        [Fact]
        public void Stat_points_are_spent_up_to_the_levels_points_drawn_on_the_radar_and_saved()
        {
            var game = Open(4, "Wren");
            try
            {
                Tab(game, "Stats");
                // At Wren's level, 7 unallocated points are expected once the tab's download has
                // landed.
                game.TickUntil(() => Text($"{Menu}/Stats/PointsLeft") == "You have 7 unallocated stat points.", 10);
                // The total so far is gear and base only, because no points are spent yet.
                int gear = Total("Strength");

                game.Do($"click {Menu}/Stats/Strength/PlusButton", $"click {Menu}/Stats/Strength/PlusButton");
                Assert.Equal("2", Value("Strength"));
                // Two plus clicks spend two points: 7 becomes 5, and the total rises by 2.
                Assert.Equal("You have 5 unallocated stat points.", Text($"{Menu}/Stats/PointsLeft"));
                Assert.Equal(gear + 2, Total("Strength"));
                // Three minus clicks against a value of 2 stop at 0; the value never goes below
                // it.
                game.Do($"click {Menu}/Stats/Strength/MinButton", $"click {Menu}/Stats/Strength/MinButton", $"click {Menu}/Stats/Strength/MinButton");
                Assert.Equal("0", Value("Strength"));

                // Nine clicks are tried, but only 7 points exist, so Luck stops at 7.
                for (int i = 0; i < 9; i++) game.Do($"click {Menu}/Stats/Luck/PlusButton");
                Assert.Equal("7", Value("Luck"));
                Assert.Equal("You have 0 unallocated stat points.", Text($"{Menu}/Stats/PointsLeft"));
                // With no points left, a plus click on another stat does nothing.
                game.Do($"click {Menu}/Stats/Charm/PlusButton");
                Assert.Equal("0", Value("Charm"));
                NoExceptions();

                // Leaving for Laz saves the stats.
                game.Do($"click {Menu}/EquippedItems/LazButton");
                game.TickUntil(() => SceneManager.GetActiveScene().name == "Laz", 15);
                Assert.Equal(7, (int)Server.Raider(103)["stats"]["luck"]);
            }
            finally
            {
                // Sets all six stats back to 0.
                Server.Update(103, new JsonObject { ["stats"] = Stats(0) });
            }
        }

        [Fact]
        public void The_radar_draws_the_total_stats_and_grows_with_the_points_spent()
        {
            var game = Open(0, "Sir Aldric");
            Tab(game, "Stats");
            Assert.Equal("You have 7 unallocated stat points.", Text($"{Menu}/Stats/PointsLeft"));
            // The radar's component reads its vertices through the Vertices helper.
            var radar = Find($"{Menu}/Stats/Radar").GetComponent<StatsHexagonManger>();
            // Strength (30 and the sword's 12, the plate's 10, ...) is the longest axis: vertex 6, 60 degrees left of up.
            Vector3[] before = (Vector3[])Vertices(radar).Clone();
            // The first vertex and NaN entries are skipped, and Strength's vertex must be the
            // longest of the rest.
            Assert.Equal(before.Skip(1).Where(v => !float.IsNaN(v.x)).Max(v => v.magnitude), before[6].magnitude);
            Assert.True(before[6].x < 0f && before[6].y > 0f);

            game.Do($"click {Menu}/Stats/Strength/PlusButton", $"click {Menu}/Stats/Strength/PlusButton");
            // The vertex array is updated in place, hence the Clone above. Spending on Strength
            // lengthens only its axis, and Strength's points leave vertex 2 unchanged.
            Assert.True(Vertices(radar)[6].magnitude > before[6].magnitude);
            Assert.Equal(before[2], Vertices(radar)[2]);
            NoExceptions();
        }

        [Fact]
        public void The_scroll_of_knowledge_asks_twice_resets_the_stats_uses_a_scroll_and_is_refused_without_one()
        {
            // Sir Aldric holds two scrolls (the stash's and his bound one), so the second use in one session is tried too.
            var game = Open(0, "Sir Aldric");
            // The wait ensures the tab's download has landed before the scroll count is read.
            Tab(game, "Stats");
            game.TickUntil(() => Text($"{Menu}/Stats/PointsLeft") == "You have 7 unallocated stat points.", 10);
            // The count is the number after the last 'x' of "Scroll of Knowledge xN".
            int scrolls = int.Parse(Text($"{Menu}/Stats/ScrollsOfKnowledge").Split('x').Last());
            Assert.True(scrolls > 0, "the seeded stash holds a scroll of knowledge");

            // The loop runs scrolls + 1 times. The last pass is tried with no scroll left, which
            // the server must refuse.
            for (int left = scrolls; left >= 0; left--)
            {
                // A point is spent first, so the reset has something to undo.
                game.Do($"click {Menu}/Stats/Agility/PlusButton", $"click {Menu}/Stats/UseScrollButton");
                Assert.Contains("reset", Text($"{Menu}/Stats/ScrollConfirmation/Visuals/Question"));
                game.Do($"click {Menu}/Stats/ScrollConfirmation/Visuals/Yes");
                Assert.Contains("reset your Raider's classes?", Text($"{Menu}/Stats/ScrollConfirmation/Visuals/Question"));
                // The second question asks about classes. Answering No still resets the stats and
                // uses a scroll.
                game.Do($"click {Menu}/Stats/ScrollConfirmation/Visuals/No");
                if (left > 0)
                {
                    game.TickUntil(() => Text($"{Menu}/Stats/ScrollsOfKnowledge") == $"Scroll of Knowledge x{left - 1}", 10);
                    Assert.Equal("0", Value("Agility"));
                }
                else
                {
                    // The server's 402 appears in the points line instead of a count.
                    game.TickUntil(() => Text($"{Menu}/Stats/PointsLeft") == "HTTP/1.1 402 Payment Required", 10);
                }
            }
            // Every scroll is used up on the server as well.
            Assert.Equal(0, (int)Server.Get("api/stash")["products"]["GAME_SCROLL_OF_KNOWLEDGE_0002"]);
            NoExceptions();
        }

        [Fact]
        public void A_guild_raider_is_refused_the_scroll_before_anything_is_sent()
        {
            var game = Open(4, "Wren");
            Tab(game, "Stats");
            game.TickUntil(() => Text($"{Menu}/Stats/PointsLeft") == "You have 7 unallocated stat points.", 10);
            game.Do($"click {Menu}/Stats/Agility/PlusButton");
            // The guild flag is set only on the raider held in memory; finally clears it.
            GameManager.PlayerRaiders.ActiveRaider.guildRaider = true;
            try
            {
                // The stash is snapshotted as JSON so any change on the server would show up in
                // the comparison below.
                var before = Server.Get("api/stash").ToJsonString();
                // Yes is clicked for both questions, the stats question and then the classes
                // question.
                game.Do($"click {Menu}/Stats/UseScrollButton",
                    $"click {Menu}/Stats/ScrollConfirmation/Visuals/Yes", $"click {Menu}/Stats/ScrollConfirmation/Visuals/Yes");
                game.TickFor(0.5f);

                Assert.Contains("You are not allowed to change guild raiders data", game.List());
                // The stash is byte for byte the same, so nothing was sent.
                Assert.Equal(before, Server.Get("api/stash").ToJsonString());
            }
            finally
            {
                GameManager.PlayerRaiders.ActiveRaider.guildRaider = false;
            }
        }

        [Fact]
        public void Basic_abilities_are_equipped_within_the_levels_slots_and_saved_with_the_raider()
        {
            var game = Open(4, "Wren");
            try
            {
                Tab(game, "Abilities");
                // Classes stay locked below level 8, and Wren is below that.
                Assert.Contains($"{Menu}/Abilities/BasicAbilities/Classes/Blocker/Title \"Choose class (requires level 8)\"", game.List());

                game.Do($"click {Menu}/Abilities/BasicAbilities/Abilities/battle_cry");
                Assert.Equal("Battle Cry", Text($"{Menu}/Abilities/BasicAbilities/Info/Title"));
                Assert.Equal("Costs 15 Energy", Text($"{Menu}/Abilities/BasicAbilities/Info/Cost"));
                game.Do($"click {Menu}/Abilities/BasicAbilities/Abilities/brace");
                // At Wren's level there is one ability slot, so a second ability is refused with a
                // warning and battle_cry stays equipped.
                Assert.Equal("Sorry, you can only equip 1 ability at your level", Text($"{Menu}/Abilities/BasicAbilities/Warning"));
                Assert.Equal(new[] { "battle_cry" }, GameManager.PlayerRaiders.ActiveRaider.raiderData.GetAbilitiesEquipped().Select(a => a.ability));
                NoExceptions();

                // Leaving for Socketing saves the equipped abilities.
                game.Do($"click {Menu}/EquippedItems/SocketingButton");
                game.TickUntil(() => SceneManager.GetActiveScene().name == "Socketing", 15);
                var abilities = Server.Raider(103)["abilities"].AsArray();
                Assert.Equal(new[] { "battle_cry" }, abilities.Where(a => (bool)a["equipped"]).Select(a => (string)a["ability"]));
            }
            finally
            {
                // Puts back battle_cry unequipped.
                Server.Update(103, new JsonObject { ["abilities"] = new JsonArray(new JsonObject { ["ability"] = "battle_cry", ["equipped"] = false }) });
            }
        }

        [Fact]
        public void A_second_ability_of_the_same_kind_is_refused_even_with_a_free_slot()
        {
            var game = Open(4, "Wren");
            Tab(game, "Abilities");
            // The level is raised only in memory, to open a second slot without touching the
            // server.
            GameManager.PlayerRaiders.ActiveRaider.raiderData.level = 4;
            // battle_cry and imbue_weapon share a category, so the second click is refused even
            // though a slot is free.
            game.Do($"click {Menu}/Abilities/BasicAbilities/Abilities/battle_cry", $"click {Menu}/Abilities/BasicAbilities/Abilities/imbue_weapon");

            Assert.Equal("You can only equip 1 ability from each category.", Text($"{Menu}/Abilities/BasicAbilities/Warning"));
            // brace is from another category and fills the free slot.
            game.Do($"click {Menu}/Abilities/BasicAbilities/Abilities/brace");
            Assert.Equal(new[] { "battle_cry", "brace" }, GameManager.PlayerRaiders.ActiveRaider.raiderData.GetAbilitiesEquipped().Select(a => a.ability));
            // After about 2.2 seconds the warning has cleared.
            game.TickFor(2.2f);
            Assert.Equal("", Text($"{Menu}/Abilities/BasicAbilities/Warning"));
        }

        [Fact]
        public void A_talent_point_is_spent_in_the_raiders_class_and_saved_through_specialize()
        {
            // Nyx Thornveil is in cell 3, is raider 102 and is level 8 or above.
            var game = Open(3, "Nyx Thornveil");
            try
            {
                Tab(game, "Abilities");
                // From level 8 the basic abilities are disabled: a click neither unequips nor equips one.
                game.Do($"click {Menu}/Abilities/BasicAbilities/Abilities/sneak");
                Assert.Equal(new[] { "sneak" }, GameManager.PlayerRaiders.ActiveRaider.raiderData.GetAbilitiesEquipped().Select(a => a.ability));
                // The older class-talent component must still report Nyx's class as rogue.
                var legacy = Find($"{Menu}/Abilities").GetComponent<AbilitiesMenuManager>().classTalentsMenu.GetComponent<CharacterClassUIManager>();
                Assert.Equal(("rogue", CharacterClassType.ROGUE), (legacy.CharClass.type, legacy.Classes));

                game.Do($"click {Menu}/Abilities/BasicAbilities/Classes/Rogue");
                string tree = $"{Menu}/Abilities/TalentTree/Rogue";
                game.TickUntil(() => game.List().Contains($"{tree}/DuelistTree/Points"), 10);
                // Two talent points are available before one is spent.
                Assert.Equal("Points available: 2", Text($"{tree}/DuelistTree/Points"));
                game.Do($"hover {tree}/DuelistTree/LACERATE");
                Assert.StartsWith("Lacerate\n\nDeal 160% damage", Find($"{Menu}/Abilities/TalentTree/Tooltip/Text").GetComponent<TMP_Text>().text);

                game.Do($"click {tree}/DuelistTree/SHARPENED_SENSES");
                Assert.Equal("Do you want to activate this talent?", Text($"{tree}/ConfirmTalent/Text"));
                // The talent is saved only after the confirmation's Yes.
                game.Do($"click {tree}/ConfirmTalent/Yes");
                game.TickUntil(() => Text($"{tree}/DuelistTree/Points") == "Points available: 1", 10);
                NoExceptions();

                // The server's first class and its first tree now list the seeded talent plus the
                // new one, in that order.
                var talents = Server.Raider(102)["classes"][0]["trees"][0]["talents"].AsArray().Select(t => (string)t["id"]);
                Assert.Equal(new[] { "lacerate", "sharpened_senses" }, talents);

                game.Do($"click {Menu}/Abilities/TalentTree/BackButton", $"click {Menu}/Abilities/BasicAbilities/Classes/Knight");
                game.TickUntil(() => game.List().Contains($"{Menu}/Abilities/TalentTree/Knight/DefenderTree/Points"), 10);
                // A class the raider does not have opens as view-only.
                Assert.Contains("View-only", Text($"{Menu}/Abilities/TalentTree/Knight/DefenderTree/Points"));
            }
            finally
            {
                // Restores the seed's classes, with only lacerate learned.
                Server.Specialize(102, "{\"classes\":[{\"type\":\"rogue\",\"trees\":[{\"type\":\"duelist\",\"talents\":[{\"id\":\"lacerate\",\"rank\":1}]}]}]}");
            }
        }

        [Fact]
        public void Unequipping_from_the_preview_is_saved_when_leaving_for_a_trade()
        {
            var game = Open(3, "Nyx Thornveil");
            try
            {
                Tab(game, "Inventory");
                // Hovering the slot shows the equipped rune's tooltip.
                game.Do($"hover {Menu}/EquippedItems/Knickknack");
                Assert.Contains("Rune of Blind (Lvl 6)", game.List());
                // Clicking an equipped slot in the preview unequips the item in memory.
                game.Do($"click {Menu}/EquippedItems/Knickknack");
                Assert.Null(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.KnickKnack));

                // Going to a trade saves the change.
                game.Do($"click {Menu}/EquippedItems/TradeButton");
                game.TickUntil(() => SceneManager.GetActiveScene().name == "TradeCreation", 15);
                var inventory = Server.Raider(102)["inventory"].AsArray();
                Assert.DoesNotContain(inventory, i => (bool)i["equipped"] && (string)i["item"]["slot"] == "knickknack");
                // Only the knickknack slot was freed; the main hand stays equipped.
                Assert.Contains(inventory, i => (bool)i["equipped"] && (string)i["item"]["slot"] == "main_hand");
            }
            finally
            {
                var inventory = Server.Raider(102)["inventory"].AsArray();
                // Rebuilds the equipped list from the server's current state, plus the rune.
                var equipped = Enumerable.Range(0, inventory.Count)
                    .Where(i => (bool)inventory[i]["equipped"] || (string)inventory[i]["item"]["internalName"] == "KNICKKNACK_RUNE_BLIND");
                // Sends the equipped indices together with the inventory count the server uses.
                Server.Update(102, new JsonObject
                {
                    ["equipped_indices"] = new JsonArray(equipped.Select(i => (JsonNode)i).ToArray()),
                    ["inventory_count"] = inventory.Count,
                });
            }
        }

        [Fact]
        public void The_ranking_tab_shows_the_reputation_and_the_leaderboard_rows_in_rank_order()
        {
            var leaderboard = Server.Get("api/leaderboard").AsArray();
            // The expected rank is the position of raider 101 in the server's order, counting from
            // 1.
            int rank = leaderboard.Select(r => (int)r["tokenId"]).ToList().IndexOf(101) + 1;
            var game = Open(0, "Sir Aldric");
            Tab(game, "Ranking");
            game.TickUntil(() => game.List().Contains($"Current Rank:  {rank}"), 10);
            // The reputation number is shown with a thousands separator.
            Assert.Equal("Reputation:  1,240", Text($"{Menu}/Ranking/reputationText"));
            Assert.Equal("Win Rate: 0.61", Text($"{Menu}/Ranking/winRateText"));

            game.Do($"click {Menu}/Ranking/leaderboardMenuButton");
            string rows = game.List();
            Assert.Equal("Morgath the Grey", (string)leaderboard[0]["name"]);
            Assert.Contains($"{Menu}/Ranking/Leaderboard/Rows/RankingRow(Clone)/Rank \"Rank #1\"", rows);
            Assert.Contains($"{Menu}/Ranking/Leaderboard/Rows/RankingRow(Clone)/Info \"Morgath the Grey\\n\\nLevel 15\\n\\n", rows);
            // Rows share the same clone name. In the listing the first row's path has no suffix,
            // while the row at position `rank` carries "#rank".
            Assert.Contains($"{Menu}/Ranking/Leaderboard/Rows/RankingRow(Clone)#{rank}/Info \"Sir Aldric\\n\\nLevel 12\\n\\nKnight\"", rows);
            Assert.Contains($"{Menu}/Ranking/Leaderboard/Rows/RankingRow(Clone)#{rank}/Reputation \"Rep: 1,240\"", rows);
            // One rank line is shown for each leaderboard entry.
            Assert.Equal(leaderboard.Count, rows.Split('\n').Count(l => l.Contains("/Rank \"Rank #")));
            NoExceptions();
        }

        // --- the Player's side ---

        private static Game Open(int cell, string name)
        {
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/EquipmentButton"), 15);
            // Cell 0 is already selected after login, so no click is needed.
            if (cell != 0) game.Do($"click Canvas/Roster/Scroller/Container/Cell {cell}/backer");
            game.TickUntil(() => game.List().Contains($"Canvas/RaiderSelector/SelectedRaiderName \"{name}\""), 10);
            var avatar = GameManager.PlayerRaiders.ActiveRaider.raiderData.avatar;
            // A Unity object converts to false until it exists, so this waits for all three
            // sheets.
            game.TickUntil(() => avatar.BodyTexture && avatar.FaceTexture && avatar.HairTexture, 10);
            game.Do("click Canvas/RaiderSelector/EquipmentButton");
            game.TickUntil(() => game.List().Contains($"{Menu}/Character/Name \"{name}\""), 10);
            return game;
        }

        /// <summary>Selects a tab and waits for the raider's re-download that every tab selection starts (the stats tab's).</summary>
        private static void Tab(Game game, string tab) => game.Do($"click Canvas/Menus/MenuBase/MainPanel/NavBar/{tab}_button", "wait 1");

        private static GameObject Find(string path) => ConsoleActions.Find(path);

        /// <summary>
        /// On failure the message lists every exception collected.
        /// </summary>
        private static void NoExceptions() => Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n\n", PlayerLoop.Exceptions));

        /// <summary>A text as shown, without its rich-text tags.</summary>
        private static string Text(string path) => Regex.Replace(Find(path).GetComponent<TMP_Text>().text, "<[^>]*>", "");

        /// <summary>
        /// Reads the first signed integer in the total's text.
        /// </summary>
        private static int Total(string stat) => int.Parse(Regex.Match(Text($"{Menu}/Stats/{stat}/Total"), @"-?\d+").Value);

        /// <summary>
        /// Value is an input field, so its text is read from TMP_InputField.
        /// </summary>
        private static string Value(string stat) => Regex.Replace(Find($"{Menu}/Stats/{stat}/Value").GetComponent<TMP_InputField>().text, "<[^>]*>", "");

        private static Sprite Layer(string layer) => Find($"{Menu}/RaiderPreview/{layer}").GetComponent<UnityEngine.UI.Image>().sprite;

        /// <summary>
        /// Reads the private "vertices" field by reflection and returns the live array, not a copy.
        /// </summary>
        private static Vector3[] Vertices(StatsHexagonManger radar) =>
            (Vector3[])typeof(StatsHexagonManger).GetField("vertices", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(radar);

        /// <summary>
        /// Builds the six stats with the same value.
        /// </summary>
        private static JsonObject Stats(int each) => new JsonObject
        {
            ["agility"] = each, ["charm"] = each, ["intelligence"] = each, ["luck"] = each, ["strength"] = each, ["wisdom"] = each,
        };

        /// <summary>The server stand-in read and set directly, as the account's own session.</summary>
        private static class Server
        {
            public static JsonNode Raider(int tokenId) => Get($"api/raider?id={tokenId}&inventory=true");

            public static JsonNode Get(string path) => JsonNode.Parse(Send(HttpMethod.Get, path, null));

            public static void Update(int tokenId, JsonObject body) => Send(HttpMethod.Post, $"api/raider/update/{tokenId}", body.ToJsonString());

            public static void Specialize(int tokenId, string classes) => Send(HttpMethod.Put, $"api/raider/{tokenId}/specialize", classes);

            /// <summary>
            /// Each call logs in through a new Game.Server client. It returns the body whatever the
            /// status, so a refusal does not throw here.
            /// </summary>
            private static string Send(HttpMethod method, string path, string body)
            {
                var request = new HttpRequestMessage(method, path);
                // GET requests are sent without a body.
                if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                return Game.Server().Send(request).Content.ReadAsStringAsync().Result;
            }

        }
    }
}
