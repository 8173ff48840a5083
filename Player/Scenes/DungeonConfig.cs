using Gameplay.Dungeons;
using ScriptableObjects.Gameplay.Dungeons;
using TelriVik.GameServices;
using UnityEngine;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// DungeonDataManager's serialized configurations as the persistent scene's assets hold them: the floor layout
    /// (rooms and their sizes) and the tile configurations (where each kind of tile sits in a downloaded tileset).
    /// </summary>
    public static class DungeonConfig
    {
        // The tileset is a 256x256 sheet of 32x32 tiles; each kind of tile is one cell of its first rows.
        private const int TileSize = 32;

        public static void Apply(DungeonDataManager dungeon)
        {
            var rooms = Asset<DungeonRoomConfiguration>("DungeonRoomConfiguration", r => r
                .Set("_width", new DimensionConfiguration(5, 9, true, false))
                .Set("_height", new DimensionConfiguration(5, 9, true, false))
                .Set("_maxArea", 81)
                .Set("_maxRooms", 6));
            dungeon.layoutConfiguration = Asset<DungeonLayoutConfiguration>("DungeonLayoutConfiguration", l => l
                .Set("_dungeonRoomConfiguration", rooms)
                .Set("_width", 48)
                .Set("_height", 48)
                .Set("_randomSeed", 0)
                .Set("_doorPadding", 2));
            dungeon.tilesConfiguration = Tiles("DungeonTileConfiguration");
            dungeon.mementoTilesConfiguration = Tiles("MementoTileConfiguration");
            dungeon.glimmerTilesConfiguration = Tiles("GlimmerTileConfiguration");
        }

        private static DungeonTileConfiguration Tiles(string name)
        {
            string[] kinds =
            {
                "_emptyTiles", "_floorTiles", "_stairsTiles", "_endOfDungeon", "_doorHorizontalTiles", "_doorVerticalTiles",
                "_wallTopLeftTiles", "_wallTopTiles", "_wallTopRightTiles", "_wallRightTiles", "_wallBottomRightTiles",
                "_wallBottomTiles", "_wallBottomLeftTiles", "_wallLeftTiles",
            };
            return Asset<DungeonTileConfiguration>(name, c =>
            {
                for (int i = 0; i < kinds.Length; i++)
                {
                    var cell = new Rect(i % 8 * TileSize, i / 8 * TileSize, TileSize, TileSize);
                    c.Set(kinds[i], new System.Collections.Generic.List<TilePosition>
                    {
                        new TilePosition().Set("_rect", cell).Set("_pixelsPerUnit", (float)TileSize).Set("_weight", 1f),
                    });
                }
            });
        }
    }
}
