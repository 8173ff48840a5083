/*
 * Boots the whole game through Game.Start and checks two milestones. Without a server, the boot
 * chain lands on the Login scene with each listed service found through ServiceLocator. After
 * LogIn, the MainMenu scene lists the account's five raiders, one trade on the trades button and
 * the dungeon key count.
 */
using Managers;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_boot_chain_reaches_the_login_screen_with_every_service_registered()
        {
            var game = Game.Start(withServer: false);

            Assert.Equal("Login", SceneManager.GetActiveScene().name);
            Assert.NotNull(ServiceLocator.Get<LoggerService>());
            Assert.NotNull(ServiceLocator.Get<BackendService>());
            Assert.NotNull(ServiceLocator.Get<PlayerData>());
            Assert.NotNull(ServiceLocator.Get<AssetsLoader>());
            Assert.NotNull(ServiceLocator.Get<ServerSharedData>());
            Assert.NotNull(ServiceLocator.Get<PopUpService>());
            Assert.NotNull(ServiceLocator.Get<LoadingScreen>());
            // List returns the screen as text, one element path per entry with its label in
            // quotes, which the Contains checks below match against.
            string screen = game.List();
            Assert.Contains("Canvas/LoginPanel/_emailInput", screen);
            Assert.Contains("Canvas/LoginPanel/_passwordInput", screen);
        }

        [Fact]
        public void Logging_in_reaches_the_main_menu_with_the_accounts_raiders_trades_and_keys()
        {
            var game = Game.Start().LogIn();
            // Waits for the key count, giving up after a limit of 15, before reading the rest of
            // the screen.
            game.TickUntil(() => game.List().Contains("Dungeon Keys: 4"), 15);

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            string screen = game.List();
            Assert.Contains("Cell 0/itemName \"Sir Aldric\"", screen);
            Assert.Contains("Cell 1/itemName \"Rowan Ashby\"", screen);
            Assert.Contains("Cell 2/itemName \"Sela Marrow\"", screen);
            Assert.Contains("Cell 3/itemName \"Nyx Thornveil\"", screen);
            Assert.Contains("Cell 4/itemName \"Wren\"", screen);
            Assert.Contains("Canvas/TradesButton \"Trades (1)\"", screen);
        }
    }
}
