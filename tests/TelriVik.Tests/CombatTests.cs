using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Gameplay.Combat;
using TelriVik.Player;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace TelriVik.Tests
{
    /// <summary>
    /// The fight at the end of a dungeon run (Nyx against the wolf, Glimmer of Hope), played through the Combat scene's
    /// buttons and keys, then the results on the DungeonCompleted scene and back to the main menu.
    /// </summary>
    public class CombatTests
    {
        private const string Actions = "Canvas/Actions/";
        private const string Wolf = "monster_wolf";
        private const string RaiderSlot = "Slots/Friendly/Place0/CombatSlot(Clone)/";
        private const string Potion = "Canvas/Consumables/Panel/ConsumableButton(Clone)";
        private const string WolfSlot = "Slots/Enemy/Place0/CombatSlot(Clone)/";
        private readonly ITestOutputHelper _output;

        public CombatTests(ITestOutputHelper output)
        {
            _output = output;
        }

        [Fact]
        public void The_fight_is_set_up_with_the_slots_bars_action_buttons_and_the_logs_first_line()
        {
            var game = Fight();
            string screen = game.List();

            Assert.Contains("LogEntry(Clone)/Text \"<color=#4682B4>Nyx Thornveil</color> challenges <color=#DC143C>Wolf</color> to battle.\"", screen);
            Assert.Contains(Actions + "AttackButton \"Space\"", screen);
            Assert.Contains(Actions + "Abilities/Skill1Button \"1\"", screen);
            Assert.Contains(Actions + "RuneButton \"F\"", screen);
            Assert.Contains(Actions + "RunAwayButton \"P\"", screen);
            Assert.Contains(RaiderSlot + "SlotCanvas/HpBar/_dualCurrHp \"100\"", screen);
            Assert.Contains(WolfSlot + "SlotCanvas/HpBar/_soloCurrHp \"30\"", screen);
            Assert.Contains(WolfSlot + "SlotCanvas/TargetButton", screen);
            Assert.Equal("lacerate", CombatManager.Instance.GetParticipantViewForCurrentTurn().actions[2].classTalent.id);
            // The key of a skill slot Nyx has no skill in (3) leaves the attack chosen; Defend has a key of its own.
            game.Do("key Alpha3");
            Assert.Equal("attack", CombatManager.Instance.CombatSlots.CurrentSelectedAction);
            game.Do("key D");
            Assert.Equal("defend", CombatManager.Instance.CombatSlots.CurrentSelectedAction);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_turn_sends_the_chosen_action_at_the_clicked_target_and_shows_both_sides_hits()
        {
            var game = Fight();

            // The ability, then the wolf's slot: sent; the wolf's answer comes back with it.
            game.Do("click " + Actions + "Abilities/Skill1Button", "click " + WolfSlot + "SlotCanvas/TargetButton");
            game.TickUntil(() => game.List().Contains(WolfSlot + "SlotCanvas/HpBar/_soloCurrHp \"12\"") && TurnOpen(), 10);
            string screen = game.List();
            Assert.Contains(RaiderSlot + "SlotCanvas/HpBar/_dualCurrHp \"93\"", screen);
            Assert.Matches("LogEntry\\(Clone\\)#2/Text \"[^\"]*Nyx Thornveil[^\"]*Wolf", screen);
            Assert.Matches("LogEntry\\(Clone\\)#3/Text \"[^\"]*Wolf[^\"]*Nyx Thornveil", screen);

            // The next-target key (the wolf is the only one), then the attack's key: cast at that target.
            game.Do("key Tab", "key Space");
            game.TickUntil(() => game.List().Contains(WolfSlot + "SlotCanvas/HpBar/_soloCurrHp \"0\""), 10);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void An_action_the_server_refuses_reopens_the_turn()
        {
            var game = Fight();
            // As a slot no longer there would: the server answers "error", nothing changes.
            CombatManager.Instance.CurrentFight.SetPlayerAction("attack", new List<string> { "monster_nobody" });
            game.TickFor(1);
            Assert.Equal(30, Slot(Wolf).SlotHp.CurrHp);

            // The turn is open again: the attack's key (pressed on the chosen attack) casts it at the wolf.
            game.Do("key Space");
            game.TickUntil(() => Slot(Wolf).SlotHp.CurrHp == 18, 10);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void A_potion_from_the_consumables_panel_heals_and_its_count_drops()
        {
            var game = Fight();
            game.Do("key Space");
            game.TickUntil(() => TurnOpen() && Slot(Wolf).SlotHp.CurrHp == 18, 10);
            game.Do("key Space");
            game.TickUntil(() => TurnOpen() && Slot(Wolf).SlotHp.CurrHp == 6, 10);
            Assert.Equal(86, Slot("raider_102").SlotHp.CurrHp);

            // The panel, the minor health potion, then Nyx's own slot as its target.
            game.Do("click " + Actions + "PotionsButton");
            Assert.Contains(Potion + " \"Q\"", game.List());
            Assert.Contains(Potion + "/Amount \"5\"", game.List());
            game.Do("click " + Potion);
            Assert.DoesNotContain("Canvas/Consumables", game.List());
            game.Do("click " + RaiderSlot + "SlotCanvas/TargetButton");

            // One potion less, at once (each turn's set-up of the buttons counts it only once).
            game.Do("click " + Actions + "PotionsButton");
            Assert.Contains(Potion + "/Amount \"4\"", game.List());
            game.TickUntil(() => TurnOpen() && game.List().Contains("#7/Text"), 10);
            string screen = game.List();
            Assert.Contains("LogEntry(Clone)#6/Text \"<color=#4682B4>Nyx Thornveil</color> drank Minor health potion and recovered 14 HP.", screen);
            Assert.Contains(RaiderSlot + "SlotCanvas/HpBar/_dualCurrHp \"93\"", screen);
            Assert.Contains(Potion + "/Amount \"4\"", screen);
            Assert.Equal("4", GameManager.StashCurrency.Balance.BalanceCurrency["MINOR_HEALTH_POTION"]);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Running_away_asks_first_then_ends_the_fight_as_a_run_away_with_no_loot()
        {
            var game = Fight();

            // Asked, and declined: the fight goes on. Asked again (its key), and confirmed.
            game.Do("click " + Actions + "RunAwayButton");
            Assert.Contains("Canvas/RunAwayWindow/Text \"Run away from this fight?\"", game.List());
            game.Do("click Canvas/RunAwayWindow/NoButton");
            Assert.DoesNotContain("RunAwayWindow", game.List());
            game.Do("key P", "click Canvas/RunAwayWindow/YesButton");

            game.TickUntil(() => game.List().Contains("Player has run away!"), 10);
            game.TickUntil(() => SceneManager.GetActiveScene().name == "DungeonCompleted", 10);
            game.TickUntil(() => game.List().Contains("Canvas/ContinueButton"), 5);
            string screen = game.List();
            Assert.Contains("Canvas/Results/Raider1/XPEarned \"+0 XP\"", screen);
            Assert.Contains("Canvas/Results/Raider1/ItemsEarned \"0 items earned\"", screen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Beating_the_wolf_shows_the_loot_in_the_chest_and_continuing_puts_it_in_the_inventory()
        {
            var game = Fight();
            game.Do("key Alpha1", "click " + WolfSlot + "SlotCanvas/TargetButton");
            game.TickUntil(() => TurnOpen() && Slot(Wolf).SlotHp.CurrHp == 12, 10);
            game.Do("key Space");
            game.TickUntil(() => game.List().Contains("Nyx Thornveil</color> is victorious!"), 10);

            // The results wait in the chest: it drops, then a click opens it.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "DungeonCompleted", 10);
            Assert.DoesNotContain("Canvas/ContinueButton", game.List());
            game.TickFor(1.5f);
            game.Do("click Canvas/Chest");
            game.TickUntil(() => game.List().Contains("Canvas/ContinueButton"), 5);
            string screen = game.List();
            Assert.Contains("Canvas/Results/Raider1/RaiderName \"Nyx Thornveil\"", screen);
            Assert.Contains("Canvas/Results/Raider1/XPEarned \"+150 XP\"", screen);
            Assert.Contains("Canvas/Results/Raider1/ItemsEarned \"1 item earned\"", screen);
            Assert.Contains("Canvas/Results/Raider1/Items/LootCard(Clone)/_itemName \"Iron Dagger\"", screen);
            // The raid spent one of Nyx's five runs on the server when it started.
            game.TickUntil(() => game.List().Contains("Canvas/Results/Raider1/RunsRemaining \"Runs remaining: 4\""), 5);

            // Continue: the instance ends, the main menu comes back (its roster with Nyx's four runs), and the dagger is
            // in Nyx's inventory.
            game.Do("click Canvas/ContinueButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
            game.TickUntil(() => Regex.IsMatch(game.List(), @"(Cell \d+)/itemName ""Nyx Thornveil""[\s\S]*?\1/runsRemaining ""4 runs left"""), 10);
            Assert.False(PlayerPrefs.HasKey("secret-102"));
            var raider = JsonNode.Parse(Game.Server().GetStringAsync("api/raider?id=102&inventory=true").Result);
            Assert.Contains(raider["inventory"].AsArray(), i => (string)i["item"]["name"] == "Iron Dagger" && !(bool)i["equipped"]);
            Assert.Null(raider["OngoingInstance"]);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // The game logged in, the raid started with Nyx and walked to the fight, which waits for the player's action.
        private static Game Fight()
        {
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Canvas/MainMenu/keysText \"Dungeon Keys:"), 15);
            string cell = Regex.Match(game.List(), @"(Canvas/[^""\n]*?)/itemName ""Nyx Thornveil""").Groups[1].Value;
            game.Do($"click {cell}/backer");
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            string card = Regex.Match(game.List(), @"(Canvas/[^""\n]*?)/Title ""Glimmer of Hope""").Groups[1].Value;
            game.Do($"click {card}/RaidButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Dungeon" && Object.FindObjectOfType<Gameplay.Raiders.Raider>() != null, 20);
            game.TickUntil(() => GameManager.Dungeon.CurrentResponse?.eventType == "explore" && Object.FindObjectOfType<CompositeCollider2D>()?.transform.childCount > 0, 20);
            game.TickFor(0.3f);
            game.Do("key Space");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 60);
            game.TickUntil(TurnOpen, 20);
            return game;
        }

        // The player's turn is open: the basic attack is selected and its button can be pressed.
        private static bool TurnOpen() =>
            CombatManager.Instance != null && CombatManager.Instance.CombatSlots.CurrentSelectedAction == "attack" &&
            ConsoleActions.Find(Actions + "AttackButton").GetComponent<UnityEngine.UI.Button>().interactable;

        private static CombatSlot Slot(string combatId) => CombatManager.Instance.CombatSlots.GetCombatSlot(combatId);
    }
}
