using System.Collections;
using System.Collections.Generic;
using Enums;
using TelriVik.Core;
using TelriVik.GameServices;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UI.StartPanel
{
    /// <summary>
    /// Login screen: logs the user in, downloads the player, favourites, guild and dungeon data, and goes on to the main
    /// menu once all of it has arrived. A failed login shows the error and stays.
    /// </summary>
    public class LoginPanel : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _emailInput;
        [SerializeField] private TMP_InputField _passwordInput;
        [SerializeField] private Button _loginButton;
        [SerializeField] private TMP_Text _errorText;

        private const int DownloadsCount = 7;
        private int _downloadsDone;

        private void Start()
        {
            _errorText.text = "";
            _loginButton.onClick.AddListener(Login);
        }

        private void Login()
        {
            _loginButton.interactable = false;
            _errorText.text = "";
            ServiceLocator.Get<PlayerData>().NewLoginAttempt();
            ServiceLocator.Get<BackendService>().LoginUser(_emailInput.text, _passwordInput.text, OnLoggedIn, OnLoginFailed);
        }

        private void OnLoginFailed(UnityWebRequest.Result result)
        {
            _errorText.text = result == UnityWebRequest.Result.ConnectionError
                ? "Can't reach the server"
                : "Wrong email or password";
            _loginButton.interactable = true;
        }

        private void OnLoggedIn(string token)
        {
            var backend = ServiceLocator.Get<BackendService>();
            var playerData = ServiceLocator.Get<PlayerData>();
            var sharedData = ServiceLocator.Get<ServerSharedData>();
            _downloadsDone = 0;

            // DownloadPlayerData keeps the session token every other download uses, so it goes first. When it fails,
            // the error has been shown and the login can be tried again.
            backend.DownloadPlayerData(token, data =>
            {
                if (data != null) Done<string>(playerData.SetPlayerData)(data);
                else OnPlayerDataFailed();
            });
            backend.DownloadUserFavoritesData(token, Done<string>(playerData.SetUserFavoritesData));
            backend.DownloadPlayerGuildData(token, Done<string>(playerData.OnPlayerGuildDataReceived));
            backend.DownloadDungeonsData(Done<string>(sharedData.SetDynamicDungeonsData));
            backend.DownloadMultiRaiderDungeonsData(Done<string>(sharedData.SetDynamicMultiRaidDungeonsData));
            backend.DownloadDungeonsLootData(Done<string>(sharedData.SetDungeonLootData));
            backend.DownloadMultiRaiderDungeonsLootData(Done<string>(sharedData.SetMultiRaiderDungeonLootData));
            StartCoroutine(GoToMainMenu(playerData));
        }

        private void OnPlayerDataFailed()
        {
            StopAllCoroutines();
            ServiceLocator.Get<Managers.LoadingScreen>().HideLoadingScreen();
            _loginButton.interactable = true;
        }

        private System.Action<T> Done<T>(System.Action<T> callback)
        {
            return value =>
            {
                callback(value);
                _downloadsDone++;
            };
        }

        private IEnumerator GoToMainMenu(PlayerData playerData)
        {
            yield return new WaitUntil(() => _downloadsDone == DownloadsCount);
            playerData.RemoveGuildDuplicates();

            // The main menu starts without an active raider and selects the first one; the list keeps the
            // active raider first.
            GameManager.PlayerRaiders.LoadedRaiders = new List<LoadedRaider> { null, null, null };
            GameManager.ScenesTransition.ChangeToScene(ESceneID.MainMenu);
        }
    }
}
