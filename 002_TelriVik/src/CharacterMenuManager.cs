using TelriVik.Data;
using TelriVik.GameConstants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class with the logic to manage the Raider appearance and stats in the UI.
/// </summary>
public class CharacterMenuManager : MonoBehaviour
{

    #region Private variables
    [Header("UI")]
    [Tooltip("Text component to display the Raider name.")]
    public TMP_Text RaiderNameText;

    [Tooltip("Text component to display the Raider level.")]
    public TMP_Text RaiderLvlText;

    [Tooltip("Text component to display the Raider generation.")]
    public TMP_Text RaiderGenText;

    [Tooltip("Text component to display the Raider Id.")]
    public TMP_Text RaiderIdText;

    [Tooltip("Text component to display the Raider missions left.")]
    public TMP_Text RaiderMissionsLeftText;

    [Tooltip("Text component to display the Raider Experience Points (xp).")]
    public TMP_Text RaiderXpText;

    [Tooltip("Slider component to display the Raider Experience Points (xp).")]
    public Slider RaiderXpSlider;

    [SerializeField]
    private InventoryManager _mainMenuManager;

    public CharacterSpriteManager spriteLoader;

    #endregion

    #region OnEnable


    /// <summary>
    /// Enable the method to update the UI with the new sprites
    /// </summary>
    public void OnEnable()
    {
        UpdateUI();
    }

    #endregion
    /// <summary>
    /// Update the components in UI that display the appearance and the stats of the Raider.
    /// </summary>
    public void UpdateUI()
    {
        _mainMenuManager.UpdateSprites();
        // Reads the current raider every time it is called, so it should run again after any
        // change to name, level or xp.
        int raiderLevel = _mainMenuManager.currentRaider.raiderData.level;
        RaiderNameText.text = _mainMenuManager.currentRaider.raiderData.name;
        RaiderLvlText.text = $"Lvl.{raiderLevel}";
        RaiderGenText.text = $"Gen {_mainMenuManager.currentRaider.raiderData.generation}";
        RaiderIdText.text = $"Id:{_mainMenuManager.currentRaider.raiderData.tokenId}";
        RaiderMissionsLeftText.text = $"{_mainMenuManager.currentRaider.raiderData.raidsRemaining} Raids Remaining";
        // The slider max is set before the value, because Unity clamps the value to the current
        // range.
        float maxXPraider = _mainMenuManager.currentRaider.raiderData.maxXP;
        RaiderXpText.text = $"{_mainMenuManager.currentRaider.raiderData.xp} / {maxXPraider} xp";
        RaiderXpSlider.maxValue = maxXPraider;
        RaiderXpSlider.value = _mainMenuManager.currentRaider.raiderData.xp;
    }

}
