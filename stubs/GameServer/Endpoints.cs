// Stand-in for the game's server: the endpoints of each area of the game, each area in its own file
// (Endpoints.<Area>.cs) implementing its Map method. An area that has no file yet maps nothing.
namespace GameServer
{
    public static partial class Endpoints
    {
        // api/ paths the client calls without a Bearer token.
        public static readonly HashSet<string> OpenPaths = new HashSet<string>();

        public static void MapAreas(WebApplication app, State state)
        {
            MapMainMenu(app, state);
            MapRaiderMenu(app, state);
            MapInventory(app, state);
            MapForging(app, state);
            MapGems(app, state);
            MapTrading(app, state);
            MapDungeon(app, state);
            MapCombat(app, state);
            MapPartyAutorun(app, state);
            MapDuels(app, state);
        }

        static partial void MapMainMenu(WebApplication app, State state);
        static partial void MapRaiderMenu(WebApplication app, State state);
        static partial void MapInventory(WebApplication app, State state);
        static partial void MapForging(WebApplication app, State state);
        static partial void MapGems(WebApplication app, State state);
        static partial void MapTrading(WebApplication app, State state);
        static partial void MapDungeon(WebApplication app, State state);
        static partial void MapCombat(WebApplication app, State state);
        static partial void MapPartyAutorun(WebApplication app, State state);
        static partial void MapDuels(WebApplication app, State state);
    }
}
