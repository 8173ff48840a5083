/*
 * Plays a party raid and an endless run from the adventures menu, using the AutorunTests helpers
 * to open the menu and find cards and party cells. ToTheFight walks the started dungeon to its
 * first fight and waits until the attack action is open. Each test then attacks with Space, waits
 * on TurnOpen between attacks and reads the results scene. The checks mix the screen listing with
 * state read directly from GameManager and CombatManager, and one check of the loot on the server.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Gameplay.Combat;
using TelriVik.Player;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>
    /// The fights of a party raid (every picked raider in party1, taking turns) and of the endless dungeon (floor and
    /// points during the fight, the endless panel of the results), from the adventures menu.
    /// </summary>
    public class PartyTests
    {
        private const string Party = AutorunTests.Party;
        /// <summary>
        /// The path of the first enemy's combat slot, the wolf's; its HP text is read from under
        /// it.
        /// </summary>
        private const string WolfSlot = "Slots/Enemy/Place0/CombatSlot(Clone)/";

        [Fact]
        public void A_party_raid_fights_with_every_picked_raider_each_taking_its_turn_and_each_gets_the_loot()
        {
            var game = AutorunTests.Adventures();
            game.Do("click Canvas/Adventures/Dungeons/PartyButton");
            game.Do("click " + AutorunTests.Card(game, "The Hollow Keep") + "/RaidButton");
            // The party panel is ready once its first slot shows the active raider.
            game.TickUntil(() => game.List().Contains(Party + "Slot1/Name \"Sir Aldric\""), 5);
            // Two more raiders are picked by clicking their roster cells, for three in all.
            game.Do($"click {AutorunTests.PartyCell(game, "Rowan Ashby")}/backer", $"click {AutorunTests.PartyCell(game, "Sela Marrow")}/backer");
            game.Do($"click {Party}RaidButton");
            ToTheFight(game);

            // All three stand in party1, each in its slot; Sir Aldric acts first, then Rowan, then Sela.
            var party1 = GameManager.Dungeon.CurrentResponse.eventData.party1;
            // party1 keeps the order in which the raiders were picked, and the turn order below
            // follows it.
            Assert.Equal(new[] { 101, 104, 105 }, party1.Select(p => p.tokenId));
            Assert.Contains("Slots/Friendly/Place2/CombatSlot(Clone)/", game.List());
            // Turn ids are strings of the token ids.
            Assert.Equal("101", CombatManager.Instance.CurrentFight.NextRaiderTurnID);
            game.Do("key Space");
            // Each wait needs both the turn passed to the next id and the attack reopened, so the
            // next Space is not pressed during the previous attack.
            game.TickUntil(() => TurnOpen() && CombatManager.Instance.CurrentFight.NextRaiderTurnID == "104", 10);
            game.Do("key Space");
            game.TickUntil(() => TurnOpen() && CombatManager.Instance.CurrentFight.NextRaiderTurnID == "105", 10);
            game.Do("key Space");

            // The wolf (30 HP) falls to the third attack: each raider's results panel.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "DungeonCompleted", 15);
            game.TickFor(1.5f);
            game.Do("click Canvas/Chest");
            game.TickUntil(() => game.List().Contains("Canvas/ContinueButton"), 5);
            string screen = game.List();
            foreach (var (panel, name) in new[] { (1, "Sir Aldric"), (2, "Rowan Ashby"), (3, "Sela Marrow") })
            {
                Assert.Contains($"Canvas/Results/Raider{panel}/RaiderName \"{name}\"", screen);
                // Every raider of the party gets its own results panel with the same XP.
                Assert.Contains($"Canvas/Results/Raider{panel}/XPEarned \"+150 XP\"", screen);
            }
            game.Do("click Canvas/ContinueButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
            var sela = JsonNode.Parse(Game.Server().GetStringAsync("api/raider?id=105&inventory=true").Result);
            // The loot reaches the last raider picked as well, as the server shows.
            Assert.Contains(sela["inventory"].AsArray(), i => (string)i["item"]["name"] == "Iron Dagger");
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_endless_fight_shows_floor_and_points_and_its_results_the_endless_panel()
        {
            var game = AutorunTests.Adventures();
            game.Do("click Canvas/Adventures/Dungeons/EndlessButton");
            ToTheFight(game);

            game.Do("key Space");
            // One attack takes the wolf from 30 HP to 18.
            game.TickUntil(() => TurnOpen() && game.List().Contains(WolfSlot + "SlotCanvas/HpBar/_soloCurrHp \"18\""), 10);
            // The same 12 points appear in the results panel below.
            Assert.Contains("_currFloorPoints \"Current Floor: 1F \\nTotal Points: 12\"", game.List());

            // P opens the run-away window, and Yes ends the run.
            game.Do("key P", "click Canvas/RunAwayWindow/YesButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "DungeonCompleted", 15);
            game.TickFor(1.5f);
            game.Do("click Canvas/Chest");
            game.TickUntil(() => game.List().Contains("Canvas/ContinueButton"), 5);
            string screen = game.List();
            Assert.Contains("Canvas/Results/Endless/_maxFloor \"1\"", screen);
            Assert.Contains("Canvas/Results/Endless/_killedBy \"Wolf\"", screen);
            // The results keep the wolf's HP at the moment the run ended.
            Assert.Contains("Canvas/Results/Endless/_bossHP \"18/30\"", screen);
            Assert.Contains("Canvas/Results/Endless/_points \"12\"", screen);
            Assert.Contains("Canvas/Results/Endless/RaiderName \"Sir Aldric\"", screen);
            // The run spent Sir Aldric's one endless run on the server when it started.
            game.TickUntil(() => game.List().Contains("Canvas/Results/Endless/RunsRemaining \"Runs remaining: 0\""), 5);
            // `screen` was captured before the wait for the runs remaining, so this checks the
            // same screen as the endless panel's asserts: no party panel is shown for an endless
            // run.
            Assert.DoesNotContain("Canvas/Results/Raider1", screen);
            Assert.Empty(PlayerLoop.Exceptions);
            game.Do("click Canvas/ContinueButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
        }

        // From the started raid: the dungeon walked to its fight, which waits for the player's action.
        private static void ToTheFight(Game game)
        {
            // Both the scene and a raider object must exist before the explore state is checked.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Dungeon" && Object.FindObjectOfType<Gameplay.Raiders.Raider>() != null, 20);
            // Exploring needs the explore event and a map collider with children; the 0.3 s of
            // frames after this lets the map finish before Space is pressed.
            game.TickUntil(() => GameManager.Dungeon.CurrentResponse?.eventType == "explore" && Object.FindObjectOfType<CompositeCollider2D>()?.transform.childCount > 0, 20);
            game.TickFor(0.3f);
            game.Do("key Space");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 60);
            game.TickUntil(TurnOpen, 20);
        }

        /// <summary>
        /// CombatManager.Instance is null outside the combat scene. The attack button also checks
        /// that its button is interactable, so TurnOpen holds only when the player can act.
        /// </summary>
        private static bool TurnOpen() =>
            CombatManager.Instance != null && CombatManager.Instance.CombatSlots.CurrentSelectedAction == "attack" &&
            ConsoleActions.Find("Canvas/Actions/AttackButton").GetComponent<UnityEngine.UI.Button>().interactable;
    }
}
