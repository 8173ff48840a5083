/*
 * Asset holding a dungeon's instance type, difficulty, image URL and image index. The values are
 * edited in the Inspector through serialized private fields and exposed to code only through
 * getters. CreateAssetMenu adds it under Gameplay/DungeonGeneration.
 */
using UnityEngine;

namespace ScriptableObjects.Gameplay.Dungeons
{
    [CreateAssetMenu(fileName = "DungeonGeneralConfiguration", menuName = "Gameplay/DungeonGeneration/GeneralConfiguration")]
    public class DungeonGeneralConfiguration : ScriptableObject
    {
        [SerializeField] private Enums.EInstanceType _instanceType;
        [SerializeField] private Enums.EDifficulty _difficulty;
        [SerializeField] private string _imageURL;
        [SerializeField] private int _imageIndex;

        public Enums.EInstanceType InstanceType { get => _instanceType; }
        public Enums.EDifficulty Difficulty { get => _difficulty; }
        public string ImageURL { get => _imageURL; }
        public int ImageIndex { get => _imageIndex; }
    } 
}
