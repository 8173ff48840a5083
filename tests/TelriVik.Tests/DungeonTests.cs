using Gameplay.Dungeons;
using Gameplay.Raiders;
using ScriptableObjects.Gameplay.Dungeons;
using TelriVik.Player;
using UnityEngine;
using Xunit;
using ELogicalTiles = Gameplay.Dungeons.Enums.ELogicalTiles;

namespace TelriVik.Tests
{
    public class DungeonTests
    {
        [Fact]
        public void The_raiders_path_walks_from_the_start_room_over_floor_to_the_stairs()
        {
            var rooms = ScriptableObject.CreateInstance<DungeonRoomConfiguration>()
                .Set("_width", new DimensionConfiguration(5, 9, true, false))
                .Set("_height", new DimensionConfiguration(5, 9, true, false))
                .Set("_maxRooms", 6);
            var layout = ScriptableObject.CreateInstance<DungeonLayoutConfiguration>()
                .Set("_dungeonRoomConfiguration", rooms)
                .Set("_width", 40)
                .Set("_height", 40)
                .Set("_randomSeed", 7);

            var dungeon = new Dungeon(layout);
            dungeon.SetUpPositions();
            var path = new RaiderPathfinding(dungeon).MovementPath;

            Assert.NotEmpty(path);
            Vector2Int cell = dungeon.InitialRoom.Center;
            foreach (Vector2Int step in path)
            {
                Assert.Equal(1, Mathf.Abs(step.x) + Mathf.Abs(step.y));
                cell += step;
                Assert.Contains(dungeon.Tiles[cell.x, cell.y], new[] { ELogicalTiles.Floor, ELogicalTiles.Door, ELogicalTiles.Stairs });
            }
            Assert.Equal(dungeon.FinalRoom.Center, cell);
            Assert.Equal(ELogicalTiles.Stairs, dungeon.Tiles[cell.x, cell.y]);
        }
    }
}
