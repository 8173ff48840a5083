/*
 * xUnit tests drive the game through Game's text commands (click, set, type, key) and check the
 * text listing returned by List() and the live game state. They cover roster selection, sorting,
 * search and favourite filters, favourites saved on the server across a logout, guild raiders,
 * volume and key-bind persistence, menus, and the error and guild-run popups. Most tests start
 * from MainMenu, which logs in and ticks until the "Dungeon Keys: 4" text appears. Tests that
 * change shared state (favourites, PlayerPrefs, filters, the sort, the guild flag) reset it in
 * finally blocks, so the next test sees the default five rows in Level order.
 */
using System.Linq;
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.Player;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TelriVik.Tests
{
    /// <summary>The main menu from the Player: the roster, favourites, logging out, settings, audio, key binds, menus and popups.</summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Roster cells are numbered from 0: in the default Level order, Cell 0 is Sir Aldric
        /// (101), Cell 3 is Nyx Thornveil (102) and Cell 4 is Wren (103).
        /// </summary>
        private const string Rows = "Canvas/Roster/Scroller/Container";
        /// <summary>
        /// The audio panel sits under GameManager's canvas, not under the scene's own Canvas.
        /// </summary>
        private const string Audio = "GameManager/Canvas/AudioSettings/AudioPanel";

        [Fact]
        public void Clicking_a_row_selects_the_raider_and_search_sort_and_favourites_narrow_and_order_the_rows()
        {
            // The checks below assume the default Level order, in which Cell 3 is Nyx Thornveil.
            var game = MainMenu();
            game.Do($"click {Rows}/Cell 3/backer");

            string screen = game.List();
            Assert.Contains("Canvas/RaiderSelector/SelectedRaiderName \"Nyx Thornveil\"", screen);
            Assert.Contains("Canvas/RaiderSelector/SelectedRaiderLvl \"Lvl.8\"", screen);
            Assert.Contains("Canvas/Roster/nameField \"Nyx Thornveil\"", screen);
            Assert.Equal(102, GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId);
            // Lets the selected raider's paper doll finish loading before the roster is filtered
            // and sorted.
            WaitForPreview(game);

            try
            {
                // A raider without stats sorts after every raider with them.
                var rowan = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Single(r => r.raiderData.tokenId == 104).raiderData;
                var stats = rowan.stats;
                rowan.stats = null;
                game.Do("set Canvas/Roster/sorter Strength");
                Assert.Equal(new[] { "Sir Aldric", "Sela Marrow", "Nyx Thornveil", "Wren", "Rowan Ashby" }, Names(game));
                // Puts the stats back so that the later sorts, and other tests, see Rowan with
                // stats again.
                rowan.stats = stats;

                game.Do("set Canvas/Roster/sorter Name");
                Assert.Equal(new[] { "Nyx Thornveil", "Rowan Ashby", "Sela Marrow", "Sir Aldric", "Wren" }, Names(game));
                // The search ignores case: "WR" matches "Wren".
                game.Do("type Canvas/Roster/itemSearch WR");
                Assert.Equal(new[] { "Wren" }, Names(game));
                // Only Nyx is left, so Nyx (102) is already a favourite on the test account before
                // any star is clicked.
                game.Do("click Canvas/Roster/ClearSearch", "set Canvas/Roster/favoritesEnabled on");
                Assert.Equal(new[] { "Nyx Thornveil" }, Names(game));
                // Both filters narrow: a name that no favourite has leaves no row.
                game.Do("type Canvas/Roster/itemSearch ald");
                Assert.Empty(Names(game));
            }
            finally
            {
                // Clears the search, turns off the favourites filter and restores the Level sort.
                // The order assertion just below, and the other tests, rely on that default.
                game.Do("click Canvas/Roster/ClearSearch", "set Canvas/Roster/favoritesEnabled off", "set Canvas/Roster/sorter Level");
            }
            Assert.Equal(new[] { "Sir Aldric", "Rowan Ashby", "Sela Marrow", "Nyx Thornveil", "Wren" }, Names(game));
            NoExceptions();
        }

        [Fact]
        public void The_star_toggles_a_favourite_on_the_server_and_favourites_come_first_after_logging_in_again()
        {
            var game = MainMenu();
            // Keeps a reference to Wren's star so that its sprite can be checked after the click.
            var star = Find($"{Rows}/Cell 4/star");
            try
            {
                game.Do($"click {Rows}/Cell 4/star");
                Assert.Equal("starFilled", star.GetComponent<Image>().sprite.name);
                game.Do("set Canvas/Roster/favoritesEnabled on");
                // With the favourites filter on, Wren now joins Nyx.
                Assert.Equal(new[] { "Nyx Thornveil", "Wren" }, Names(game));

                // Logging in again reloads the favourites from the server, so these checks show
                // that the toggle reached the backend and was not only local.
                game = LogOutAndIn(game);
                // Favourites are string ids sorted as text: "102" before "103".
                Assert.Equal(new[] { "102", "103" }, ServiceLocator.Get<PlayerData>().Favorites.OrderBy(f => f).ToArray());
                // The account list puts favourites first (103, 102), followed by the other
                // raiders.
                Assert.Equal(new[] { 103, 102, 101, 104, 105 }, GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Select(r => r.raiderData.tokenId).ToArray());
                Assert.Equal("starFilled", Find($"{Rows}/Cell 4/star").GetComponent<Image>().sprite.name);
            }
            finally
            {
                // Unstars only if Wren is still a favourite, because a click on an empty star
                // would add her instead.
                if (ServiceLocator.Get<PlayerData>().Favorites.Contains("103"))
                {
                    // Waits out the star's block after a click (about 0.6 s, as the star test at
                    // the end of the class shows) so that this click is not ignored.
                    game.TickFor(0.6f);
                    game.Do($"click {Rows}/Cell 4/star");
                    // Gives the unfavourite click time to take effect before the sprite is
                    // checked.
                    game.TickFor(0.3f);
                }
            }
            Assert.Equal("starEmpty", Find($"{Rows}/Cell 4/star").GetComponent<Image>().sprite.name);
            NoExceptions();
        }

        [Fact]
        public void Logging_out_goes_back_to_the_login_screen_and_logging_in_again_works()
        {
            var game = MainMenu();
            WaitForPreview(game);
            game.Do("click Canvas/LogoutButton");
            // The second argument is the timeout for the scene change.
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Login", 10);
            Assert.Contains("Canvas/LoginPanel/_loginButton \"Log in\"", game.List());
            // Logging out leaves the account's raider list empty.
            Assert.Empty(GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount);

            game.LogIn();
            // "Dungeon Keys: 4" marks that the main menu has finished loading.
            game.TickUntil(() => game.List().Contains("Dungeon Keys: 4"), 15);
            Assert.Equal(new[] { "Sir Aldric", "Rowan Ashby", "Sela Marrow", "Nyx Thornveil", "Wren" }, Names(game));
            // After a fresh login, the first raider in Level order is the one selected.
            Assert.Contains("Canvas/RaiderSelector/SelectedRaiderName \"Sir Aldric\"", game.List());
            NoExceptions();
        }

        [Fact]
        public void The_guild_toggle_adds_the_guild_raiders_on_closing_the_settings_and_removes_them_again()
        {
            var game = MainMenu();
            game.Do("click Canvas/SettingsButton");
            // The guild toggle starts off.
            Assert.Contains("toggle   Canvas/Settings/SettingsPanel/ShowGuildRaiders = off", game.List());

            // Guild raiders load only when the settings close, which is why the next line ticks
            // until the roster has seven rows.
            game.Do("set Canvas/Settings/SettingsPanel/ShowGuildRaiders on", "click Canvas/Settings/SettingsPanel/CloseButton");
            game.TickUntil(() => Names(game).Length == 7, 10);
            // Wren is both the account's and in the guild list: she shows once, and gives the account's username.
            Assert.Equal(new[] { "Sir Aldric", "Rowan Ashby", "Sela Marrow", "Brother Osric", "Nyx Thornveil", "Kaela Dawnspire", "Wren" }, Names(game));
            // The selected raider is still the account's own, so the account username "raider" is
            // shown.
            Assert.Contains("Canvas/RaiderSelector/SelectUserName \"raider\"", game.List());
            // In the seven-row order, Cell 3 is now Brother Osric, a guild raider.
            game.Do($"click {Rows}/Cell 3/backer");
            Assert.Contains("Canvas/RaiderSelector/SelectUserName \"osric\"", game.List());
            Assert.True(GameManager.PlayerRaiders.ActiveRaider.guildRaider);

            game.Do("click Canvas/SettingsButton");
            Assert.Contains("toggle   Canvas/Settings/SettingsPanel/ShowGuildRaiders = on", game.List());
            // Turning the toggle off and closing removes the guild raiders, leaving the five
            // account raiders.
            game.Do("set Canvas/Settings/SettingsPanel/ShowGuildRaiders off", "click Canvas/Settings/SettingsPanel/CloseButton");
            game.TickUntil(() => Names(game).Length == 5, 10);
            Assert.Equal(new[] { "Sir Aldric", "Rowan Ashby", "Sela Marrow", "Nyx Thornveil", "Wren" }, Names(game));
            NoExceptions();
        }

        [Fact]
        public void The_volume_sliders_set_the_mixer_persist_across_a_restart_and_restore_to_half()
        {
            var game = MainMenu();
            var music = Object.FindObjectOfType<MusicManager>();
            // _audioSource1 is the child source that plays the menu clip.
            var source = music.transform.Find("_audioSource1").GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Equal("_musicMenu", source.clip.name);

            game.Do("click GameManager/Canvas/AudioSettingsButton", $"set {Audio}/_musicSlider 0.25", $"set {Audio}/_sfxSlider 0.8");
            Mixer(music).GetFloat("MusicVolume", out float db);
            // The mixer takes decibels from the linear slider value: 20 × log10(0.25) ≈ −12.04 dB,
            // checked to 3 decimal places.
            Assert.Equal(20f * Mathf.Log10(0.25f), db, 3);
            // PlayerPrefs stores the linear slider value, not the decibels.
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"), 3);
            // The SFX volume is kept on the manager as the linear 0.8.
            Assert.Equal(0.8f, music.SFX_VOLUME, 3);
            game.Do("click GameManager/Canvas/AudioSettings/AudioPanel/CloseButton");
            Assert.DoesNotContain(Audio, game.List());

            // After a restart, the sliders are read back from PlayerPrefs.
            game = Game.StartAgain();
            game.Do("click GameManager/Canvas/AudioSettingsButton");
            Assert.Equal(0.25f, Find($"{Audio}/_musicSlider").GetComponent<Slider>().value, 3);
            Assert.Equal(0.8f, Find($"{Audio}/_sfxSlider").GetComponent<Slider>().value, 3);

            // RestoreDefaults puts all three sliders at 0.5 and saves them. This also stops the
            // 0.25 and 0.8 values from leaking into later runs.
            game.Do($"click {Audio}/RestoreDefaults");
            string screen = game.List();
            // The listing shows a slider as "slider path = value (max N)".
            Assert.Contains($"slider   {Audio}/_generalSlider = 0.5 (max 1)", screen);
            Assert.Contains($"slider   {Audio}/_musicSlider = 0.5 (max 1)", screen);
            Assert.Contains($"slider   {Audio}/_sfxSlider = 0.5 (max 1)", screen);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"), 3);
            game.Do($"click {Audio}/CloseButton");
            NoExceptions();
        }

        [Fact]
        public void A_pressed_key_binds_the_row_a_bound_key_moves_Escape_cancels_and_defaults_come_back()
        {
            var game = MainMenu();
            const string binds = "Canvas/KeyBinds";
            try
            {
                game.Do("click Canvas/SettingsButton", "click Canvas/Settings/SettingsPanel/KeyBindsButton");
                // Attack's default key is Space.
                Assert.Contains($"{binds}/Attack/_button \"Space\"", game.List());

                game.Do($"click {binds}/Attack/_button");
                Assert.Contains($"{binds}/PressAKey/Label \"Press a key (Escape cancels)\"", game.List());
                // Pressing G binds it to Attack, saves it under the action's name in PlayerPrefs,
                // and closes the "Press a key" prompt.
                game.Do("key G");
                Assert.Contains($"{binds}/Attack/_button \"G\"", game.List());
                Assert.Equal("G", PlayerPrefs.GetString("Attack"));
                Assert.DoesNotContain($"{binds}/PressAKey", game.List());

                // Binding G to NextTarget takes it away from Attack, which then shows "Empty".
                game.Do($"click {binds}/NextTarget/_button", "key G");
                Assert.Contains($"{binds}/NextTarget/_button \"G\"", game.List());
                Assert.Contains($"{binds}/Attack/_button \"Empty\"", game.List());

                // Escape cancels the prompt and leaves Rune on its default key, F.
                game.Do($"click {binds}/Rune/_button", "key Escape");
                Assert.Contains($"{binds}/Rune/_button \"F\"", game.List());
                Assert.DoesNotContain($"{binds}/PressAKey", game.List());
            }
            finally
            {
                // Restores the default binds even if an assertion fails, so the saved keys do not
                // leak into other tests.
                game.Do($"click {binds}/RestoreDefaults");
            }
            string screen = game.List();
            Assert.Contains($"{binds}/Attack/_button \"Space\"", screen);
            Assert.Contains($"{binds}/NextTarget/_button \"Tab\"", screen);
            Assert.Equal("Space", PlayerPrefs.GetString("Attack"));
            game.Do($"click {binds}/CloseButton");
            // Closing removes the whole key-binds panel, title included.
            Assert.DoesNotContain($"{binds}/Title", game.List());
            NoExceptions();
        }

        [Fact]
        public void The_raider_preset_opens_with_its_tabs_and_closes_and_the_settings_popup_toggles()
        {
            var game = MainMenu();
            // MenuBase exists only while a menu is open.
            Assert.DoesNotContain("Canvas/Menus/MenuBase", game.List());
            game.Do("click Canvas/RaiderSelector/EquipmentButton");
            string screen = game.List();
            // The NavBar path prefix shows that the tab bar was built.
            Assert.Contains("Canvas/Menus/MenuBase/MainPanel/NavBar/", screen);
            Assert.Contains("Canvas/Menus/MenuBase/MainPanel/CloseInPanelButton \"Close\"", screen);
            game.Do("click Canvas/Menus/MenuBase/MainPanel/CloseInPanelButton");
            Assert.DoesNotContain("Canvas/Menus/MenuBase", game.List());

            game.Do("click Canvas/RaiderSelector/AdventuresButton");
            Assert.Contains("Canvas/Menus/MenuBase/MainPanel/NavBar/", game.List());
            // Clicking the dark background closes the menu just as the close button does.
            game.Do("click Canvas/Menus/MenuBase/BlackCloseBackground");
            Assert.DoesNotContain("Canvas/Menus/MenuBase", game.List());

            Assert.DoesNotContain("Canvas/Settings/SettingsPanel", game.List());
            game.Do("click Canvas/SettingsButton");
            Assert.Contains("Canvas/Settings/SettingsPanel/Title \"Settings\"", game.List());
            // The blur behind the settings panel is switched on together with the panel.
            Assert.True(Find("Canvas/Settings/Blur").activeSelf);
            // A second click on the settings button closes the popup.
            game.Do("click Canvas/SettingsButton");
            Assert.DoesNotContain("Canvas/Settings/", game.List());
        }

        [Fact]
        public void A_server_error_shows_the_error_popup_and_its_close_button_hides_it()
        {
            // A wrong password makes the server answer with 400.
            var game = Game.Start().LogIn("not-the-password");
            game.TickUntil(() => game.List().Contains("GameManager/Canvas/LogErrorPopup/_debugText"), 10);
            // The popup's debug text includes the raw HTTP status line.
            Assert.Contains("HTTP/1.1 400 Bad Request", game.List());

            game.Do("click GameManager/Canvas/LogErrorPopup/CloseButton");
            game.TickUntil(() => !game.List().Contains("GameManager/Canvas/LogErrorPopup"), 3);
            // Once the popup is closed, the login panel shows its own readable error.
            Assert.Contains("Canvas/LoginPanel/_errorText \"Wrong email or password\"", game.List());
        }

        [Fact]
        public void A_guild_raiders_run_refused_with_403_shows_the_guild_run_popup_until_closed()
        {
            var game = MainMenu();
            Assert.DoesNotContain("GameManager/Canvas/NotAllowedGuildRun", game.List());
            // Guild raiders have to be on the roster before a guild raider can be looked up by id.
            game.Do("click Canvas/SettingsButton", "set Canvas/Settings/SettingsPanel/ShowGuildRaiders on", "click Canvas/Settings/SettingsPanel/CloseButton");
            game.TickUntil(() => Names(game).Length == 7, 10);
            try
            {
                // 201 is Brother Osric's token id.
                var osric = GameManager.PlayerRaiders.AccountRaiders.GetRaiderById(201);
                var dungeon = ServiceLocator.Get<ServerSharedData>().DungeonsDataDic.Values.First();
                // Starts a raid for a guild raider directly through the backend with an empty
                // callback. The server refuses it with 403, which is what brings up the guild-run
                // popup.
                ServiceLocator.Get<BackendService>().NewRaid(osric, dungeon, Enums.EDifficulty.Normal, osric.guildRaider, _ => { });
                game.TickUntil(() => game.List().Contains("GameManager/Canvas/NotAllowedGuildRun/Message"), 10);

                game.Do("click GameManager/Canvas/NotAllowedGuildRun/CloseButton");
                Assert.DoesNotContain("GameManager/Canvas/NotAllowedGuildRun", game.List());
            }
            finally
            {
                // Resets the static guild flag so that later tests start without guild raiders.
                // This test never closes settings with the toggle off.
                PlayerData.ShowGuildMembers = false;
            }
        }

        [Fact]
        public void The_loading_screen_shows_during_the_login_downloads_and_hides_on_the_main_menu()
        {
            var game = Game.Start();
            // No loading screen shows before login.
            Assert.DoesNotContain("LoadingScreens/Basic", game.List());
            game.LogIn();
            // The loading text shows while player data downloads after login.
            game.TickUntil(() => game.List().Contains("GameManager/Canvas/LoadingScreens/Basic/_loadingText \"Downloading player data. . .\""), 5);
            game.TickUntil(() => game.List().Contains("Dungeon Keys: 4"), 15);
            Assert.DoesNotContain("LoadingScreens/Basic", game.List());
        }

        [Fact]
        public void The_star_is_blocked_after_a_click_and_enabled_again_after_its_time()
        {
            var game = MainMenu();
            try
            {
                game.Do($"click {Rows}/Cell 0/star");
                // A clicked star is disabled at once, and the listing marks it with " (disabled)".
                Assert.Contains($"button   {Rows}/Cell 0/star  (disabled)", game.List());
                game.TickFor(0.6f);
                // After 0.6 s, the star is listed again with no suffix.
                Assert.Contains($"button   {Rows}/Cell 0/star ", game.List());
                Assert.DoesNotContain($"{Rows}/Cell 0/star  (disabled)", game.List());
            }
            finally
            {
                // A second click removes Sir Aldric (101) from the favourites. The tick then waits
                // out the star's block again.
                game.Do($"click {Rows}/Cell 0/star");
                game.TickFor(0.6f);
            }
            Assert.DoesNotContain("101", ServiceLocator.Get<PlayerData>().Favorites);
        }

        [Fact]
        public void Tab_moves_from_the_email_input_to_the_password_input_and_on_to_the_login_button()
        {
            // No server is needed, because the test never logs in.
            var game = Game.Start(withServer: false);
            game.Do("click Canvas/LoginPanel/_emailInput");
            // The click gives keyboard focus to the email input.
            Assert.Equal("_emailInput", EventSystem.current.currentSelectedGameObject.name);
            game.Do("key Tab");
            Assert.Equal("_passwordInput", EventSystem.current.currentSelectedGameObject.name);
            game.Do("key Tab");
            Assert.Equal("_loginButton", EventSystem.current.currentSelectedGameObject.name);
        }

        /// <summary>
        /// Logs in with the default credentials and waits for the main menu to finish loading.
        /// </summary>
        private static Game MainMenu()
        {
            var game = Game.Start().LogIn();
            game.TickUntil(() => game.List().Contains("Dungeon Keys: 4"), 15);
            return game;
        }

        /// <summary>
        /// Waits for the paper doll, as the logout test does, before logging out. It returns the
        /// same Game after the login completes.
        /// </summary>
        private static Game LogOutAndIn(Game game)
        {
            WaitForPreview(game);
            game.Do("click Canvas/LogoutButton");
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Login", 10);
            game.LogIn();
            game.TickUntil(() => game.List().Contains("Dungeon Keys: 4"), 15);
            return game;
        }

        /// <summary>The names on the roster's rows, in row order.</summary>
        private static string[] Names(Game game) => game.List().Split('\n')
            .Where(l => l.Contains(Rows + "/Cell ") && l.Contains("/itemName "))
            .Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('\r', '"'))
            .ToArray();

        /// <summary>Until the active raider's paper doll shows (its textures are downloaded and cut).</summary>
        private static void WaitForPreview(Game game) =>
            game.TickUntil(() => Find("Canvas/RaiderSelector/RaiderPreview/Body").GetComponent<Image>().sprite != null, 10);

        /// <summary>
        /// Looks up a scene object by the same slash path the listing prints.
        /// </summary>
        private static GameObject Find(string path) => ConsoleActions.Find(path);

        /// <summary>
        /// Reads the private _audioGeneralMixer field through reflection, so the test can check the
        /// decibel value the sliders wrote.
        /// </summary>
        private static AudioMixer Mixer(MusicManager music) =>
            (AudioMixer)typeof(MusicManager).GetField("_audioGeneralMixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(music);

        /// <summary>
        /// Fails if the player loop recorded any exception, and lists them all in the failure
        /// message.
        /// </summary>
        private static void NoExceptions() => Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n", PlayerLoop.Exceptions));
    }
}
