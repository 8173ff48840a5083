/*
 * Keeps weighted tile lists for each visual category and looks tiles up by EVisualTiles through a
 * dictionary. The calls must come in order. Create allocates every list and the dictionary. The
 * getters hand out the live lists so callers can fill them. PopulateDictionary then maps each
 * category to its list, after which GetTile can read through that map. Clear empties the lists and
 * the map, so PopulateDictionary must run again before lookups find anything. None of the fields
 * is serialized, so the contents exist only in memory.
 */
using Enums;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace ScriptableObjects.Gameplay.Dungeons
{
    /// <summary>
    /// Class storing tiles for different purposes
    /// </summary>
    public class DungeonTileSet : ScriptableObject
    {
        /// <summary>
        /// Pairs a Tile with a relative weight. For random picks only a weight's share of the
        /// list's total matters, and a weight of 0 means the tile is never drawn.
        /// </summary>
        public class WeightedTile
        {
            public Tile tile;
            public float weight;
            public WeightedTile(Tile newTile, float newWeight)
            {
                this.tile = newTile;
                this.weight = newWeight;
            }
        }

        // Tiles
        private List<WeightedTile> _emptyTiles;       
        private List<WeightedTile> _floorTiles;
        private List<WeightedTile> _stairsTiles;
        private List<WeightedTile> _endOfDungeonTiles;

        // Wall + Doors
        private List<WeightedTile> _doorHorizontalTiles;
        private List<WeightedTile> _doorVerticalTiles;
        private List<WeightedTile> _wallTopLeftTiles;
        private List<WeightedTile> _wallTopTiles;
        private List<WeightedTile> _wallTopRightTiles;
        private List<WeightedTile> _wallRightTiles;
        private List<WeightedTile> _wallBottomRightTiles;
        private List<WeightedTile> _wallBottomTiles;
        private List<WeightedTile> _wallBottomLeftTiles;
        private List<WeightedTile> _wallLeftTiles;

        // Dictionary
        private Dictionary<Enums.EVisualTiles, List<WeightedTile>> _tilesDictionary;

        // Getters / Setters
        public List<WeightedTile> EmptyTiles { get => _emptyTiles; }
        public List<WeightedTile> FloorTiles { get => _floorTiles; }
        public List<WeightedTile> StairsTiles { get => _stairsTiles; }
        public List<WeightedTile> EndOfDungeonTiles { get => _endOfDungeonTiles; }
        public List<WeightedTile> DoorHorizontalTiles { get => _doorHorizontalTiles; }
        public List<WeightedTile> DoorVerticalTiles { get => _doorVerticalTiles; }
        public List<WeightedTile> WallTopLeftTiles { get => _wallTopLeftTiles; }
        public List<WeightedTile> WallTopTiles { get => _wallTopTiles; }
        public List<WeightedTile> WallTopRightTiles { get => _wallTopRightTiles; }
        public List<WeightedTile> WallRightTiles { get => _wallRightTiles; }
        public List<WeightedTile> WallBottomRightTiles { get => _wallBottomRightTiles; }
        public List<WeightedTile> WallBottomTiles { get => _wallBottomTiles; }
        public List<WeightedTile> WallBottomLeftTiles { get => _wallBottomLeftTiles; }
        public List<WeightedTile> WallLeftTiles { get => _wallLeftTiles; }

        /// <summary>
        /// Create must run first, or _tilesDictionary is null and ContainsKey throws. Without
        /// random, id must lie between 0 and Count-1 of that category's list, or the list indexer
        /// throws. A type that was never added to the map logs an error and returns null.
        /// </summary>
        public TileBase GetTile(Enums.EVisualTiles type, int id = 0, bool random = false)
        {
            if (_tilesDictionary.ContainsKey(type))
            {
                if (random)
                {
                    // Weighted draw over cumulative weights. For weights [1, 0, 3] the total is 4;
                    // with a draw of 2.5 the running sums are 1 and 1 (the zero entry is skipped),
                    // then 4, which is at least 2.5, so index 2 is returned.
                    float totalWeight = 0;

                    for (int i = 0; i < _tilesDictionary[type].Count; ++i) {
                        totalWeight += _tilesDictionary[type][i].weight;
                    }

                    // Unity's float Random.Range includes both ends, so the draw can equal
                    // totalWeight; the >= test still matches the last nonzero entry.
                    float randomValue = UnityEngine.Random.Range(0.0f, totalWeight);
                    float currentWeight = 0.0f;

                    for (int i = 0; i < _tilesDictionary[type].Count; ++i)
                    {
                        currentWeight += _tilesDictionary[type][i].weight;

                        // The nonzero check keeps a zero-weight entry from being returned even
                        // when its running sum already reaches a draw of 0.
                        if (_tilesDictionary[type][i].weight != 0.0f && currentWeight >= randomValue) {
                            return _tilesDictionary[type][i].tile;
                        }
                    }
                }
                else
                {
                    return _tilesDictionary[type][id].tile;
                }
            }

            Debug.LogError("The tile set loaded does not have the tile type " + type.ToString());
            return null;
        }

        /// <summary>
        /// Replaces every list with a new instance, so references handed out earlier still point to
        /// the old lists. The dictionary starts empty until PopulateDictionary.
        /// </summary>
        public void Create()
        {
            _emptyTiles = new List<WeightedTile>();
            _floorTiles = new List<WeightedTile>();
            _stairsTiles = new List<WeightedTile>();
            _endOfDungeonTiles = new List<WeightedTile>();

            _doorHorizontalTiles = new List<WeightedTile>();
            _doorVerticalTiles = new List<WeightedTile>();
            _wallTopLeftTiles = new List<WeightedTile>();
            _wallTopTiles = new List<WeightedTile>();
            _wallTopRightTiles = new List<WeightedTile>();
            _wallRightTiles = new List<WeightedTile>();
            _wallBottomRightTiles = new List<WeightedTile>();
            _wallBottomTiles = new List<WeightedTile>();
            _wallBottomLeftTiles = new List<WeightedTile>();
            _wallLeftTiles = new List<WeightedTile>();

            _tilesDictionary = new Dictionary<Enums.EVisualTiles, List<WeightedTile>>();
        }

        /// <summary>
        /// Empties the existing list instances, so callers holding them see empty lists. It throws
        /// if Create has not run.
        /// </summary>
        public void Clear()
        {
            _emptyTiles.Clear();
            _floorTiles.Clear();
            _stairsTiles.Clear();
            _endOfDungeonTiles.Clear();

            _doorHorizontalTiles.Clear();
            _doorVerticalTiles.Clear();
            _wallTopLeftTiles.Clear();
            _wallTopTiles.Clear();
            _wallTopRightTiles.Clear();
            _wallRightTiles.Clear();
            _wallBottomRightTiles.Clear();
            _wallBottomTiles.Clear();
            _wallBottomLeftTiles.Clear();
            _wallLeftTiles.Clear();

            _tilesDictionary.Clear();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so calling this twice without Clear or Create
        /// in between fails on the first key, Empty.
        /// </summary>
        public void PopulateDictionary()
        {
            _tilesDictionary.Add(Enums.EVisualTiles.Empty, _emptyTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.Floor, _floorTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.Stairs, _stairsTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.EndOfDungeon, _endOfDungeonTiles);

            _tilesDictionary.Add(Enums.EVisualTiles.DoorHorizontal, _doorHorizontalTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.DoorVertical, _doorVerticalTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallTopLeft, _wallTopLeftTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallTop, _wallTopTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallTopRight, _wallTopRightTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallRight, _wallRightTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallBottomRight, _wallBottomRightTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallBottom, _wallBottomTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallBottomLeft, _wallBottomLeftTiles);
            _tilesDictionary.Add(Enums.EVisualTiles.WallLeft, _wallLeftTiles);
        }
    }
}
