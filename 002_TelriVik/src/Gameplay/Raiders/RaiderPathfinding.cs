using System.Collections.Generic;
using Gameplay.Dungeons;
using Gameplay.Dungeons.Enums;
using UnityEngine;

namespace Gameplay.Raiders
{
    /// <summary>
    /// Shortest walk from the centre of the start room to the stairs, over floor, door and stairs
    /// cells, found breadth-first. MovementPath holds the unit steps (up, down, left, right) in
    /// walking order; it is empty when the stairs cannot be reached.
    /// </summary>
    public class RaiderPathfinding
    {
        private static readonly Vector2Int[] Steps =
            { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };

        public List<Vector2Int> MovementPath { get; } = new List<Vector2Int>();

        public RaiderPathfinding(Dungeon dungeon)
        {
            Vector2Int start = dungeon.InitialRoom.Center;
            Vector2Int goal = dungeon.FinalRoom.Center;

            // Each reached cell remembers the step that led into it.
            var cameBy = new Dictionary<Vector2Int, Vector2Int> { { start, Vector2Int.zero } };
            var frontier = new Queue<Vector2Int>();
            frontier.Enqueue(start);

            while (frontier.Count > 0 && !cameBy.ContainsKey(goal))
            {
                Vector2Int cell = frontier.Dequeue();
                foreach (var step in Steps)
                {
                    Vector2Int next = cell + step;
                    if (cameBy.ContainsKey(next) || !IsWalkable(dungeon, next))
                    {
                        continue;
                    }

                    cameBy.Add(next, step);
                    frontier.Enqueue(next);
                }
            }

            if (!cameBy.ContainsKey(goal))
            {
                Debug.LogError("Dungeon stairs can not be reached from the start room");
                return;
            }

            for (Vector2Int cell = goal; cell != start; cell -= cameBy[cell])
            {
                MovementPath.Add(cameBy[cell]);
            }
            MovementPath.Reverse();
        }

        private static bool IsWalkable(Dungeon dungeon, Vector2Int cell)
        {
            if (cell.x < 0 || cell.y < 0 || cell.x >= dungeon.Width || cell.y >= dungeon.Height)
            {
                return false;
            }

            var tile = dungeon.Tiles[cell.x, cell.y];
            return tile == ELogicalTiles.Floor || tile == ELogicalTiles.Door || tile == ELogicalTiles.Stairs;
        }
    }
}
