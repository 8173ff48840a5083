/*
 * Plays the dungeon flow through the same Game driver: it picks a raider by name on the main menu,
 * clicks a dungeon card's raid button found by its title, and watches scenes, PlayerPrefs keys and
 * GameManager state. Tests that start a run do so inside try/finally and call Abandon. Abandon
 * closes the socket and asks the backend to end the run, so the raider has no instance going
 * afterwards. The reconnect test restarts the game with StartAgain to see the ongoing instance
 * come back. Two tests set up scene objects directly: a registered scene holding a flickering
 * Light2D, and a sort toggle switched on through its component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;
using static TelriVik.Player.SceneData;

namespace TelriVik.Tests
{
    /// <summary>
    /// The dungeon run from the missions menu: starting a raid, its floors up to the combat event, reconnecting and
    /// abandoning; and the 001_part light and shadow scripts the Dungeon scene runs. The runs use Wren (103) and Nyx (102),
    /// whose runs the server spends, so that Sir Aldric's keys and runs stay as seeded for the other tests.
    /// </summary>
    public class DungeonRunTests
    {
        /// <summary>
        /// Path prefix of the dungeon list. CardTitles builds its pattern from it and it ends in a
        /// slash.
        /// </summary>
        private const string Missions = "Canvas/Adventures/Dungeons/";

        [Fact]
        public void The_raid_button_starts_the_run_and_shows_the_dungeons_intro()
        {
            var game = MainMenu("Wren");
            try
            {
                game.Do("click Canvas/RaiderSelector/AdventuresButton");
            game.Do("click " + RaidButton(game, "Memento Mori"));
                // The intro's title is written with dashes around the dungeon name.
                game.TickUntil(() => game.List().Contains("_dungeonTitleText \"- Memento Mori -\""), 15);

                string screen = game.List();
                Assert.Contains("Intro/_descriptionText \"Bones rattle in the halls beneath the old chapel.", screen);
                Assert.Contains("Intro/_dungeonMusicCreditsText \"Music: The Hollow Choir\"", screen);
                // Once the run starts, both its secret and its dungeon are stored under keys
                // ending in 103.
                Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("secret-103")));
                Assert.Equal("MEMENTO_MORI", PlayerPrefs.GetString("dungeon-103"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
            finally
            {
                // Inside finally, so the run is ended even when an assert above fails.
                Abandon(game);
            }
        }

        [Fact]
        public void Without_runs_or_keys_the_raid_says_so_and_the_raid_buttons_come_back()
        {
            var game = MainMenu("Wren");
            // Only the local copies of the runs and the key count are zeroed, before the click, so
            // the refusal comes from this state.
            GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining = 0;
            GameManager.StashCurrency.Stash.ProductsStash["GAME_DUNGEON_KEY_0001"] = 0;
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            game.Do("click " + RaidButton(game, "Glimmer of Hope"));
            // Half a second of ticking gives the refusal time to show.
            game.TickFor(0.5f);

            string screen = game.List();
            Assert.Contains("You are out of runs.", screen);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // No raid button is left in the disabled state after the refusal.
            Assert.DoesNotMatch(new Regex(@"RaidButton ""Raid"" \(disabled\)"), screen);
            Assert.Equal("", PlayerPrefs.GetString("secret-103"));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_floors_are_drawn_and_walked_until_the_npc_and_the_enemy_hand_over_to_the_combat()
        {
            var game = MainMenu("Nyx Thornveil");
            try
            {
                game.Do("click Canvas/RaiderSelector/AdventuresButton");
            game.Do("click " + RaidButton(game, "Glimmer of Hope"));
                // The Dungeon scene alone is not enough: a Raider component must exist too.
                game.TickUntil(() => SceneManager.GetActiveScene().name == "Dungeon" && Object.FindObjectOfType<Gameplay.Raiders.Raider>() != null, 20);
                // The composite collider gets its children, the shadow casters, only after the
                // floor is built.
                game.TickUntil(() => Object.FindObjectOfType<CompositeCollider2D>()?.transform.childCount > 0, 20);

                // Floor 0 is drawn: the walls make the composite's outlines, one shadow caster each, all switched on.
                var composite = Object.FindObjectOfType<CompositeCollider2D>();
                Assert.True(composite.pathCount > 0);
                // A few more frames before reading the casters.
                game.TickFor(0.3f);
                var casters = composite.GetComponentsInChildren<ShadowCaster2D>();
                // One caster per path of the composite.
                Assert.Equal(composite.pathCount, casters.Length);
                var points = new List<Vector2>();
                for (int i = 0; i < casters.Length; i++)
                {
                    // GetPath fills points with path i. The caster's shape must be the same points
                    // with z set to 0.
                    composite.GetPath(i, points);
                    Assert.Equal(points.Select(p => new Vector3(p.x, p.y, 0)), casters[i].shapePath);
                    Assert.True(casters[i].gameObject.activeSelf && casters[i].selfShadows);
                }
                Assert.Equal(0, GameManager.Dungeon.CurrentFloor);

                // Space lets the run go on past the intro.
                game.Do("key Space");
                // What the dialog box shows, frame by frame (each line is typed out in full before the run goes on).
                // And who stands on the last floor: the NPC at the end, the enemy once it has walked up.
                var seen = new HashSet<string>();
                bool npc = false, enemy = false;
                // The predicate also samples every tick, collecting dialog text and actor flags
                // until the Combat scene is active.
                game.TickUntil(() =>
                {
                    var dialog = GameManager.Dungeon.DialogWriter;
                    // The Unity object's bool test skips a destroyed or missing writer. The true
                    // argument finds the text even when inactive.
                    if (dialog) seen.Add(dialog.GetComponentInChildren<TMPro.TMP_Text>(true).text);
                    // The or-assignment keeps each flag once it is seen, since the actors are gone
                    // by the time Combat loads.
                    npc |= Object.FindObjectOfType<EndOfRoomActor>()?.ActorProcessed == true;
                    enemy |= Object.FindObjectOfType<DungeonEnemy>()?.GetComponentInChildren<SpriteRenderer>().enabled == true;
                    return SceneManager.GetActiveScene().name == "Combat";
                }, 90);

                Assert.Contains("The stairs are slick with old wax.", seen);
                Assert.Contains("Something breathes beyond the last door.", seen);
                Assert.Contains("Stir, stir... who comes to spoil the broth?", seen);
                Assert.Contains("The wolf bares its teeth.", seen);
                Assert.True(npc && enemy);
                // The run ends on floor 1, the second floor.
                Assert.Equal(1, GameManager.Dungeon.CurrentFloor);
                Assert.Equal("combat", GameManager.Dungeon.CurrentResponse.eventType);
                // The player's side is raider 102, Nyx.
                Assert.Equal("raider_102", GameManager.Dungeon.CurrentResponse.eventData.party1[0].combatId);
                Assert.Empty(PlayerLoop.Exceptions);
            }
            finally
            {
                Abandon(game);
            }
        }

        [Fact]
        public void A_run_left_going_is_continued_from_the_reconnect_popup_and_then_abandoned()
        {
            var game = MainMenu("Wren");
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            game.Do("click " + RaidButton(game, "Memento Mori"));
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Dungeon", 20);
            // Dropping the socket leaves the run going on the server.
            CloseSocket();

            // The game starts again: the raider's ongoing instance comes down with it, and the run is continued.
            game = MainMenu("Wren", again: true);
            // The ongoing instance turns the Adventures button into "Reconnect".
            Assert.Contains("Canvas/RaiderSelector/AdventuresButton \"Reconnect\"", game.List());
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            Assert.Contains("Canvas/Adventures/ReconnectPopup/ContinueButton \"Continue\"", game.List());
            game.Do("click Canvas/Adventures/ReconnectPopup/ContinueButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Dungeon" && Object.FindObjectOfType<Gameplay.Raiders.Raider>() != null, 20);
            Assert.Equal("explore", GameManager.Dungeon.CurrentResponse.eventType);
            CloseSocket();

            // Once more, and this time it is abandoned: the server forgets it, and so does the game.
            game = MainMenu("Wren", again: true);
            // Cancel on the reconnect popup abandons the run.
            game.Do("click Canvas/RaiderSelector/AdventuresButton", "click Canvas/Adventures/ReconnectPopup/CancelButton");
            // The null-conditional also accepts an instance removed entirely.
            game.TickUntil(() => GameManager.PlayerRaiders.ActiveRaider.raiderData.OngoingInstance?.instanceSecret == null, 10);
            Assert.Contains("Canvas/RaiderSelector/AdventuresButton \"Adventures\"", game.List());
            Assert.DoesNotContain("ReconnectPopup", game.List());
            // The keys are removed, not just emptied.
            Assert.False(PlayerPrefs.HasKey("secret-103"));
            Assert.False(PlayerPrefs.HasKey("dungeon-103"));

            // A third start shows nothing about the run comes back.
            game = MainMenu("Wren", again: true);
            Assert.Contains("Canvas/RaiderSelector/AdventuresButton \"Adventures\"", game.List());
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            Assert.Contains(Missions + "Scroll/Content/DungeonCard(Clone)/RaidButton", game.List());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_sort_toggle_orders_the_dungeon_cards_by_suggested_level()
        {
            var game = MainMenu("Wren");
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            // The order the cards start in, before any sort.
            Assert.Equal(new[] { "Memento Mori", "Glimmer of Hope", "The Drowned Crypt" }, CardTitles(game));

            // As the Player's `set PATH on` does (the toggles' names have a space, which `set` takes as the value's start).
            SetToggle(Missions + "SortOrder/Suggest Level");
            // Sorting by suggested level swaps the last two cards.
            Assert.Equal(new[] { "Memento Mori", "The Drowned Crypt", "Glimmer of Hope" }, CardTitles(game));

            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void The_light_flickers_every_frame_within_its_variation()
        {
            // Clears the loop so the new scene starts without another test's objects or
            // exceptions.
            PlayerLoop.Reset();
            Light2D light = null;
            SceneManager.RegisterScene("LightTest", () =>
            {
                // Child with a null parent makes a root object carrying both components.
                GameObject torch = Child(null, "Torch", typeof(Light2D), typeof(SpriteRenderer));
                light = torch.GetComponent<Light2D>();
                light.intensity = 2f;
                light.pointLightOuterRadius = 5f;
                // A variation of 0.2 on a base of 2 and a radius of 5 gives the bounds checked
                // below.
                torch.AddComponent<LightIntensityVariation>().Set("_variation", 0.2f).Set("_frequency", 10f);
            });
            SceneManager.LoadScene("LightTest");

            var intensities = new HashSet<float>();
            // 400 ticks of 0.013 s, about 5.2 s of simulated time.
            for (int i = 0; i < 400; i++)
            {
                PlayerLoop.Tick(0.013f);
                // 2 ± 20% = 1.6 to 2.4, with a small float tolerance.
                Assert.InRange(light.intensity, 1.6f - 1e-4f, 2.4f + 1e-4f);
                // 5 ± 20% = 4 to 6.
                Assert.InRange(light.pointLightOuterRadius, 4f - 1e-4f, 6f + 1e-4f);
                intensities.Add(light.intensity);
            }
            // More than 100 distinct values show that the intensity changes from frame to frame.
            Assert.True(intensities.Count > 100);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // The game started and logged in, on the main menu with the raider selected.
        private static Game MainMenu(string raider, bool again = false)
        {
            // The again flag picks StartAgain instead of a fresh Start.
            var game = (again ? Game.StartAgain() : Game.Start()).LogIn();
            game.TickUntil(() => game.List().Contains("Canvas/MainMenu/keysText \"Dungeon Keys:"), 15);
            // Group 1 is the path of the cell whose itemName is the raider. The lazy match stops
            // at the first /itemName.
            string cell = Regex.Match(game.List(), $@"(Canvas/[^""\n]*?)/itemName ""{Regex.Escape(raider)}""").Groups[1].Value;
            // A cell is selected by clicking its backer.
            game.Do($"click {cell}/backer");
            game.TickUntil(() => game.List().Contains($"Canvas/RaiderSelector/SelectedRaiderName \"{raider}\""), 5);
            return game;
        }

        private static string RaidButton(Game game, string title)
        {
            // An empty match means no card has that title, which the next assert rejects.
            string card = Regex.Match(game.List(), $@"(Canvas/[^""\n]*?)/Title ""{Regex.Escape(title)}""").Groups[1].Value;
            Assert.NotEqual("", card);
            return card + "/RaidButton";
        }

        private static void SetToggle(string path)
        {
            TelriVik.Player.ConsoleActions.Find(path).GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            // One tick lets the toggle's change take effect before the cards are read.
            PlayerLoop.Tick();
        }

        /// <summary>
        /// Captures each card title in the order the screen lists them.
        /// </summary>
        private static string[] CardTitles(Game game) =>
            Regex.Matches(game.List(), $@"{Regex.Escape(Missions)}Scroll/Content/[^/]+/Title ""([^""]+)""").Select(m => m.Groups[1].Value).ToArray();

        private static void CloseSocket()
        {
            var backend = ServiceLocator.Get<BackendService>();
            // OnDisconnected is called only while the socket is open.
            if (backend != null && backend.IsSocketOpen()) backend.OnDisconnected();
        }

        // Ends the run on the server (as the reconnect popup's cancel does), so the raider has no instance going.
        private static void Abandon(Game game)
        {
            CloseSocket();
            var raider = GameManager.PlayerRaiders.ActiveRaider;
            bool done = false;
            // Ends the run on the server for the active raider. The callback sets done, and the
            // next line waits up to 10 for it.
            ServiceLocator.Get<BackendService>().AbortReconnect(raider, false, _ => done = true);
            game.TickUntil(() => done, 10);
        }
    }
}
