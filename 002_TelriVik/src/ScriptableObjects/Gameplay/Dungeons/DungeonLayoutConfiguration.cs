/*
 * Asset holding the room settings, grid width and height, random seed and door padding for a
 * dungeon layout. It is edited in the Inspector and read through getters only.
 */
using UnityEngine;

namespace ScriptableObjects.Gameplay.Dungeons
{
    [CreateAssetMenu(fileName = "DungeonLayoutConfiguration", menuName = "Gameplay/DungeonGeneration/LayoutConfiguration")]
    public class DungeonLayoutConfiguration : ScriptableObject
    {
        [SerializeField] private DungeonRoomConfiguration _dungeonRoomConfiguration;
        [SerializeField] private int _width;
        [SerializeField] private int _height;
        [SerializeField] private int _randomSeed;
        /// <summary>
        /// The initializer gives newly created assets a value of 2; assets already saved keep their
        /// serialized value.
        /// </summary>
        [SerializeField] private int _doorPadding = 2;

        public DungeonRoomConfiguration DungeonRoomConfiguration { get => _dungeonRoomConfiguration; }
        public int Width { get => _width; }
        public int Height { get => _height; }
        public int RandomSeed { get => _randomSeed; }
        public int DoorPadding { get => _doorPadding; }
    } 
}
