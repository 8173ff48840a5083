/*
 * Shows, fills and hides loading screens drawn from a serialized list of LoadingScreenUI entries,
 * and registers itself with the ServiceLocator in InitializeService. SelectLoadingScreen stores an
 * index cast from the enum. The show, update, finish, click and dungeon-info calls all act on the
 * entry at that index, so a screen other than index 0 must be selected first. Showing with
 * fakeUpdate starts a coroutine that loops the bar until HideLoadingScreen deactivates every
 * entry, clears their click state and stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameServices;
using TMPro;
using UnityEngine;

namespace Managers
{
    public class LoadingScreen : GameService
    {
        #region Singleton

        [SerializeField]
        private List<LoadingScreenUI> _loadingsScreensUI;
        private int _selectedLoadingID;
        private bool _fakeUpdate;

        /// <summary>
        /// Checks the list entry at index 1 no matter which screen is selected; CombatSceneUI calls
        /// this every frame to hold back combat input while it is visible.
        /// </summary>
        public bool IsIntroActive()
        {
            return _loadingsScreensUI[1].gameObject.activeSelf;
        }

        /// <summary>
        /// Same check against the entry at index 0.
        /// </summary>
        public bool IsLoadingActive()
        {
            return _loadingsScreensUI[0].gameObject.activeSelf;
        }

        public void SelectLoadingScreen(Enums.ELoadingScreens loadingID, bool fakeUpdate = true)
        {
            // Every later per-screen call reads this stored index, and it stays until the next
            // selection.
            _selectedLoadingID = (int)loadingID;
        }

        /// <summary>
        /// Shows the loading screen, rotating the bar in circles, catching the users attention and attributes it to same background activity.
        /// </summary>
        public void ShowLoadingScreen(bool fakeUpdate = true)
        {
            ActivateLoadingScreen(fakeUpdate);
        }

        /// <summary>
        /// Shows the loading screen, rotating the bar in circles, catching the users attention and attributes it to same background activity.
        /// </summary>
        public void ShowLoadingScreen(string text, bool fakeUpdate = true)
        {
            // The text is written to the selected entry before activation, so the screen already
            // shows it when it appears.
            UpdateLoadingScreen(text);
            ActivateLoadingScreen(fakeUpdate);
        }

        public void FinishedLoading()
        {
            _loadingsScreensUI[_selectedLoadingID].FinishedLoading();
        }

        public bool UserInputDone()
        {
            return _loadingsScreensUI[_selectedLoadingID].Clicked;
        }

        public void HideLoadingScreen()
        {
            DeactivateLoadingScreen();
        }

        public void SendDungeonInfo(string title, string description, string musicCredits)
        {
            _loadingsScreensUI[_selectedLoadingID].SetDungeonDescriptionText(title, description, musicCredits);
        }
        

        public void UpdateLoadingScreen(float f)
        {
            UpdateValue(f);
        }

        public void UpdateLoadingScreen(string s)
        {
            UpdateText(s);
        }

        public void UpdateLoadingScreen(float f, string s)
        {
            UpdateValue(f);
            UpdateText(s);
        }

        public override void InitializeService()
        {
            ServiceLocator.Register(this);
            _isServiceInitialized = true;
            base.InitializeService();
        }

        #endregion

        #region PrivateMethods

        private void ActivateLoadingScreen(bool fakeUpdate)
        {
            _loadingsScreensUI[_selectedLoadingID].gameObject.SetActive(true);
            // Activation always starts the bar empty, whether or not the fake animation then takes
            // over.
            _loadingsScreensUI[_selectedLoadingID]._filledBar.fillAmount = 0;
            if (fakeUpdate)
            {
                _fakeUpdate = fakeUpdate;
                _loadingsScreensUI[_selectedLoadingID]._filledBar.fillAmount = 0;
                StartCoroutine(FakeUpdate());
            }
        }

        private void DeactivateLoadingScreen()
        {
            // Every entry is hidden, not only the selected one, and ResetClicked clears the value
            // that UserInputDone reports.
            foreach (var loadingScreenUI in _loadingsScreensUI)
            {
                loadingScreenUI.gameObject.SetActive(false);
                loadingScreenUI.ResetClicked();
            }
            // Clearing the flag ends the FakeUpdate loop on its next frame.
            _fakeUpdate = false;
        }

        private void UpdateValue(float f)
        {
            _loadingsScreensUI[_selectedLoadingID]._filledBar.fillAmount = f;
        }

        private void UpdateText(string s)
        {
            _loadingsScreensUI[_selectedLoadingID]._loadingText.text = s;
        }

        /// <summary>
        /// t accumulates frame time modulo 2, so the bar fills from 0 to 1 over two seconds and
        /// then jumps back to empty: at 1.5 s the fill is 0.75, and at 2.1 s it is about 0.05.
        /// </summary>
        private IEnumerator FakeUpdate()
        {
            float t = 0.0f;
            while (_fakeUpdate)
            {
                _loadingsScreensUI[_selectedLoadingID]._filledBar.fillAmount = t / 2f;
                t += Time.deltaTime;
                t %= 2;
                yield return null;
            }
        }
        #endregion
    }
}
