/*
 * Shows the auto-run setup popup for one dungeon: the player's aurum balance, the active raider's
 * level, XP and base-plus-gear stats, and a run count field whose value is sent to the backend for
 * a cost forecast. initVariables stores the difficulty and dungeon and fills the raider panel. It
 * must run before Start, because Start requests a forecast at once and the forecast reads the
 * stored dungeon's instance type. The confirm button stays hidden until a forecast response
 * reports the action as possible. Pressing it raises autoRunStart, which hands difficulty, dungeon
 * and run count to the results popup and closes this one. CapRunCount and UpdateForecast re-read
 * the input field.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AutorunPopup : MonoBehaviour
{
    [SerializeField] private TMP_Text _aurumText;
    [SerializeField] private TMP_Text _dungeonTitle;
    [SerializeField] private TMP_Text _autoRunsCostMessage;

    [SerializeField] private TMP_Text _raiderLvl;
    [SerializeField] private TMP_Text _str;
    [SerializeField] private TMP_Text _int;
    [SerializeField] private TMP_Text _agi;
    [SerializeField] private TMP_Text _chr;
    [SerializeField] private TMP_Text _luk;
    [SerializeField] private TMP_Text _wis;
    [SerializeField] private TMP_Text _xpText;
    [SerializeField] private Slider _raiderXPSlider;
    [SerializeField] private GameObject stats;
    [SerializeField] private GameObject avatarMask;
    /// <summary>
    /// Raised by the confirm button; Start subscribes initializeAutoRun to it.
    /// </summary>
    public Action autoRunStart;
    public Button confirmAutoRunButton;
    public AutoRunResultsPopup resultPopup;
    public CharacterSpriteManager SelectedRaiderHeadAvatar;
    [SerializeField] TMP_InputField runCountInputField;
    /// <summary>
    /// Run count parsed from runCountInputField; passed to the results popup when the auto run
    /// starts.
    /// </summary>
    int runCount;

    Enums.EDifficulty _difficulty;
    DynamicDungeonData _dynamicDungeonData;
    public Stats raiderStats;
    Stats raiderGearStats;
    public Stats raiderTotalStats;

    /// <summary>
    /// Maps the flag to Heroic or Normal, overwriting any difficulty set earlier by initVariables.
    /// </summary>
    public void SetHeroic(bool isHeroic)
    {
        if (isHeroic)
        {
            _difficulty = Enums.EDifficulty.Heroic;
        }
        else
        {
            _difficulty = Enums.EDifficulty.Normal;
        }
    }

    public void Start()
    {
        // Confirm stays disabled and hidden until a forecast response sets all three from
        // possibleAction.
        confirmAutoRunButton.enabled = false;
        confirmAutoRunButton.interactable = false;
        confirmAutoRunButton.gameObject.SetActive(false);
        if (GameManager.StashCurrency.Balance.BalanceCurrency.TryGetValue("AURUM", out var balance))
        {
            // The balance is a string in base units scaled by 10^18, so "2500000000000000000"
            // shows as "2.50". Invariant culture keeps a dot as the separator.
            double aurumAmountDouble = (double)BigInteger.Parse(balance) / Math.Pow(10, 18);
            _aurumText.text = aurumAmountDouble.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            _aurumText.text = "0.00";
        }

        if (!SelectedRaiderHeadAvatar.gameObject.activeSelf)
        {
            SelectedRaiderHeadAvatar.gameObject.SetActive(true);
        }

        // The field starts at the active raider's remaining raids, and the first forecast is
        // requested for that count.
        runCount = GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining;
        runCountInputField.text = runCount.ToString();

        // Only non-null slots in LoadedRaiders are counted; the avatar is set only when exactly
        // one raider is loaded.
        int loadedRaidersCount = 0;
        foreach(LoadedRaider raider in GameManager.PlayerRaiders.LoadedRaiders)
        {
            if (raider != null)
            {
                loadedRaidersCount += 1;
            }
        }
        if (loadedRaidersCount == 1)
        {
            SelectedRaiderHeadAvatar.SetCharacter(GameManager.PlayerRaiders.ActiveRaider);
        }
        forecastAutoRunCost(runCountInputField.text);
        autoRunStart += initializeAutoRun;

        // The click raises autoRunStart rather than calling initializeAutoRun directly, so every
        // subscriber of the action runs.
        confirmAutoRunButton.onClick.AddListener(() =>
        {
            autoRunStart.Invoke();
        });

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Parses the field, treating blank text as 0, and clamps to 50: typing "75" rewrites the field
    /// to "50". No forecast is requested here.
    /// </summary>
    public void CapRunCount()
    {
        string raiderCount = runCountInputField.text.Trim();
        if (raiderCount.IsNullOrWhitespace())
        {
            runCount = 0;
        }
        else
        {
            runCount = Int32.Parse(raiderCount);
        }
        if (runCount > 50)
        {
            runCountInputField.text = "50";
            runCount = 50;
        }
    }

    /// <summary>
    /// Parses the field like CapRunCount but without the 50 cap, then requests a new forecast for
    /// the parsed count.
    /// </summary>
    public void UpdateForecast()
    {
        string raiderCount = runCountInputField.text.Trim();
        if (raiderCount.IsNullOrWhitespace())
        {
            runCount = 0;
        }
        else
        {
            runCount = Int32.Parse(raiderCount);
        }
        forecastAutoRunCost(runCount.ToString());
    }
    
    /// <summary>
    /// Returns early once the button is no longer interactable and clears it before handing off, so
    /// repeated invocations start the results popup only once until a later forecast re-enables the
    /// button.
    /// </summary>
    public void initializeAutoRun()
    {
        if (!confirmAutoRunButton.interactable) return;
        confirmAutoRunButton.interactable = false;
        confirmAutoRunButton.enabled = false;
        // initVariables runs before Start so the results popup starts with this dungeon,
        // difficulty and run count.
        resultPopup.initVariables(_difficulty, _dynamicDungeonData, runCount);
        resultPopup.Start();
        ClosePopUp();
    }

    /// <summary>
    /// Clears the cost message and zeroes the stat texts and XP bar before hiding, so stale values
    /// are not shown on the next opening.
    /// </summary>
    public void ClosePopUp()
    {
        _autoRunsCostMessage.text = "";
        disableRaiderStats();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Call before Start: stores what forecastAutoRunCost and initializeAutoRun read, sets the
    /// dungeon title and fills the raider panel.
    /// </summary>
    public void initVariables(Enums.EDifficulty difficulty, DynamicDungeonData dynamicDungeonData)
    {
        _difficulty = difficulty;
        _dynamicDungeonData = dynamicDungeonData;
        _dungeonTitle.text = dynamicDungeonData.title;
        initRaiderStats();
    }

    void initRaiderStats()
    {
        int loadedRaidersCount = 0;
        foreach(LoadedRaider raider in GameManager.PlayerRaiders.LoadedRaiders)
        {
            if (raider != null)
            {
                loadedRaidersCount += 1;
            }
        }
        if (loadedRaidersCount == 1)
        {
            RaiderData raider = GameManager.PlayerRaiders.ActiveRaider.raiderData;
            stats.gameObject.SetActive(true);
            avatarMask.gameObject.SetActive(true);
            _raiderXPSlider.gameObject.SetActive(true);
            // Base stats are kept in raiderStats; UpdateGearStats then adds gear bonuses and
            // writes the totals to the texts.
            raiderStats = raider.stats;
            _raiderLvl.text = raider.level.ToString();
            UpdateGearStats();
            float maxXP = raider.maxXP;
            _raiderXPSlider.maxValue = maxXP;
            _raiderXPSlider.value = raider.xp;
            // With xp 120 and maxXP 400, the bar sits at 120 of 400 and the label reads "120 / 400
            // xp".
            _xpText.text = string.Format("{0} / {1} xp", raider.xp, maxXP);
        }
        else
        {
            // With zero or several raiders, the stats, avatar mask and XP bar are hidden. They are
            // shown again when exactly one raider is loaded.
            disableRaiderStats();
            stats.gameObject.SetActive(false);
            avatarMask.gameObject.SetActive(false);
            _raiderXPSlider.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the six stat texts to "0", blanks the level and empties the XP bar; the XP label text
    /// is left unchanged.
    /// </summary>
    void disableRaiderStats()
    {
        _str.text = "0";
        _int.text = "0";
        _agi.text = "0";
        _chr.text = "0";
        _luk.text = "0";
        _wis.text = "0";
        _raiderLvl.text = "";
        _raiderXPSlider.maxValue = 0;
        _raiderXPSlider.value = 0;
    }

    void UpdateGearStats()
    {
        // Gear stats come from ItemInfoShower, then totals and texts are recomputed in a chain
        // through UpdateTotalStats and UpdateDisplayStats.
        raiderGearStats = ItemInfoShower.GetGearStatsForRaider();
        UpdateTotalStats();
    }

    void UpdateTotalStats()
    {
        // Each total is base plus gear: strength 5 with +3 from gear gives 8. raiderTotalStats is
        // written field by field in place.
        raiderTotalStats.strength = raiderStats.strength + raiderGearStats.strength;
        raiderTotalStats.intelligence = raiderStats.intelligence + raiderGearStats.intelligence;
        raiderTotalStats.agility = raiderStats.agility + raiderGearStats.agility;
        raiderTotalStats.wisdom = raiderStats.wisdom + raiderGearStats.wisdom;
        raiderTotalStats.charm = raiderStats.charm + raiderGearStats.charm;
        raiderTotalStats.luck = raiderStats.luck + raiderGearStats.luck;
        UpdateDisplayStats();
    }

    void UpdateDisplayStats()
    {
        _str.text = raiderTotalStats.strength.ToString();
        _int.text = raiderTotalStats.intelligence.ToString();
        _agi.text = raiderTotalStats.agility.ToString();
        _wis.text = raiderTotalStats.wisdom.ToString();
        _chr.text = raiderTotalStats.charm.ToString();
        _luk.text = raiderTotalStats.luck.ToString();
    }

    /// <summary>
    /// Takes the count as text; Convert.ToInt32 turns it into the run amount sent with the request.
    /// </summary>
    public void forecastAutoRunCost(string runCount)
    {
        //grabbing data
        ServerSharedData serverSharedData = ServiceLocator.Get<ServerSharedData>();
        List<LoadedRaider> loadedRaiders = GameManager.PlayerRaiders.LoadedRaiders;
        int amount = System.Convert.ToInt32(runCount);
        // The dungeon is looked up by instance type in either the party table or the regular
        // table, depending on which list MissionsManager is showing.
        DynamicDungeonData dynamicDungeonData = MissionsManager.Instance.isDisplayingPartyDungeons ? serverSharedData.PartyDungeonsDataDic[_dynamicDungeonData.instanceType] : serverSharedData.DungeonsDataDic[_dynamicDungeonData.instanceType];
        List<string> raiderIds = new List<string>();
        // Token ids of every non-null loaded raider go into the request as strings.
        foreach(LoadedRaider raider in loadedRaiders)
        {
            if (raider != null)
            {
                raiderIds.Add(raider.raiderData.tokenId.ToString());
            }
        }

        // When the table holds null for this type, an error pop-up is shown and no request is
        // made.
        if (dynamicDungeonData == null)
        {
            GameManager.LogErrorManager.PopUpError("Dungeon not ready yet.");
            return;
        }

        // Exceptions thrown by the ForecastAutoRunCost call are caught and shown as a generic
        // error pop-up.
        try
        {
            //call webRequest for api endpoint
            ServiceLocator.Get<BackendService>().ForecastAutoRunCost(raiderIds, amount, dynamicDungeonData, GameManager.PlayerRaiders.ActiveRaider.guildRaider, costMessage =>
            {
                // The response JSON supplies three things: the forecast aurum amount, which
                // replaces the balance shown by Start; the message text; and possibleAction, which
                // drives the confirm button's enabled, interactable and active states together.
                var forecastResponse = JsonUtility.FromJson<AutoRunForecastResponse>(costMessage);
                _aurumText.text = forecastResponse.aurumAmount.ToString();
                _autoRunsCostMessage.text = forecastResponse.message;
                confirmAutoRunButton.enabled = forecastResponse.possibleAction;
                confirmAutoRunButton.interactable = forecastResponse.possibleAction;
                confirmAutoRunButton.gameObject.SetActive(forecastResponse.possibleAction);
            }, null);
        }
        catch
        {
            GameManager.LogErrorManager.PopUpError("Problem forecasting auto runs.");
        }
    }
}
