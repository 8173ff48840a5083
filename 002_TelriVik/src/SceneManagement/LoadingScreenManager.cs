/*
 * Shows or hides the loading interface whenever the toggle channel fires with a bool. The listener
 * is attached while enabled and removed when disabled, and an unassigned channel leaves the screen
 * untouched.
 */
using EventChannels.ScriptableObjects;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneManagement
{
    public class LoadingScreenManager : MonoBehaviour
    {
        [Header("Loading screen Event")]
        [SerializeField] BoolEventChannelSO _ToggleLoadingScreen = default;

        [Header("Loading screen ")]
        public GameObject loadingInterface;

        private void OnEnable()
        {
            if (_ToggleLoadingScreen != null)
                _ToggleLoadingScreen.OnEventRaised += ToggleLoadingScreen;
        }


        private void OnDisable()
        {
            if (_ToggleLoadingScreen != null)
                _ToggleLoadingScreen.OnEventRaised -= ToggleLoadingScreen;
        }

        void ToggleLoadingScreen(bool state)
        {
            loadingInterface.SetActive(state);
        }
    }
}
