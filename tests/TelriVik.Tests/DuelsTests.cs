/*
 * Plays duel flows through the Game driver (Do, TickUntil, List) and checks each outcome in up to
 * three places: the active scene, GameManager.Dungeon.CurrentResponse, and the server's own view,
 * read over HTTP with ServerGet or over a raw lobby socket with LobbyPing. Each test builds its
 * starting screen with MainMenu, then RankingTab or Adventures. These helpers return only once a
 * given piece of UI text is listed, so the next command finds its button. PlayerPrefs keys ending
 * in the raider id hold the secrets and room code the client stored. Every test ends with
 * NoExceptions, which fails with the text of any exception the player loop caught.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using TelriVik.GameServices;
using TelriVik.Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TelriVik.Player.SceneData;

namespace TelriVik.Tests
{
    /// <summary>
    /// Duels with Sir Aldric (101): the queue on the raider menu's Ranking tab (matched with the server's opponent,
    /// Morgath the Grey, after the seed's queueSeconds), leaving it or timing out, the private rooms of the Adventures
    /// menu (create, join, an unknown code), the duel's turns in the Combat scene, and the result with its reputation.
    /// </summary>
    public class DuelsTests
    {
        /// <summary>
        /// Path prefix for the Ranking tab. It keeps its trailing slash because child names are
        /// appended straight to it.
        /// </summary>
        private const string Ranking = "Canvas/RaiderMenu/Ranking/";
        /// <summary>
        /// Path prefix for the duel rooms panel of the Adventures menu, used the same way as
        /// Ranking.
        /// </summary>
        private const string Rooms = "Canvas/Adventures/Dungeons/Duels/";

        [Fact]
        public void The_unranked_queue_searches_until_matched_and_the_duel_opens_in_the_combat_scene()
        {
            // RankingTab returns only once the queue button reads "Find a match", so this click
            // lands on an idle queue.
            var game = RankingTab();
            game.Do($"click {Ranking}Battle/battleQueueButton");
            Assert.Contains($"{Ranking}Battle/battleQueueButton \"Searching...\"", game.List());

            // The second argument bounds the wait. Matching and the Combat scene load must both
            // happen within it.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 15);
            var response = GameManager.Dungeon.CurrentResponse;
            Assert.Equal("duel_combat", response.eventType);
            Assert.Equal("UNRANKED_PVP", response.instanceType);
            Assert.Equal("Sir Aldric", response.eventData.party1[0].name);
            // The party's secret must be the one the client stored under secret-101, which ties
            // the combat to the queue this client joined.
            Assert.Equal(PlayerPrefs.GetString("secret-101"), response.eventData.party1[0].secret);
            Assert.Equal("Morgath the Grey", response.eventData.party2[0].name);
            // A separate server query must report the same instance type as the raider's ongoing
            // instance.
            Assert.Equal("UNRANKED_PVP", (string)ServerGet("api/raider?id=101")["OngoingInstance"]["instanceType"]);
            NoExceptions();
        }

        [Fact]
        public void Closing_the_tab_while_searching_leaves_the_queue()
        {
            var game = RankingTab();
            game.Do($"click {Ranking}Battle/battleQueueButton", "wait 0.5");
            // Both secrets are read while the queue is still open, because LobbyPing needs them
            // after the tab has closed.
            string playerSecret = PlayerPrefs.GetString("secret-101"), secret = PlayerPrefs.GetString("duel-101");
            game.Do($"click {Ranking}closeButton", "wait 1.5");
            // The equipment button on the raider selector shows that the main menu is back.
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/EquipmentButton"), 10);

            // Past the seed's 3 s, a queue still open would be matched by the next poll: it is gone instead.
            game.TickFor(2f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Any status other than "ok" shows that the lobby no longer answers for these secrets.
            Assert.NotEqual("ok", LobbyPing(playerSecret, secret));
            // The raider has no ongoing instance left on the server.
            Assert.Null(ServerGet("api/raider?id=101")["OngoingInstance"]);
            NoExceptions();
        }

        [Fact]
        public void The_search_stops_counting_when_its_time_runs_out()
        {
            var game = RankingTab();
            // Sets the component's totalSearchTime to 1, so the search runs out long before a
            // match could arrive.
            ConsoleActions.Find("Canvas/RaiderMenu/Ranking").GetComponent<RankedPvP>().Set("totalSearchTime", 1);
            game.Do($"click {Ranking}Battle/battleQueueButton", "wait 0.5");

            // Still before the seed's 3 s match: the time shown stopped at the search's 1 s.
            game.TickFor(1.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // The test has ticked 0.5 + 1.5 = 2 s, yet the counter reads 1 s, so it stopped at the
            // limit instead of reaching 2.
            Assert.Contains($"{Ranking}Battle/TimeElapsed \"0m: 1s\"", game.List());
            // The queue button offers a new search.
            Assert.Contains($"{Ranking}Battle/battleQueueButton \"Find a match\"", game.List());
            NoExceptions();
        }

        [Fact]
        public void A_created_room_shows_its_code_and_the_duel_starts_when_someone_joins_with_it()
        {
            var game = Adventures();
            game.Do($"click {Rooms}CreateButton");
            // The room code is six uppercase letters or digits. The doubled braces in the
            // interpolated string produce the literal {6}.
            game.TickUntil(() => Regex.IsMatch(game.List(), $"{Regex.Escape(Rooms)}RoomCode = \"[A-Z0-9]{{6}}\""), 10);
            string code = ConsoleActions.Find(Rooms + "RoomCode").GetComponent<TMP_InputField>().text;
            game.Do("wait 1.1");
            // Only the start of the countdown text is matched, so the characters that follow it
            // are not checked.
            Assert.Contains($"{Rooms}Countdown \"2 : 5", game.List());
            // Copy then paste carries the code through the clipboard into the JoinCode field.
            game.Do($"click {Rooms}CopyButton", $"click {Rooms}PasteButton");
            Assert.Contains($"{Rooms}JoinCode = \"{code}\"", game.List());

            // Another player (Nyx, from another client) joins with the code: the creator's lobby poll is matched.
            var joined = ServerGet($"api/duel/join?id=102&code={code}");
            Assert.Equal(code, (string)joined["code"]);
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 15);
            var response = GameManager.Dungeon.CurrentResponse;
            Assert.Equal("CUSTOM_PVP", response.instanceType);
            Assert.Equal("Sir Aldric", response.eventData.party1[0].name);
            Assert.Equal("Nyx Thornveil", response.eventData.party2[0].name);
            NoExceptions();
        }

        [Fact]
        public void Joining_a_room_by_its_code_starts_the_duel_with_the_sides_put_the_right_way_round()
        {
            var game = Adventures();
            // The room code is typed straight into the field. The asserts below show the room is
            // hosted by Morgath.
            game.Do($"type {Rooms}JoinCode MRG477", $"click {Rooms}JoinButton");

            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 15);
            var response = GameManager.Dungeon.CurrentResponse;
            Assert.Equal("duel_combat", response.eventType);
            Assert.Equal("CUSTOM_PVP", response.instanceType);
            // The server lists the room's host first; the joiner's client swaps the parties by its secret.
            Assert.Equal("Sir Aldric", response.eventData.party1[0].name);
            Assert.Equal("Morgath the Grey", response.eventData.party2[0].name);
            // Joining stores the room's code under room-101.
            Assert.Equal("MRG477", PlayerPrefs.GetString("room-101"));
            NoExceptions();
        }

        [Fact]
        public void An_unknown_room_code_is_refused_and_no_duel_socket_opens()
        {
            var game = Adventures();
            // After one second the unknown code has not moved the game off the main menu.
            game.Do($"type {Rooms}JoinCode NOPE42", $"click {Rooms}JoinButton", "wait 1");

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Contains($"{Rooms}JoinButton", game.List());
            // PlayerPrefs.GetString returns an empty string for a missing key, so neither a secret
            // nor a room was stored.
            Assert.Equal("", PlayerPrefs.GetString("secret-101"));
            Assert.Equal("", PlayerPrefs.GetString("room-101"));
            NoExceptions();
        }

        [Fact]
        public void The_duels_turns_alternate_between_the_raider_and_the_servers_opponent()
        {
            var game = Adventures();
            game.Do($"type {Rooms}JoinCode MRG477", $"click {Rooms}JoinButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 15);

            // Morgath (the room's host) acts first: his attack reaches Sir Aldric, then the turn is the raider's.
            game.TickUntil(TurnOpen, 20);
            // Combat ids are "raider_" followed by the raider's id.
            var me = Slot("raider_101");
            var him = Slot("raider_4077");
            // Hit points 60 + 5 per level: Sir Aldric (12) 120, Morgath (15) 135; an attack takes 12.
            Assert.Equal(108f, me.SlotHp.CurrHp);
            Assert.Equal(135f, him.SlotHp.CurrHp);
            // Attacking takes two clicks: the action, then the target button on the enemy's first
            // slot.
            game.Do($"click {Actions}AttackButton", $"click {EnemySlot}SlotCanvas/TargetButton");
            // 135 − 12 = 123 once the raider's attack lands.
            game.TickUntil(() => him.SlotHp.CurrHp == 123f, 10);
            // Right after the hit the turn has passed, so the attack button is no longer
            // interactable.
            Assert.False(TurnOpen());
            // Morgath's second attack brings 108 − 12 to 96, and the turn comes back to the
            // raider.
            game.TickUntil(() => TurnOpen() && me.SlotHp.CurrHp == 96f, 15);
            NoExceptions();
        }

        [Fact]
        public void A_ranked_duel_given_up_shows_the_winner_moves_the_reputation_and_returns_to_the_main_menu()
        {
            var game = RankingTab();
            // Ranked play is open only in the ranked hours (the toggle is locked outside them): switched on as then.
            var toggle = ConsoleActions.Find($"{Ranking}Battle/RankedToggle").GetComponent<UnityEngine.UI.Toggle>();
            // Set directly on the component, so the locked state of the toggle does not block the
            // test.
            toggle.isOn = true;
            game.Do($"click {Ranking}Battle/battleQueueButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Combat", 15);
            Assert.Equal("RANKED_PVP", GameManager.Dungeon.CurrentResponse.instanceType);

            game.TickUntil(TurnOpen, 20);
            // Run away, then confirm, gives up the duel.
            game.Do($"click {Actions}RunAwayButton", "click Canvas/RunAwayWindow/YesButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "DungeonCompleted", 15);
            game.TickUntil(() => game.List().Contains("Morgath the Grey is victorious!"), 10);
            Assert.Equal("duel_result", GameManager.Dungeon.CurrentResponse.eventType);
            Assert.Equal("Sir Aldric", GameManager.Dungeon.CurrentResponse.eventData.loserData.name);

            var ranked = ServerGet("api/reputation?id=101")["rankedData"];
            // The loser loses 25 reputation: 1240 → 1215.
            Assert.Equal(1240 - 25, (int)ranked["reputation"]);
            Assert.Equal(10, (int)ranked["rankedLosses"]);
            // The seeded counts, each raised by this one ranked loss.
            Assert.Equal(24, (int)ranked["rankedBattleCount"]);
            // The winner gains the same 25: 1390 → 1415.
            Assert.Equal(1390 + 25, (int)ServerGet("api/reputation?id=4077")["rankedData"]["reputation"]);

            game.TickUntil(() => game.List().Contains("Canvas/ContinueButton"), 10);
            game.Do("click Canvas/ContinueButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/EquipmentButton"), 15);
            Assert.Null(ServerGet("api/raider?id=101")["OngoingInstance"]);
            game.Do("click Canvas/RaiderSelector/EquipmentButton");
            game.TickUntil(() => game.List().Contains("Canvas/Menus/MenuBase/MainPanel/NavBar/Ranking_button"), 10);
            // The raider menu downloads the raider again; the Ranking tab shows the reputation held when it opens.
            game.TickUntil(() => GameManager.PlayerRaiders.ActiveRaider.raiderData.rankedData.reputation == 1215, 10);
            game.Do("click Canvas/Menus/MenuBase/MainPanel/NavBar/Ranking_button");
            // The reputation is shown with a thousands separator.
            game.TickUntil(() => game.List().Contains($"{Ranking}reputationText \"Reputation:  1,215\""), 10);
            NoExceptions();
        }

        // --- the Player's side ---

        private static Game MainMenu()
        {
            var game = Game.Start().LogIn();
            // Both the selected raider's name and the keys text must be listed before the menu
            // counts as loaded.
            game.TickUntil(() => game.List().Contains("Canvas/RaiderSelector/SelectedRaiderName \"Sir Aldric\"")
                                 && game.List().Contains("Dungeon Keys:"), 15);
            return game;
        }

        private static Game RankingTab()
        {
            var game = MainMenu();
            game.Do("click Canvas/RaiderSelector/EquipmentButton");
            // The raider menu's nav bar must be listed before its Ranking button can be clicked.
            game.TickUntil(() => game.List().Contains("Canvas/Menus/MenuBase/MainPanel/NavBar/Ranking_button"), 10);
            game.Do("click Canvas/Menus/MenuBase/MainPanel/NavBar/Ranking_button");
            game.TickUntil(() => game.List().Contains($"{Ranking}Battle/battleQueueButton \"Find a match\""), 10);
            return game;
        }

        private static Game Adventures()
        {
            var game = MainMenu();
            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            // The rooms panel counts as open once its JoinButton is listed.
            game.TickUntil(() => game.List().Contains(Rooms + "JoinButton"), 10);
            return game;
        }

        private const string Actions = "Canvas/Actions/";
        private const string EnemySlot = "Slots/Enemy/Place0/CombatSlot(Clone)/";

        // The raider's turn is open: the attack button can be pressed.
        private static bool TurnOpen() =>
            Gameplay.Combat.CombatManager.Instance != null && ConsoleActions.Find(Actions + "AttackButton")?.GetComponent<UnityEngine.UI.Button>().interactable == true;

        /// <summary>
        /// Requires the Combat scene's CombatManager. Outside combat, Instance is null and this
        /// throws.
        /// </summary>
        private static CombatSlot Slot(string combatId) => Gameplay.Combat.CombatManager.Instance.CombatSlots.GetCombatSlot(combatId);

        /// <summary>
        /// The exceptions are joined into the failure message, so a failed test shows them.
        /// </summary>
        private static void NoExceptions() => Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n\n", PlayerLoop.Exceptions));

        /// <summary>The server asked directly, as another client of the account.</summary>
        private static JsonNode ServerGet(string path) => JsonNode.Parse(Game.Server().GetStringAsync(path).Result);

        /// <summary>Another client on the lobby socket of the given secrets: the status its lobby poll gets.</summary>
        private static string LobbyPing(string playerSecret, string secret)
        {
            // Only the Authority part (host and port) of the configured server is used. The scheme
            // is replaced by ws.
            var server = new Uri(Environment.GetEnvironmentVariable("TELRIVIK_SERVER"));
            using var socket = new ClientWebSocket();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            // The two secrets go into the socket.io query string, with an empty room code.
            socket.ConnectAsync(new Uri($"ws://{server.Authority}/socket.io/?secret={playerSecret}&playerSecret={secret}&code="), timeout.Token).Wait();
            // The same lobby event the client polls with, sent as a text frame with id 1.
            var ping = Encoding.UTF8.GetBytes("{\"type\":\"event\",\"name\":\"instance:lobby:v1\",\"args\":[],\"id\":1}");
            socket.SendAsync(ping, WebSocketMessageType.Text, true, timeout.Token).Wait();
            // Each receive is parsed on its own, so a message is read as a single frame of at most
            // 64 KiB.
            var buffer = new byte[64 * 1024];
            // Messages other than the ack are skipped. If no ack arrives, the 10 s token cancels
            // and the blocked call throws.
            while (true)
            {
                var result = socket.ReceiveAsync(buffer, timeout.Token).Result;
                var message = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
                // The status is the first field of the ack's first argument.
                if ((string)message["type"] == "ack") return (string)message["args"][0]["status"];
            }
        }
    }
}
