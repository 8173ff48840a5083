/*
 * Edits one stat in a stat allocation menu: button clicks, a held-button repeat and typed text all
 * pass through ValidateInput, which applies the value or restores the last accepted one. Each
 * applied value is reported to the StatsMenuManager as a change from the previous one and shown
 * colored against the starting stat.
 */
using TelriVik.Data;
using TelriVik.GameServices;
using Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatsButton : MonoBehaviour
{
    [SerializeField] private InventoryManager _mainMenuManager;
    [SerializeField] private StatsMenuManager statsMenuManager;
    [SerializeField] private TMP_InputField _inputField;
    private string statType;
    private bool isAddButton;
    // Button pressed for long duration
    private bool isButtonPressed;

    private const float delayAmount = 0.1f;
    private float durationOfClick;
    private float timeForAddPoints;

    /// <summary>
    /// Stat value when the menu was initialized; values below it are rejected, and it sets the
    /// display color.
    /// </summary>
    private int _initialStat;
    /// <summary>
    /// Last value accepted and reported; each change is sent as a difference from it.
    /// </summary>
    private int _lastValidInput;

    public void InitializeButton(Stats raiderStats) {
        // statType comes from the GameObject name; an unrecognized name returns early and leaves
        // both values and the field untouched.
        switch (statType) {
            case "Strength":
                _initialStat = raiderStats.strength;
                break;
            case "Wisdom":
                _initialStat = raiderStats.wisdom;
                break;
            case "Agility":
                _initialStat = raiderStats.agility;
                break;
            case "Charm":
                _initialStat = raiderStats.charm;
                break;
            case "Intelligence":
                _initialStat = raiderStats.intelligence;
                break;
            case "Luck":
                _initialStat = raiderStats.luck;
                break;
            default:
                return;
        }

        _lastValidInput = _initialStat;

        _inputField.text = _lastValidInput.ToString();
    }

    private void OnEnable() {
        statType = gameObject.name;
    }
    public void DetectButtonType(bool isPlusButton) {
        isAddButton = isPlusButton;
    }
    public void ButtonContinuePressed(bool stillPressed) {
        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider) {
            if (stillPressed) {
                GameManager.LogErrorManager.NotAllowedGuildMessage();
            }
        }
        else {
            isButtonPressed = stillPressed;
        }
    }

    /// <summary>
    /// While held, nothing repeats for the first second; after that ReceiveButtonInput fires about
    /// every 0.1 s. Releasing zeroes the hold timer, so the next press waits again.
    /// </summary>
    private void Update() {
        timeForAddPoints += Time.deltaTime;
        if (isButtonPressed && timeForAddPoints > 1.0f) {
            durationOfClick += Time.deltaTime;
            if (durationOfClick >= delayAmount && isButtonPressed) {
                durationOfClick = 0;
                ReceiveButtonInput();
            }
        }
        else if (isButtonPressed == false) {
            timeForAddPoints = 0;
        }
    }
    public void ReceiveTextInput(TMP_InputField inputText) {
        var isTextNumber = int.TryParse(inputText.text, out var intResult);
        ValidateInput(isTextNumber ? intResult : _lastValidInput);
    }
    public void ReceiveButtonInput() {
        if (isAddButton)
        {
            ValidateInput(_lastValidInput + 1);
        }
        else
        {
            ValidateInput(_lastValidInput - 1);
        }
    }
    private void ValidateInput(int newStat) {
        var pointsLeft = _mainMenuManager.currentRaider.raiderData.StatPointsForLevel();
        // Points this change would spend: going from 7 to 8 costs 1, and going down gives a
        // negative cost.
        var costPointLeft = newStat - _lastValidInput;
        var statPoints = statsMenuManager.SendStatsPoints();
        if (newStat <= pointsLeft && costPointLeft <= statPoints && newStat >= 0
            && newStat >= _initialStat
            && !_mainMenuManager.currentRaider.guildRaider) {
            ApplyStat(newStat);
        }
        else {
            // Reapplying the last valid value reports a change of zero and rewrites the field,
            // undoing rejected typed text.
            Debug.Log($":Invalid input: {newStat}");
            ApplyStat(_lastValidInput);
        }
    }
    private void ApplyStat(int newStat) {
        var statChange = newStat - _lastValidInput;
        statsMenuManager.StatChange(statType, statChange);
        _lastValidInput = newStat;
        UpdateDisplay(newStat);
    }
    private void UpdateDisplay(int newStat) {
        var color = newStat > _initialStat ? Color.green :
                    newStat == _initialStat ? Color.white : Color.red;
        _inputField.text = newStat.ToString().AddColor(color);
    }
    public void ResetValues() {
        _initialStat = 0;
        // With _initialStat zeroed first, ApplyStat reports minus the last value, e.g. -7 from 7,
        // and the field shows white.
        ApplyStat(0);
    }
}
