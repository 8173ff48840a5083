/*
 * Asset listing the tile regions for each visual category of a dungeon: ground, doors and the
 * eight outer wall pieces. Its fourteen lists match by name the fourteen WeightedTile lists in
 * DungeonTileSet. Each TilePosition holds a rect, a Vector2, a pixels-per-unit value and a weight,
 * all edited in the Inspector and read through getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjects.Gameplay.Dungeons
{
    [CreateAssetMenu(fileName = "DungeonTileConfiguration", menuName = "Gameplay/DungeonGeneration/TileConfiguration")]
    public class DungeonTileConfiguration : ScriptableObject
    {
        /// <summary>
        /// Header only adds a label above the following fields in the Inspector and does not change
        /// serialization.
        /// </summary>
        [Header("Ground")]
        [SerializeField] private List<TilePosition> _emptyTiles;
        [SerializeField] private List<TilePosition> _floorTiles;
        [SerializeField] private List<TilePosition> _stairsTiles;
        [SerializeField] private List<TilePosition> _endOfDungeon;

        [Header("Doors")]
        [SerializeField] private List<TilePosition> _doorHorizontalTiles;
        [SerializeField] private List<TilePosition> _doorVerticalTiles;

        [Header("OutsideWalls")]
        [SerializeField] private List<TilePosition> _wallTopLeftTiles;
        [SerializeField] private List<TilePosition> _wallTopTiles;
        [SerializeField] private List<TilePosition> _wallTopRightTiles;
        [SerializeField] private List<TilePosition> _wallRightTiles;
        [SerializeField] private List<TilePosition> _wallBottomRightTiles;
        [SerializeField] private List<TilePosition> _wallBottomTiles;
        [SerializeField] private List<TilePosition> _wallBottomLeftTiles;
        [SerializeField] private List<TilePosition> _wallLeftTiles;

        public List<TilePosition> EmptyTiles { get => _emptyTiles; }
        public List<TilePosition> FloorTiles { get => _floorTiles; }
        public List<TilePosition> StairsTiles { get => _stairsTiles; }
        public List<TilePosition> EndOfDungeon { get => _endOfDungeon; }
        public List<TilePosition> DoorHorizontalTiles { get => _doorHorizontalTiles; }
        public List<TilePosition> DoorVerticalTiles { get => _doorVerticalTiles; }
        public List<TilePosition> WallTopLeftTiles { get => _wallTopLeftTiles; }
        public List<TilePosition> WallTopTiles { get => _wallTopTiles; }
        public List<TilePosition> WallTopRightTiles { get => _wallTopRightTiles; }
        public List<TilePosition> WallRightTiles { get => _wallRightTiles; }
        public List<TilePosition> WallBottomRightTiles { get => _wallBottomRightTiles; }
        public List<TilePosition> WallBottomTiles { get => _wallBottomTiles; }
        public List<TilePosition> WallBottomLeftTiles { get => _wallBottomLeftTiles; }
        public List<TilePosition> WallLeftTiles { get => _wallLeftTiles; }
    } 

    /// <summary>
    /// Serializable is needed for Unity to store TilePosition entries inside the lists and to show
    /// them in the Inspector.
    /// </summary>
    [System.Serializable]
    public class TilePosition
    {
        /// <summary>
        /// With the default 50-by-50 rect and 50 pixels per unit, a region spans one unit on each
        /// side.
        /// </summary>
        [SerializeField] private Rect _rect = new Rect(0, 0, 50, 50);
        [SerializeField] private Vector2 _vector2 = new Vector2(0.5f, 0.5f);
        [SerializeField] private float _pixelsPerUnit = 50;
        /// <summary>
        /// Has no initializer, so it stays 0 until set in the Inspector.
        /// </summary>
        [SerializeField] private float _weight;

        public Rect Rect { get => _rect; }
        public Vector2 Vector2 { get => _vector2; }
        public float PixelsPerUnit { get => _pixelsPerUnit; }
        public float Weight { get => _weight; }
    }
}
