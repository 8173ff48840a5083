/*
 * Settings panel that shows the guild toggle only when guild raider data exists, hides the
 * keybinds button on iPhone and Android, and stores the toggle in the static
 * PlayerData.ShowGuildMembers. On close it compares the raiders loaded in the account with the
 * count the flag calls for and, on a mismatch, shows a loading screen and changes to the main menu
 * scene.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using Enums;
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField] private GameObject _guildButton;
    [SerializeField] private GameObject _keybindsButton;
    [SerializeField] private GameObject _keybindsCanvas;

    private PlayerData _playerData;

    private void Start()
    {
        _playerData = ServiceLocator.Get<PlayerData>();

        _guildButton.SetActive(_playerData.GuildRaidersData != null);

        if (_guildButton.activeSelf)
        {
            _guildButton.GetComponent<Toggle>().isOn = PlayerData.ShowGuildMembers;
        }

        _keybindsCanvas.SetActive(false);
        _keybindsButton.gameObject.SetActive(UnityEngine.Device.Application.platform is not (RuntimePlatform.IPhonePlayer or RuntimePlatform.Android));
    }
    
    public void OnGuildRaidersToggle(Toggle toggle)
    {
        PlayerData.ShowGuildMembers = toggle.isOn;
    }

    public void OnSettingsClosed()
    {
        bool amountIsNotDifferent;
        if (!PlayerData.ShowGuildMembers)
        {
            // A null PlayerRaidersData makes this lifted comparison false, which counts as a
            // mismatch.
            amountIsNotDifferent = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Count ==
                                   _playerData.PlayerRaidersData?.raiders.Count;
        }
        else
        {
            // Expected count is player plus guild raiders, e.g. 4 + 3 needs 7; a null on either
            // side makes the sum null and forces a mismatch.
            amountIsNotDifferent = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Count ==
                                   ((_playerData.GuildRaidersData?.raiders.Count + _playerData.PlayerRaidersData?.raiders.Count));
        }

        if (!amountIsNotDifferent)
        {
            ServiceLocator.Get<LoadingScreen>()
                .SelectLoadingScreen(ELoadingScreens.Basic, true);
            ServiceLocator.Get<LoadingScreen>().ShowLoadingScreen(
                PlayerData.ShowGuildMembers ? "Downloading guild raiders. . ." : "Removing guild raiders", true);
            GameManager.ScenesTransition.ChangeToScene(ESceneID.MainMenu);
        }
    }
}
