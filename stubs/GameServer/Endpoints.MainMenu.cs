// Stand-in for the game's server: the main menu area. Its downloads (raiders, favourites and their toggle, the guild,
// stash, balance, trades) are the start's, in Program.cs; the 403 its guild-run-forbidden popup shows comes from the
// run endpoints (Endpoints.Dungeon.cs), which refuse a raider that isn't the account's. Nothing more to map here.
namespace GameServer
{
    public static partial class Endpoints
    {
        static partial void MapMainMenu(WebApplication app, State state)
        {
        }
    }
}
