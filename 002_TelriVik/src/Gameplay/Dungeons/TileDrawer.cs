using System.Collections;
using TelriVik.GameServices;
using Enums;
using Gameplay.Dungeons.Enums;
using ScriptableObjects.Gameplay.Dungeons;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Gameplay.Dungeons
{
    /// <summary>
    /// Paints a Dungeon onto a tilemap, one cell per unit: cell (x, y) of Dungeon.Tiles is cell
    /// (x, y) of the tilemap, so world (x + 0.5, y + 0.5) is its centre. Larger y is drawn higher
    /// on screen, so a room's last row is its top wall.
    /// </summary>
    public class TileDrawer : MonoBehaviour
    {
        [SerializeField] private Tilemap _tilemap;

        /// <summary>
        /// Centre of the stairs cell, set by Draw; the end-of-floor actors stand there.
        /// </summary>
        public Vector3 finishPoint;

        private int _drawnWidth;
        private int _drawnHeight;

        /// <summary>
        /// Empties every cell the last Draw painted.
        /// </summary>
        public void ClearAll()
        {
            for (int x = 0; x < _drawnWidth; x++)
            {
                for (int y = 0; y < _drawnHeight; y++)
                {
                    _tilemap.SetTile(new Vector3Int(x, y, 0), null);
                }
            }

            _drawnWidth = 0;
            _drawnHeight = 0;
        }

        /// <summary>
        /// Ground first (void, floor, stairs) from Dungeon.Tiles, then each room's walls and doors,
        /// whose kind depends on where they sit in their room. Yields a frame after every
        /// tilesPerFrame tiles so the loading screen keeps running.
        /// </summary>
        public IEnumerator Draw(Dungeon dungeon, DungeonTileSet tileSet, int tilesPerFrame)
        {
            _drawnWidth = dungeon.Width;
            _drawnHeight = dungeon.Height;
            int drawn = 0;

            for (int x = 0; x < dungeon.Width; x++)
            {
                for (int y = 0; y < dungeon.Height; y++)
                {
                    switch (dungeon.Tiles[x, y])
                    {
                        case ELogicalTiles.Empty:
                            SetTile(x, y, tileSet, EVisualTiles.Empty);
                            break;
                        case ELogicalTiles.Floor:
                            SetTile(x, y, tileSet, EVisualTiles.Floor);
                            break;
                        case ELogicalTiles.Stairs:
                            // The last floor has no way down: its stairs room holds the end of the
                            // dungeon instead.
                            SetTile(x, y, tileSet, GameManager.Dungeon.IsLastFloor() ? EVisualTiles.EndOfDungeon : EVisualTiles.Stairs);
                            finishPoint = new Vector3(x + 0.5f, y + 0.5f, 0);
                            break;
                        default:
                            continue;
                    }

                    if (++drawn % tilesPerFrame == 0)
                    {
                        yield return null;
                    }
                }
            }

            foreach (DungeonRoom room in dungeon.Rooms)
            {
                for (int w = 0; w < room.Width; w++)
                {
                    for (int h = 0; h < room.Height; h++)
                    {
                        var logicalTile = room.GetTileTypeAt(w, h);
                        if (logicalTile == ELogicalTiles.Wall)
                        {
                            SetTile(room.X + w, room.Y + h, tileSet, GetWallTile(room, w, h));
                        }
                        else if (logicalTile == ELogicalTiles.Door)
                        {
                            // A door in the left or right wall is passed through sideways.
                            bool inSideWall = w == 0 || w == room.Width - 1;
                            SetTile(room.X + w, room.Y + h, tileSet, inSideWall ? EVisualTiles.DoorVertical : EVisualTiles.DoorHorizontal);
                        }
                        else
                        {
                            continue;
                        }

                        if (++drawn % tilesPerFrame == 0)
                        {
                            yield return null;
                        }
                    }
                }
            }

            yield return StartCoroutine(_tilemap.GetComponent<TilemapShadowCaster2D>().StartGeneratingShadows());
        }

        private static EVisualTiles GetWallTile(DungeonRoom room, int w, int h)
        {
            bool left = w == 0;
            bool right = w == room.Width - 1;
            bool bottom = h == 0;
            bool top = h == room.Height - 1;

            if (top && left) return EVisualTiles.WallTopLeft;
            if (top && right) return EVisualTiles.WallTopRight;
            if (bottom && left) return EVisualTiles.WallBottomLeft;
            if (bottom && right) return EVisualTiles.WallBottomRight;
            if (top) return EVisualTiles.WallTop;
            if (bottom) return EVisualTiles.WallBottom;
            if (left) return EVisualTiles.WallLeft;
            return EVisualTiles.WallRight;
        }

        private void SetTile(int x, int y, DungeonTileSet tileSet, EVisualTiles visualTile)
        {
            _tilemap.SetTile(new Vector3Int(x, y, 0), tileSet.GetTile(visualTile, 0, true));
        }
    }
}
