/*
 * Asset bounding room generation: per-axis size settings, a maximum area and a maximum room count.
 * It is read-only through getters.
 */
using UnityEngine;

namespace ScriptableObjects.Gameplay.Dungeons
{
    [CreateAssetMenu(fileName = "DungeonRoomConfiguration", menuName = "Gameplay/DungeonGeneration/RoomConfiguration")]
    public class DungeonRoomConfiguration : ScriptableObject
    {
        /// <summary>
        /// global:: is required because, inside ScriptableObjects.Gameplay.Dungeons, a bare
        /// Gameplay would resolve to ScriptableObjects.Gameplay.
        /// </summary>
        [SerializeField] private global::Gameplay.Dungeons.DimensionConfiguration _width;
        [SerializeField] private global::Gameplay.Dungeons.DimensionConfiguration _height;
        [SerializeField] private int _maxArea;
        [SerializeField] private int _maxRooms;

        public global::Gameplay.Dungeons.DimensionConfiguration Width { get => _width; }
        public global::Gameplay.Dungeons.DimensionConfiguration Height { get => _height; }
        public int MAXArea { get => _maxArea; }
        public int MAXRooms { get => _maxRooms; }
    }
}
