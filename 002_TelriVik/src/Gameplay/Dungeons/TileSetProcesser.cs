/*
 * Builds a floor's tile set in three calls: PrepareNewDungeonTileSet starts an empty set,
 * SetUpTileConfiguration picks the regions to cut, and DownloadAndProcessTileSet fetches the
 * texture through AssetsLoader. ProcessTileSet runs as the loader's callback, so nothing is
 * returned to the caller, which polls TileSetProcessed instead. The set and configuration are
 * fields that are read when the callback fires, not when the download starts.
 */
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameServices;
using ScriptableObjects.Gameplay.Dungeons;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Gameplay.Dungeons
{
    /// <summary>
    /// Turns the tileset texture named by an explore event into a DungeonTileSet: every region of
    /// the selected DungeonTileConfiguration becomes one weighted Tile. TileSetProcessed stays
    /// false from PrepareNewDungeonTileSet until the set is complete.
    /// </summary>
    public class TileSetProcesser : MonoBehaviour
    {
        // Tileset files live in this folder of the asset bucket.
        private const string TileSetsFolder = "tilesets/";

        private DungeonTileConfiguration _tileConfiguration;
        private DungeonTileSet _dungeonTileSet;
        private bool _tileSetProcessed;

        public DungeonTileSet DungeonTileSet => _dungeonTileSet;
        public bool TileSetProcessed => _tileSetProcessed;

        public void PrepareNewDungeonTileSet()
        {
            _tileSetProcessed = false;
            // A fresh instance for each dungeon, so tiles cut for an earlier floor never carry
            // over into the new set.
            _dungeonTileSet = ScriptableObject.CreateInstance<DungeonTileSet>();
            _dungeonTileSet.Create();
        }

        public void SetUpTileConfiguration(DungeonTileConfiguration tileConfiguration)
        {
            _tileConfiguration = tileConfiguration;
        }

        /// <summary>
        /// Needs PrepareNewDungeonTileSet and SetUpTileConfiguration first.
        /// </summary>
        public void DownloadAndProcessTileSet(string tileSetFileName)
        {
            ServiceLocator.Get<AssetsLoader>().GetAssetTexture(TileSetsFolder + tileSetFileName, ProcessTileSet);
        }

        private void ProcessTileSet(Texture2D tex)
        {
            // After a failed download the flag stays false and the set stays empty, so anything
            // polling TileSetProcessed keeps waiting.
            if (tex == null)
            {
                Debug.LogError("Dungeon tileset could not be downloaded");
                return;
            }

            // Point filtering stops the cut sprites from blending in pixels from neighbouring
            // regions of the texture.
            tex.filterMode = FilterMode.Point;

            // Walls and the void around rooms block; everything that can be walked on does not.
            AddTiles(tex, _tileConfiguration.EmptyTiles, _dungeonTileSet.EmptyTiles, true);
            AddTiles(tex, _tileConfiguration.FloorTiles, _dungeonTileSet.FloorTiles, false);
            AddTiles(tex, _tileConfiguration.StairsTiles, _dungeonTileSet.StairsTiles, false);
            AddTiles(tex, _tileConfiguration.EndOfDungeon, _dungeonTileSet.EndOfDungeonTiles, false);

            AddTiles(tex, _tileConfiguration.DoorHorizontalTiles, _dungeonTileSet.DoorHorizontalTiles, false);
            AddTiles(tex, _tileConfiguration.DoorVerticalTiles, _dungeonTileSet.DoorVerticalTiles, false);
            AddTiles(tex, _tileConfiguration.WallTopLeftTiles, _dungeonTileSet.WallTopLeftTiles, true);
            AddTiles(tex, _tileConfiguration.WallTopTiles, _dungeonTileSet.WallTopTiles, true);
            AddTiles(tex, _tileConfiguration.WallTopRightTiles, _dungeonTileSet.WallTopRightTiles, true);
            AddTiles(tex, _tileConfiguration.WallRightTiles, _dungeonTileSet.WallRightTiles, true);
            AddTiles(tex, _tileConfiguration.WallBottomRightTiles, _dungeonTileSet.WallBottomRightTiles, true);
            AddTiles(tex, _tileConfiguration.WallBottomTiles, _dungeonTileSet.WallBottomTiles, true);
            AddTiles(tex, _tileConfiguration.WallBottomLeftTiles, _dungeonTileSet.WallBottomLeftTiles, true);
            AddTiles(tex, _tileConfiguration.WallLeftTiles, _dungeonTileSet.WallLeftTiles, true);

            // This runs only once all fourteen lists are filled, and the flag is raised after it,
            // so a reader never sees a half-built set.
            _dungeonTileSet.PopulateDictionary();
            _tileSetProcessed = true;
        }

        private static void AddTiles(Texture2D tex, List<TilePosition> positions, List<DungeonTileSet.WeightedTile> tiles, bool hasCollider)
        {
            foreach (var position in positions)
            {
                // Each configured region becomes its own Tile. A list of three positions gives
                // three weighted variants of that visual tile, and an empty list adds none.
                var tile = ScriptableObject.CreateInstance<Tile>();
                tile.sprite = Sprite.Create(tex, position.Rect, position.Vector2, position.PixelsPerUnit);
                // Grid gives the whole cell a collider shape, while None leaves the cell passable.
                tile.colliderType = hasCollider ? Tile.ColliderType.Grid : Tile.ColliderType.None;
                tiles.Add(new DungeonTileSet.WeightedTile(tile, position.Weight));
            }
        }
    }
}
