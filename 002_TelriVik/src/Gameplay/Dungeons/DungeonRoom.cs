/*
 * Holds one rectangular room: a local tile grid with walls on the border cells and floor inside, a
 * position in dungeon coordinates, and the doors cut into it. SetPosition derives the inclusive
 * bounds and the centre from the corner and the size, and Overlaps compares those bounds. Doors
 * are stored in room-local coordinates and converted to dungeon coordinates when compared with
 * another room's doors. That comparison is how adjacency and the entry tiles between two connected
 * rooms are found.
 */
using System.Collections.Generic;
using UnityEngine;
using Gameplay.Dungeons.Enums;

namespace Gameplay.Dungeons
{
    public class DungeonRoom
    {
        /// <summary>
        /// Indexed [local x, local y], from (0, 0) to (width-1, height-1).
        /// </summary>
        private Enums.ELogicalTiles[,] _tiles;
        /// <summary>
        /// Local coordinates of door tiles, appended by AddDoorAt without any duplicate check.
        /// </summary>
        private List<Vector2Int> _doors;
        
        private int _x;
        private int _y;
            
        private int _width;
        private int _height;
            
        private int _left;
        private int _right;
        private int _top;
        private int _bottom;

        private int _centerX;
        private int _centerY;

        public int X => _x;

        public int Y => _y;

        public int Width => _width;
        
        public int Height => _height;

        public int Left => _left;

        public int Right => _right;

        public int Top => _top;
        
        public int Bottom => _bottom;
        
        public Vector2Int Center => new Vector2Int(_centerX, _centerY);
            
        public DungeonRoom(int width, int height)
        {
            _width = width;
            _height = height;
            // Bounds are computed here once the size is known; the room sits at (0, 0) until
            // placed.
            SetPosition(0,0);
            
            _tiles = new Enums.ELogicalTiles[_width, _height];
            _doors = new List<Vector2Int>();

            for (int w = 0; w < _width; w++)
            {
                for (int h = 0; h < _height; h++)
                {
                    _tiles[w, h] = IsWall(w, h) ? Enums.ELogicalTiles.Wall : Enums.ELogicalTiles.Floor;
                }
            }
        }
        
        /// <summary>
        /// Left and Top equal the position, and Right and Bottom are the last covered cell. The
        /// centre adds half the size, floored: X 17 with width 7 gives Right 23 and centre x 20,
        /// and an even width of 6 also gives an offset of 3.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            _x = x;
            _y = y;
            _left = x;
            _right = x + (_width - 1);
            _top = y;
            _bottom = y + (_height - 1);
            _centerX = x + Mathf.FloorToInt(_width / 2F);
            _centerY = y + Mathf.FloorToInt(_height / 2F);
        }
        
        /// <summary>
        /// Inclusive test: two rooms overlap unless one lies entirely past the other on some axis,
        /// so sharing even one edge cell counts as overlap, while rooms that only touch do not.
        /// </summary>
        public bool Overlaps(DungeonRoom otherDungeonRoom)
        {
            if (_right < otherDungeonRoom.Left || _left > otherDungeonRoom.Right
                || _bottom < otherDungeonRoom.Top || _top > otherDungeonRoom.Bottom)
            {
                return false;
            }

            return true;
        }

        public bool IsInBounds(int x, int y)
        {
            return (x >= 0 && x < _width - 1 && y >= 0 && y < _height - 1);
        }

        public Enums.ELogicalTiles GetTileTypeAt(int x, int y)
        {
            return _tiles[x, y];
        }
        public void SetTileTypeAt(int x, int y, Enums.ELogicalTiles logicalTileType)
        {
            _tiles[x, y] = logicalTileType;
        }
        public void AddDoorAt(int x, int y)
        {
            _doors.Add(new Vector2Int(x, y));
        }

        /// <summary>
        /// True when any door of this room is within one tile, in dungeon coordinates, of any door
        /// of the other; the door pairs AddDoor writes on facing walls are one tile apart, so they
        /// match.
        /// </summary>
        public bool IsAdjacentTo(DungeonRoom otherDungeonRoom)
        {
            foreach (var previousRoomDoor in otherDungeonRoom._doors)
            {
                foreach (var door in _doors)
                {
                    if (Vector2Int.Distance(DungeonAbsolutePosition(door), otherDungeonRoom.DungeonAbsolutePosition(previousRoomDoor)) <= 1f)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the tile one step past this room's door, continuing the direction from the
        /// previous room's door; e.g. a previous door at (10, 5) and this door at (11, 5) give (12,
        /// 5). If no door pair matches, it logs an error and returns (0, 0).
        /// </summary>
        public Vector2Int EnteredFromOtherRoom(DungeonRoom previousRoom)
        {
            foreach (var previousRoomDoor in previousRoom._doors)
            {
                foreach (var door in _doors)
                {
                    if (Vector2Int.Distance(previousRoom.DungeonAbsolutePosition(previousRoomDoor), DungeonAbsolutePosition(door)) <= 1f)
                    {
                        var currentDungeonPosition = DungeonAbsolutePosition(door);
                        var vectorDifference = currentDungeonPosition - previousRoom.DungeonAbsolutePosition(previousRoomDoor);
                        return currentDungeonPosition + vectorDifference;
                    }
                }
            }
            
            Debug.LogError("Room can not be entered from other room");
            return Vector2Int.zero;
        }

        /// <summary>
        /// Mirror of EnteredFromOtherRoom: returns the tile one step past the next room's door,
        /// inside the next room, or logs an error and returns (0, 0).
        /// </summary>
        public Vector2Int EnterToOtherRoom(DungeonRoom nextRoom)
        {
            foreach (var nextRoomDoor in nextRoom._doors)
            {
                foreach (var door in _doors)
                {
                    if (Vector2Int.Distance(nextRoom.DungeonAbsolutePosition(nextRoomDoor), DungeonAbsolutePosition(door)) <= 1f)
                    {
                        var nextRoomDungeonPosition = nextRoom.DungeonAbsolutePosition(nextRoomDoor);
                        var vectorDifference = nextRoomDungeonPosition - DungeonAbsolutePosition(door);
                        return nextRoomDungeonPosition + vectorDifference;
                    }
                }
            }
            
            Debug.LogError("Next room can not be entered from room");
            return Vector2Int.zero;
        }
        
        /// <summary>
        /// Every border cell of the local grid is wall; all other cells start as floor.
        /// </summary>
        private bool IsWall(int w, int h)
        {
            return w == 0 || h == 0 || w == _width - 1 || h == _height - 1;
        }

        private Vector2Int DungeonAbsolutePosition(Vector2Int position)
        {
            return new Vector2Int(X + position.x, Y + position.y);
        }
    }
}
