/*
 * Shows the active raider's name, level, remaining raids and, when guild members are shown, the
 * owner's user name. It also points the Adventures button at either a reconnect popup or the
 * Adventures menu. SelectRaider refreshes the labels and then checks the raider's ongoing
 * instance. That check decides the button's label and handler, and it clears the raider's stored
 * PlayerPrefs keys when no instance is in progress. Awake fills placeholder text until a raider is
 * chosen.
 */
using System;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaiderSelectorManager : MonoBehaviour
{
    /// <summary>
    /// Looked up through ServiceLocator on every access instead of being cached.
    /// </summary>
    private PlayerData playerData
    {
        get { return ServiceLocator.Get<PlayerData>(); }
    }

    public InventoryManager InventoryMenu;
    [Header("UI")]
    public TMP_Text SelectUserName;
    public TMP_Text SelectedRaiderName;
    public TMP_Text SelectedRaiderLvl;
    public TMP_Text SelectedRaiderRaidsRemaining;
    [Header("Reconnect")]
    public BasicMenuScalerManager BasicMenuManager;
    public GameObject AdventuresMenu;
    public GameObject AdventuresParent;
    public GameObject ReconnectPopup;
    public TMP_Text AdventuresButtonText;
    public Button AdventuresButton;
    
    /// <summary>
    /// Sets the active raider again, redraws the labels from it, and then updates the Adventures
    /// button from its raider data.
    /// </summary>
    public void SelectRaider()
    {
        var playerRaider = GameManager.PlayerRaiders.ActiveRaider;

        GameManager.PlayerRaiders.SetActiveRaider(playerRaider);

        UpdateSelectedUI();

        CheckIfReconnecting(playerRaider.raiderData);
    }

    void CheckIfReconnecting(RaiderData raiderData)
    {
        DateTime lastOpenedDatetime = DateTime.MinValue;
        if (PlayerPrefs.HasKey("lastOpened-" + raiderData.tokenId.ToString()))
            lastOpenedDatetime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastOpened-" + raiderData.tokenId.ToString())));
        
        // A reconnect is offered only when an instance exists and has a non-empty secret.
        // Otherwise the else branch runs.
        if (raiderData.OngoingInstance != null && !string.IsNullOrEmpty(raiderData.OngoingInstance.instanceSecret))
        {
            AdventuresButtonText.text = "Reconnect";
            // Adding one handler and removing the other switches what a click does. Here it opens
            // the reconnect popup.
            AdventuresButton.onClick.AddListener(SetActiveReconnectPopup);
            AdventuresButton.onClick.RemoveListener(SetActiveAdventuresMenu);
        }
        else
        {
            // Keys are built per raider from its tokenId, so tokenId 42 gives "secret-42".
            // Deleting them clears saved session data for a raider that has no ongoing instance.
            PlayerPrefs.DeleteKey("secret-" + raiderData.tokenId.ToString());
            PlayerPrefs.DeleteKey("duel-" + raiderData.tokenId.ToString());
            PlayerPrefs.DeleteKey("room-" + raiderData.tokenId.ToString());
            PlayerPrefs.DeleteKey("dungeon-" + raiderData.tokenId.ToString());
            PlayerPrefs.DeleteKey("lastOpened-" + raiderData.tokenId.ToString());

            AdventuresButtonText.text = "Adventures";
            AdventuresButton.onClick.AddListener(SetActiveAdventuresMenu);
            AdventuresButton.onClick.RemoveListener(SetActiveReconnectPopup);
        }
    }

    /// <summary>
    /// Does the same button reset as the no-instance branch of CheckIfReconnecting, but keeps the
    /// raider's PlayerPrefs keys.
    /// </summary>
    public void ResetAdventureText()
    {
        AdventuresButtonText.text = "Adventures";
        AdventuresButton.onClick.AddListener(SetActiveAdventuresMenu);
        AdventuresButton.onClick.RemoveListener(SetActiveReconnectPopup);
    }

    /// <summary>
    /// Turns on the popup and its parent, and hides the Adventures menu behind it.
    /// </summary>
    void SetActiveReconnectPopup()
    {
        ReconnectPopup.SetActive(true);
        AdventuresParent.SetActive(true);
        AdventuresMenu.SetActive(false);
    }

    void SetActiveAdventuresMenu()
    {
        AdventuresMenu.SetActive(true);
        BasicMenuManager.OpenMenu("Adventures");
    }

    public void UpdateSelectedUI()
    {
        // Selected User
        if (PlayerData.ShowGuildMembers)
        {
            // The user name is looked up in the guild data by the active raider's tokenId.
            SelectUserName.text = playerData.GuildRaidersData.GetUserName(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId);
        }
        else
        {
            SelectUserName.text = "";
        }

        // Selected Raider
        SelectedRaiderName.text = GameManager.PlayerRaiders.ActiveRaider.raiderData.name;

        // Selected Raider Level
        SelectedRaiderLvl.text = $"Lvl.{GameManager.PlayerRaiders.ActiveRaider.raiderData.level}";

        // Selected Raider Raids Remaining
        SelectedRaiderRaidsRemaining.text = $"Raids: {GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining}";
    }
    
    /// <summary>
    /// Placeholder text stays until UpdateSelectedUI runs for a selected raider.
    /// </summary>
    public void Awake()
    {
        // Selected User
        SelectUserName.text = "Choose a raider";

        SelectedRaiderName.text = "";
        SelectedRaiderLvl.text = "";
        SelectedRaiderRaidsRemaining.text = "";
    }

    // Called by Equipment Button
    public void OpenEquipmentMenu()
    {
        // The inventory gets the active raider before the "Raider" menu opens, so the menu shows
        // that raider.
        InventoryMenu.currentRaider = GameManager.PlayerRaiders.ActiveRaider;
        BasicMenuManager.OpenMenu("Raider");
    }
}
