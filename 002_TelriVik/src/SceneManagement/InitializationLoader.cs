/*
 * Boots the game from the first scene by chaining three steps. It loads the persistent managers
 * scene additively, then loads the menu load event channel asset. It then raises that channel with
 * the menus to load and unloads build index 0. Each step starts from the previous one's Completed
 * callback, so the channel is raised only after both loads finish.
 */
using EventChannels.ScriptableObjects;
using UnityEngine;
using SceneManagement.ScriptableObjects;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

namespace SceneManagement
{
    public class InitializationLoader : MonoBehaviour
    {
        [Header("Persistent managers Scene")]
        [SerializeField] GameSceneSO _persistentManagersScene;

        [Header("Loading settings")]
        [SerializeField] GameSceneSO[] _menuToLoad;

        [Header("Broadcasting on")]
        [SerializeField] AssetReference _menuLoadChannel;
        void Start()
        {
            // The true argument activates the managers scene as soon as it loads.
            _persistentManagersScene.sceneReference.LoadSceneAsync(LoadSceneMode.Additive, true).Completed += LoadEventChannel;
        }

        void LoadEventChannel(AsyncOperationHandle<UnityEngine.ResourceManagement.ResourceProviders.SceneInstance> obj)
        {
            _menuLoadChannel.LoadAssetAsync<LoadEventChannelSO>().Completed += LoadMainMenu;

        }

        void LoadMainMenu(AsyncOperationHandle<LoadEventChannelSO> obj)
        {
            ((LoadEventChannelSO)_menuLoadChannel.Asset).RaiseEvent(_menuToLoad, false);

            //This scene was only additively for the eventChannels
            SceneManager.UnloadSceneAsync(0);
        }

    }
}
