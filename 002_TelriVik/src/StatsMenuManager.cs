/*
 * Runs the stat-allocation screen for the active raider. Each enable or tab select waits a frame,
 * downloads the raider's data, stores it, and then recomputes the point budget, button alpha,
 * gear-adjusted totals, hexagon graph and Scroll of Knowledge count. Stat buttons call StatChange
 * to move points between the unallocated pool and a stat. A scroll use goes through a
 * confirmation, a backend call and then a fresh download, and with isScrollUsed set that download
 * resets the buttons and refreshes stash balances.
 */
using TMPro;
using System;

using UnityEngine.UI;
using UnityEngine;
using Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;

public class StatsMenuManager : MonoBehaviour
{
    public CharacterSpriteManager spriteLoader;
    [SerializeField] private InventoryManager _mainMenuManager;
    [SerializeField] private TalentTreeManager _talentTreeManager;
    [SerializeField] private StatsHexagonManger _statsHexagonManager;

    /// <summary>
    /// These three counters are meant to satisfy statsPoints + currentPoints == statPointsForLevel.
    /// Here statPointsForLevel is the budget for the level, statsPoints is unallocated and
    /// currentPoints is already placed in base stats.
    /// </summary>
    private int statPointsForLevel;
    private int statsPoints;
    private int currentPoints;
    /// <summary>
    /// While this is set, buttons named MinButton stay fully opaque even when no points remain.
    /// </summary>
    private bool thereAreStatsToDistribute;
    /// <summary>
    /// Tells UpdateRaiderMetaData whether the download follows a scroll use, which triggers the
    /// reset path.
    /// </summary>
    private bool isScrollUsed;
    [SerializeField] private Button[] statsButtons;
    [SerializeField] private StatsButton[] statsScript;

    [Header("UI")]
    public TMP_Text GameScrollKnowledgeText;
    public TMP_Text statsToDistribute;
    [SerializeField] ScrollConfirmation scrollConfirmation;
    [SerializeField] TMP_Text strValue;
    [SerializeField] TMP_Text wisValue;
    [SerializeField] TMP_Text agiValue;
    [SerializeField] TMP_Text chrValue;
    [SerializeField] TMP_Text intValue;
    [SerializeField] TMP_Text lukValue;

    public Stats raiderStats;
    private Stats raiderGearStats;
    public Stats raiderTotalStats;

    private void Start()
    {
        // The subscription made here is removed in OnDestroy.
        _mainMenuManager.OnTabSelect += ReInitializeOnTabSelect;
    }

    private void OnEnable()
    {
        scrollConfirmation.gameObject.SetActive(false);
        StartCoroutine(SetRaiderStats());
    }

    private void OnDestroy()
    {
        _mainMenuManager.OnTabSelect -= ReInitializeOnTabSelect;
    }

    private IEnumerator SetRaiderStats()
    {
        yield return new WaitForEndOfFrame();
        // The flag is cleared before the download so that this refresh does not take the reset
        // path in UpdateRaiderMetaData.
        isScrollUsed = false;

        ServiceLocator.Get<BackendService>().
            DownloadRaiderData(
           GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(),
           PostSetRaiderStats);
    }

    private void PostSetRaiderStats(string downloadedRaiderMetaData)
    {
        // The downloaded raider is stored first, and the stats and budget are then read from
        // _mainMenuManager.currentRaider.
        UpdateRaiderMetaData(downloadedRaiderMetaData);

        raiderStats = _mainMenuManager.currentRaider.raiderData.stats;
        statPointsForLevel = _mainMenuManager.currentRaider.raiderData.StatPointsForLevel();

        raiderTotalStats.ResetTo0();

        // Both counters are zeroed because markAllocatedAmounts adds to currentPoints. Example: a
        // budget of 30 and base stats summing to 24 leave statsPoints at 6.
        statsPoints = 0;
        currentPoints = 0;
        InitializeButtons();

        _statsHexagonManager.InitializeStatMesh();

        markAllocatedAmounts();
        SetStatsPoints();
        // ChangeButtonsAlphaColor inside SetStatsPoints runs before this flag is updated. It runs
        // again through UpdateGearStats, so the final alpha reflects the new value.
        thereAreStatsToDistribute = statsPoints > 0;

        // This sets raiderGearStats, which UpdateTotalStats needs. StatChange therefore depends on
        // this refresh having run at least once.
        UpdateGearStats();
        SetScrollsOfKnowledge();
        StatsTextToDistribute();
    }

    private void ReInitializeOnTabSelect(InventoryItemHandler item)
    {
        StartCoroutine(SetRaiderStats());
    }

    private void InitializeButtons()
    {
        foreach (StatsButton statsButton in statsScript)
        {
            statsButton.InitializeButton(raiderStats);
        }
    }

    private void SetStatsPoints()
    {
        statsPoints = statPointsForLevel - currentPoints;
        ChangeButtonsAlphaColor();
    }

    //create a method to send statsPoints to Stats Buttons script

    public int SendStatsPoints()
    {
        return statsPoints;
    }

    //Create a single public method for all buttons to access
    public void StatChange(string statToChange, int valueToChangeBy)
    {
        switch (statToChange)
        {
            case "Strength":
                raiderStats.strength += valueToChangeBy;
                break;
            case "Intelligence":
                raiderStats.intelligence += valueToChangeBy;
                break;
            case "Agility":
                raiderStats.agility += valueToChangeBy;
                break;
            case "Wisdom":
                raiderStats.wisdom += valueToChangeBy;
                break;
            case "Charm":
                raiderStats.charm += valueToChangeBy;
                break;
            case "Luck":
                raiderStats.luck += valueToChangeBy;
                break;
            default:
                Debug.Log("Invalid Stat Type: " + statToChange);
                break;
        }

        statsPoints -= valueToChangeBy;
        currentPoints += valueToChangeBy;
        // The flag is only cleared here; ResetStatsPoints is what sets it again.
        if (statsPoints <= 0)
        {
            thereAreStatsToDistribute = false;
        }

        // A broken sum is only logged, and the totals are still updated.
        if (statsPoints + currentPoints != statPointsForLevel)
        {
            Debug.Log("Invalid Stat Total for Raider Level!" +
                string.Format("Stats available: {0}", statsPoints) +
                string.Format("Stats allocated: {0}", currentPoints) +
                string.Format("Sum should be: {0}", statPointsForLevel));
        }

        StatsTextToDistribute();
        UpdateTotalStats();
    }

    /// <summary>
    /// Each button is fully opaque while points remain. A MinButton stays opaque while the
    /// distribute flag is set. Every other case gets half alpha.
    /// </summary>
    private void ChangeButtonsAlphaColor()
    {
        foreach (Button button in statsButtons)
        {
            Image btnImage = button.gameObject.GetComponent<Image>();
            Color color = btnImage.color;

            if (statsPoints > 0)
            {
                color.a = 1;
                btnImage.color = color;
            }
            else if (thereAreStatsToDistribute && button.name == "MinButton")
            {
                color.a = 1;
                btnImage.color = color;
            }
            else
            {
                color.a = 0.5f;
                btnImage.color = color;
            }
        }
    }

    private void StatsTextToDistribute()
    {
        // The count is coloured red while points remain unallocated and gold once none remain.
        if (statsPoints > 0)
        {
            Color redColor = new Color32(255, 0, 0, 255);
            statsToDistribute.text = "You have " + statsPoints.ToString().AddColor(redColor) + " unallocated stat points.";
        }
        else
        {
            Color goldColor = new Color32(233, 211, 89, 255);
            statsToDistribute.text = "You have " + statsPoints.ToString().AddColor(goldColor) + " unallocated stat points.";
        }
    }

    private void UpdateGearStats()
    {
        raiderGearStats = ItemInfoShower.GetGearStatsForRaider();
        UpdateTotalStats();
    }

    private void UpdateTotalStats()
    {
        // Each total is the base stat plus the gear bonus. For example, 10 strength plus 3 from
        // gear shows "(Total: 13)".
        raiderTotalStats.strength = raiderStats.strength + raiderGearStats.strength;
        raiderTotalStats.intelligence = raiderStats.intelligence + raiderGearStats.intelligence;
        raiderTotalStats.agility = raiderStats.agility + raiderGearStats.agility;
        raiderTotalStats.wisdom = raiderStats.wisdom + raiderGearStats.wisdom;
        raiderTotalStats.charm = raiderStats.charm + raiderGearStats.charm;
        raiderTotalStats.luck = raiderStats.luck + raiderGearStats.luck;

        UpdateDisplayStats();
    }

    private void UpdateDisplayStats()
    {
        strValue.text = ("(Total: " + raiderTotalStats.strength) + ")";
        intValue.text = ("(Total: " + raiderTotalStats.intelligence) + ")";
        agiValue.text = ("(Total: " + raiderTotalStats.agility) + ")";
        wisValue.text = ("(Total: " + raiderTotalStats.wisdom) + ")";
        chrValue.text = ("(Total: " + raiderTotalStats.charm) + ")";
        lukValue.text = ("(Total: " + raiderTotalStats.luck) + ")";

        // The graph's scale is computed from gear stats and the level budget before the new totals
        // are plotted.
        _statsHexagonManager.CalcStatMaximum(raiderGearStats, statPointsForLevel);
        _statsHexagonManager.UpdateGraphStats(raiderTotalStats);
        ChangeButtonsAlphaColor();
    }

    //Stats Management (distribute stats/assign new stats when scrolls are used/updates in player prefs)

    private void SetScrollsOfKnowledge()
    {
        // Bound scrolls for this raider are counted only when it is not a guild raider. The result
        // is added to the stash count below. Example: 2 in the stash and 1 bound show "x3".
        int boundScrolls = 0;
        if (GameManager
                .StashCurrency.Stash.BoundProducts != null)
        {
            GameManager
                .StashCurrency.Stash.BoundProducts.
                TryGetValue(_mainMenuManager.currentRaider.raiderData.tokenId.ToString(),
                    out Dictionary<string, int> boundScrollsOfKnowledge);
            if (!_mainMenuManager.currentRaider.guildRaider &&
                boundScrollsOfKnowledge != null)
            {
                boundScrollsOfKnowledge.TryGetValue("GAME_SCROLL_OF_KNOWLEDGE_0002",
                    out boundScrolls);
            }
        }


        // Without a products stash the label shows only the bound count, and with neither
        // dictionary it shows no number.
        if (GameManager
                .StashCurrency.Stash.ProductsStash != null)
        {
            GameManager
                .StashCurrency.Stash.ProductsStash
                .TryGetValue("GAME_SCROLL_OF_KNOWLEDGE_0002",
                out int scrollsOfKnowledge);
            GameScrollKnowledgeText.text = "Scroll of Knowledge x" + (scrollsOfKnowledge + boundScrolls);
        }
        else if (GameManager
                .StashCurrency.Stash.BoundProducts != null)
        {
            // Like the TryGetValue above, an absent bound entry for the token is skipped.
            if (GameManager
                .StashCurrency.Stash.BoundProducts.TryGetValue(_mainMenuManager
                    .currentRaider.raiderData.tokenId.ToString(),
                    out Dictionary<string, int> boundEntry) && boundEntry != null)
            {
                boundEntry.TryGetValue("GAME_SCROLL_OF_KNOWLEDGE_0002",
                    out int scrollsOfKnowledge);
            }
            GameScrollKnowledgeText.text = "Scroll of Knowledge: x" + boundScrolls;
        }
        else
        {
            GameScrollKnowledgeText.text = "Scroll of Knowledge: x";
        }
    }

    private void handleError(string txt)
    {
        // The backend error text replaces the unallocated-points message.
        statsToDistribute.text = txt;
    }

    private void handleScrollSuccess()
    {
        // Setting the flag before the download makes UpdateRaiderMetaData reset stats and reload
        // balances once the new data arrives.
        isScrollUsed = true;
        ServiceLocator
          .Get<BackendService>()
          .DownloadRaiderData(
          GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(),
          UpdateRaiderMetaData);
       _talentTreeManager.HandleScrollSuccess();
    }

    public void UseScroll()
    {
        // A scroll is refused when nothing is allocated, and the current message is tinted red
        // instead.
        if (currentPoints == 0)
        {
            statsToDistribute.text = statsToDistribute.text.AddColor(Color.red);
            return;
        }

        // The confirmation dialog calls ConfirmScroll when it is accepted.
        scrollConfirmation.StatReset(true, ConfirmScroll);
    }

    private void ConfirmScroll()
    {
        (bool resetStats, bool talentAndTrainingReset) = scrollConfirmation.GetResetStatus();

        // Both reset choices are sent as lowercase "true" or "false" strings.
        ServiceLocator
          .Get<BackendService>().UseScrollOfKnowledge
          (
              _mainMenuManager.currentRaider.raiderData.tokenId,
              resetStats.ToString().ToLower(),
              talentAndTrainingReset.ToString().ToLower(),
              handleScrollSuccess,
              handleError
          );
    }

    private void updateBalances(string response)
    {
        // The stash is stored first so that SetScrollsOfKnowledge counts from the new balances.
        ServiceLocator.Get<PlayerData>().SetStashData(response);
        SetScrollsOfKnowledge();
    }
    public void ResetStats()
    {
        // Each stat button is reset, and then raiderStats is written back to the current raider
        // before the stash is downloaded again.
        ResetStatsPoints();

        _mainMenuManager.currentRaider.raiderData.stats = raiderStats;
        SetStashData();
    }

    private void SetStashData()
    {
        ServiceLocator
            .Get<BackendService>().DownloadStashData(ServiceLocator.Get<PlayerData>().SetStashData);
    }

    private void ResetStatsPoints()
    {
        foreach (StatsButton statsButton in statsScript)
        {
            statsButton.ResetValues();
        }
        // Setting the flag keeps MinButton buttons opaque after a reset.
        thereAreStatsToDistribute = true;
    }

    private void markAllocatedAmounts()
    {
        // This adds to currentPoints rather than assigning, so the caller must zero it first, as
        // PostSetRaiderStats does.
        currentPoints += _mainMenuManager.currentRaider.raiderData.stats.strength;
        currentPoints += _mainMenuManager.currentRaider.raiderData.stats.intelligence;
        currentPoints += _mainMenuManager.currentRaider.raiderData.stats.charm;
        currentPoints += _mainMenuManager.currentRaider.raiderData.stats.luck;
        currentPoints += _mainMenuManager.currentRaider.raiderData.stats.agility;
        currentPoints += _mainMenuManager.currentRaider.raiderData.stats.wisdom;
    }

    private void UpdateRaiderMetaData(string downloadedRaiderMetaData)
    {
        // The JSON is parsed into a new RaiderData. The guild user name is looked up only when
        // guild data exists, and the guildRaider flag is copied from the raider that is currently
        // active.
        RaiderData tempRaider = JsonUtility.FromJson<RaiderData>(downloadedRaiderMetaData);
        string guildName = ServiceLocator.Get<PlayerData>().GuildRaidersData == null ? null : ServiceLocator.Get<PlayerData>().GuildRaidersData.GetUserName(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId);

        LoadedRaider newLoadedRaider = new LoadedRaider(
            tempRaider,
            GameManager.PlayerRaiders.ActiveRaider.guildRaider,
            guildName
            );

        GameManager.PlayerRaiders.UpdateRaiderMetaData(newLoadedRaider);

        // Only a download that follows a scroll use resets stats and refreshes the scroll
        // balances.
        if (isScrollUsed)
        {
            ResetStats();
            ServiceLocator
                .Get<BackendService>().DownloadStashData(updateBalances);

        }
    }
}
