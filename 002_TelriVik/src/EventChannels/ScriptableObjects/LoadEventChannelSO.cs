/*
 * Asset through which scene loads are requested: RaiseEvent hands the scene array and
 * loading-screen flag to the OnLoadingRequested subscribers, or logs a warning when there are
 * none, so an unheard request still shows up in the console.
 */
using SceneManagement.ScriptableObjects;
using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Events/Load Event Channel")]
    public class LoadEventChannelSO : EventChannelBaseSO
    {
        public UnityAction<GameSceneSO[], bool> OnLoadingRequested;

        public void RaiseEvent(GameSceneSO[] locationsToLoad, bool showLoadingScreen = false)
        {
            if (OnLoadingRequested != null)
                OnLoadingRequested.Invoke(locationsToLoad, showLoadingScreen);
            else
                Debug.LogWarning(
                    "A Scene loading was requested, but nobody picked it up. Check why there is no SceneLoader already present, and make sure it's listening on this Load Event channel.");
        }
    }
}
