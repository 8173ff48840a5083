using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>
    /// Auto-runs from a dungeon card of the missions menu: the forecast, the start, the results polled over the auto-run
    /// socket until completed, and closing (stash and balance reloaded). Sir Aldric (101) has progression 7 in Memento
    /// Mori, so its card offers auto-runs; the seed's 2500 AURUM pay for 25 runs at 100 each.
    /// </summary>
    public class AutorunTests
    {
        private const string Popup = "Canvas/AutorunPopup/";
        private const string Results = "Canvas/AutorunResults/";

        [Fact]
        public void An_auto_run_is_forecast_started_and_lists_the_loot_and_xp_of_its_runs()
        {
            var game = AutorunPopupOf("Memento Mori");
            // The count starts at the raider's remaining runs (2).
            game.TickUntil(() => game.List().Contains(Popup + "CostMessage \"2 runs for 1 raider cost 200 AURUM.\""), 10);
            Assert.Contains(Popup + "RunCount = \"2\"", game.List());

            game.Do("click " + Popup + "StartButton");
            game.TickUntil(() => game.List().Contains(Results + "CloseButton"), 20);

            string screen = game.List();
            Assert.Contains(Results + "RunsRemaining \"0\"", screen);
            var server = Raider(101);
            int found = server["inventory"].AsArray().Count - 15;
            int xp = (int)server["xp"] - 340;
            // Each item found is one cell; with none found, the popup says so.
            Assert.Equal(found, Regex.Matches(screen, Regex.Escape(Results) + @"Loot/Scroller/Container/Cell \d+/Name").Count);
            if (found > 0)
            {
                Assert.Contains($"{Results}SuccessfulRuns \"{found}\"", screen);
                Assert.Contains($"{Results}ExperienceGained \"{xp}\"", screen);
            }
            else
            {
                Assert.Contains(Results + "NoLoot", screen);
            }
            Assert.True(xp > 0);
            Assert.Equal(0, (int)server["raidsRemaining"]);
            // The raider as the game holds it now: its remaining runs read again after the runs.
            game.TickUntil(() => GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining == 0, 5);

            game.Do("click " + Results + "CloseButton");
            game.TickUntil(() => GameManager.StashCurrency.Balance.BalanceCurrency["AURUM"] == "2300000000000000000000", 10);
            Assert.DoesNotContain(Results, game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Without_enough_AURUM_the_forecast_says_so_and_the_runs_cannot_start()
        {
            var game = AutorunPopupOf("Memento Mori");
            game.TickUntil(() => game.List().Contains(Popup + "StartButton"), 10);

            game.Do("type " + Popup + "RunCount 30");
            game.TickUntil(() => game.List().Contains(Popup + "CostMessage \"Not enough AURUM: 30 runs cost 3000, you have 2500.\""), 10);
            Assert.DoesNotContain(Popup + "StartButton", game.List());

            // Asked directly, the server refuses to start them and keeps the AURUM.
            using var http = Game.Server();
            var answer = http.GetAsync("api/autorun?ids=101&instanceType=MEMENTO_MORI&difficulty=NORMAL&count=30&clientSeed=1&guildUserAction=false").Result;
            Assert.Equal(402, (int)answer.StatusCode);
            var balance = JsonNode.Parse(http.GetStringAsync("api/balance").Result);
            Assert.Equal("2500000000000000000000", (string)balance["balance"]["AURUM"]);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_party_is_picked_from_the_raiders_near_the_active_ones_level_and_its_raid_reaches_the_dungeon()
        {
            var game = Adventures();
            // The party list only offers raiders within one level of the active one (12): Rowan and Sela (11), not Nyx (8).
            game.Do("click Canvas/Adventures/Dungeons/PartyButton");
            game.Do("click " + Card(game, "The Hollow Keep") + "/RaidButton");
            game.TickUntil(() => game.List().Contains(Party + "Slot1/Name \"Sir Aldric\""), 5);
            Assert.Contains(Party + "Title \"HOLLOW KEEP (N)\"", game.List());
            Assert.Equal("", PartyCell(game, "Nyx Thornveil"));
            Assert.DoesNotContain("Canvas/Adventures/Dungeons", game.List());

            // Not full: no raid. Picking the other two fills the slots in order and allows it.
            Assert.Contains($"button   {Party}RaidButton \"Raid\" (disabled)", game.List());
            game.Do($"click {PartyCell(game, "Rowan Ashby")}/backer");
            Assert.Contains($"button   {Party}RaidButton \"Raid\" (disabled)", game.List());
            game.Do($"click {PartyCell(game, "Sela Marrow")}/backer");
            game.TickUntil(() => game.List().Contains(Party + "Slot3/Name \"Sela Marrow\""), 5);
            game.TickUntil(() => game.List().Contains(Party + "Slot2/Name \"Rowan Ashby\""), 5);
            Assert.Contains($"button   {Party}RaidButton \"Raid\"\n", game.List());
            // Unpicking one empties its slot and the party is not full again.
            game.Do($"click {PartyCell(game, "Rowan Ashby")}/backer");
            Assert.DoesNotContain(Party + "Slot2/Name", game.List());
            Assert.Contains($"button   {Party}RaidButton \"Raid\" (disabled)", game.List());
            game.Do($"click {PartyCell(game, "Rowan Ashby")}/backer");

            try
            {
                game.Do($"click {Party}RaidButton");
                game.TickUntil(() => game.List().Contains("_dungeonTitleText \"- The Hollow Keep -\""), 15);
                // Every raider of the party is in the run, and spent one of its runs.
                foreach (var (id, runs) in new[] { (101, 1), (104, 2), (105, 3) })
                {
                    var raider = Raider(id);
                    Assert.Equal("HOLLOW_KEEP", (string)raider["OngoingInstance"]["instanceType"]);
                    Assert.Equal(runs, (int)raider["raidsRemaining"]);
                }
                Assert.Empty(PlayerLoop.Exceptions);
            }
            finally
            {
                Abandon(game);
            }
        }

        [Fact]
        public void The_endless_button_starts_an_endless_run_with_the_raiders_endless_runs()
        {
            var game = Adventures();
            try
            {
                game.Do("click Canvas/Adventures/Dungeons/EndlessButton");
                game.TickUntil(() => game.List().Contains("_dungeonTitleText \"- Endless Dungeon -\""), 15);
                var raider = Raider(101);
                Assert.Equal("ENDLESS_DUNGEON", (string)raider["OngoingInstance"]["instanceType"]);
                Assert.Equal(0, (int)raider["endlessRaidsRemaining"]);
                Assert.Equal(2, (int)raider["raidsRemaining"]);
                Assert.Equal("ENDLESS_DUNGEON", PlayerPrefs.GetString("dungeon-101"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
            finally
            {
                Abandon(game);
            }
        }

        [Fact]
        public void A_full_party_of_raiders_that_unlocked_the_dungeon_auto_runs_it_with_a_tab_per_raider()
        {
            var game = Adventures();
            game.Do("click Canvas/Adventures/Dungeons/PartyButton");
            game.Do("click " + Card(game, "The Hollow Keep") + "/RaidButton");
            game.TickUntil(() => game.List().Contains(Party + "Slot1/Name \"Sir Aldric\""), 5);
            game.Do($"click {PartyCell(game, "Rowan Ashby")}/backer");
            Assert.DoesNotContain(Party + "AutorunButton", game.List());
            game.Do($"click {PartyCell(game, "Sela Marrow")}/backer");

            // All three have progression 5 or more in the Hollow Keep: the party may auto-run it, 2 runs each.
            game.Do($"click {Party}AutorunButton");
            game.TickUntil(() => game.List().Contains(Popup + "CostMessage \"2 runs for 3 raiders cost 600 AURUM.\""), 10);
            Assert.DoesNotContain(Popup + "Stats/", game.List());
            game.Do("click " + Popup + "StartButton");
            game.TickUntil(() => game.List().Contains(Results + "CloseButton"), 20);

            // Each tab lists what that raider found (the items added to its inventory, seeded with 15, 2 and 1).
            foreach (var (tab, id, seeded) in new[] { (2, 104, 2), (3, 105, 1), (1, 101, 15) })
            {
                game.Do($"click {Results}Raider{tab}Tab");
                int found = Raider(id)["inventory"].AsArray().Count - seeded;
                string screen = game.List();
                Assert.Equal(found, Regex.Matches(screen, Regex.Escape(Results) + @"Loot/Scroller/Container/Cell \d+/Name").Count);
                if (found > 0) Assert.Contains($"{Results}SuccessfulRuns \"{found}\"", screen);
            }
            Assert.Equal("1900000000000000000000", (string)JsonNode.Parse(Game.Server().GetStringAsync("api/balance").Result)["balance"]["AURUM"]);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        internal const string Party = "Canvas/MultiRaiderCanvas/PartyRaid/";

        // Logged in with Sir Aldric active, and the adventures menu open.
        internal static Game Adventures()
        {
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Canvas/MainMenu/keysText \"Dungeon Keys:"), 15);
            Assert.Contains("Canvas/RaiderSelector/SelectedRaiderName \"Sir Aldric\"", game.List());
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            return game;
        }

        internal static string Card(Game game, string title)
        {
            game.TickUntil(() => game.List().Contains($"/Title \"{title}\""), 10);
            return Regex.Match(game.List(), $@"(Canvas/Adventures/[^""\n]*?)/Title ""{Regex.Escape(title)}""").Groups[1].Value;
        }

        internal static string PartyCell(Game game, string name) =>
            Regex.Match(game.List(), $@"({Regex.Escape(Party)}Raiders/[^""\n]*?)/itemName ""{Regex.Escape(name)}""").Groups[1].Value;

        // Ends the run on the server (as the reconnect popup's abandon does) and closes the socket.
        private static void Abandon(Game game)
        {
            var backend = ServiceLocator.Get<BackendService>();
            if (backend != null && backend.IsSocketOpen()) backend.OnDisconnected();
            bool done = false;
            backend.AbortReconnect(GameManager.PlayerRaiders.ActiveRaider, false, _ => done = true);
            game.TickUntil(() => done, 10);
        }

        // Logged in with Sir Aldric active, the adventures open, and the auto-run popup of the card with this title.
        private static Game AutorunPopupOf(string title)
        {
            var game = Adventures();
            game.Do($"click {Card(game, title)}/AutorunButton");
            return game;
        }

        private static JsonNode Raider(int tokenId)
        {
            using var http = Game.Server();
            return JsonNode.Parse(http.GetStringAsync($"api/raider?id={tokenId}&inventory=true").Result);
        }
    }
}
