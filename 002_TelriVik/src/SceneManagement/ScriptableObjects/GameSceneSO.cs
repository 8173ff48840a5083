/*
 * Data asset for one game scene: its name, the Addressables reference used to load it, and its
 * music cue.
 */
using Audio.AudioData;
using SaveSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SceneManagement.ScriptableObjects
{
    [CreateAssetMenu(fileName = "NewGameScene", menuName = "Scene Data/GameScene")]
    public class GameSceneSO : SerializableScriptableObject
    {
        public string sceneName;
        public AssetReference sceneReference;
        public AudioCueSO musicTrack;
    }
}
