using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Extensions;
using Managers;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The DungeonCompleted scene: shows the current result event (loot_result, stat_choice,
/// text_choice, duel_result) and, on Continue, asks the dungeon for its next event, or returns to
/// the main menu once the instance is completed. The Chest decides when the loot is revealed.
/// </summary>
public class DungeonClearedManager : MonoBehaviour
{
    [SerializeField] private List<ResultsInfoHandler> _resultsInfoHandlers;
    [SerializeField] private EndlessResultsInfoHandler _endlessResultsInfoHandler;
    [SerializeField] private TMP_Text _titleText;
    [SerializeField] private TMP_Text _bodyText;
    [SerializeField] private Button _continueButton;

    private InstanceEventGetStateResponse _shownResponse;
    private readonly List<ResultsInfoHandler> _usedHandlers = new List<ResultsInfoHandler>();

    private static InstanceEventGetStateResponse CurrentResponse => GameManager.Dungeon.CurrentResponse;

    /// <summary>
    /// Filled in Awake so the results are in place before the Chest's Start may open it.
    /// </summary>
    private void Awake()
    {
        _continueButton.onClick.AddListener(Continue);
        ShowResults();
    }

    private void Start()
    {
        StartCoroutine(HideLoadingScreen());
    }

    private void Update()
    {
        // A result event that follows another one does not reload this scene (the scene change is
        // skipped when it is already active), so the new response is shown here.
        if (_shownResponse != CurrentResponse && IsResultEvent(CurrentResponse.eventType))
        {
            ShowResults();
            OpenChest(true);
        }
    }

    /// <summary>
    /// Closed, the results wait behind the chest and Continue is hidden; open, the earned items
    /// are listed and Continue appears.
    /// </summary>
    public void OpenChest(bool opened)
    {
        _continueButton.gameObject.SetActive(opened);
        if (!opened)
        {
            return;
        }

        foreach (var handler in _usedHandlers)
        {
            handler.EnableLootInfo();
        }
    }

    public bool ThereAreAnyLoot()
    {
        return GetLootedItems().Any();
    }

    /// <summary>
    /// Rarity string, as the server sends it, of the best item looted; "" when nothing was looted.
    /// </summary>
    public string GetItemRarity()
    {
        var bestItem = GetLootedItems().OrderByDescending(item => item.rarity.ToEnum<ERarity>()).FirstOrDefault();
        return bestItem != null ? bestItem.rarity : "";
    }

    private static IEnumerable<Item> GetLootedItems()
    {
        var loot = CurrentResponse.eventData.loot;
        return loot == null
            ? Enumerable.Empty<Item>()
            : loot.Where(result => result.items != null).SelectMany(result => result.items);
    }

    private static bool IsResultEvent(string eventType)
    {
        return eventType == Enums.EEventType.loot_result.ToString()
               || eventType == Enums.EEventType.stat_choice.ToString()
               || eventType == Enums.EEventType.text_choice.ToString()
               || eventType == Enums.EEventType.duel_result.ToString();
    }

    private IEnumerator HideLoadingScreen()
    {
        // Reached straight from the intro (or a reconnect), the loading screen is still up.
        if (ServiceLocator.Get<LoadingScreen>().IsIntroActive())
        {
            ServiceLocator.Get<LoadingScreen>().FinishedLoading();
            yield return new WaitUntil(ServiceLocator.Get<LoadingScreen>().UserInputDone);
        }
        ServiceLocator.Get<LoadingScreen>().HideLoadingScreen();
    }

    private void ShowResults()
    {
        _shownResponse = CurrentResponse;
        _continueButton.interactable = true;
        EventData eventData = _shownResponse.eventData;

        _titleText.text = eventData.titleText;
        _bodyText.text = GetResultText(_shownResponse);

        bool isEndless = _shownResponse.instanceType == Enums.EInstanceType.ENDLESS_DUNGEON.ToString();
        _endlessResultsInfoHandler.gameObject.SetActive(isEndless);
        if (isEndless)
        {
            _endlessResultsInfoHandler._maxFloor.text = eventData.floor.ToString();
            _endlessResultsInfoHandler._killedBy.text = eventData.mobName;
            _endlessResultsInfoHandler._bossHP.text = $"{eventData.mobCurrHP}/{eventData.mobMaxHP}";
            _endlessResultsInfoHandler._points.text = eventData.totalPoints.ToString();
        }

        var handlers = isEndless ? new List<ResultsInfoHandler> { _endlessResultsInfoHandler } : _resultsInfoHandlers;
        var loot = eventData.loot ?? new List<RaiderLootResult>();

        _usedHandlers.Clear();
        foreach (var handler in _resultsInfoHandlers)
        {
            handler.gameObject.SetActive(false);
        }
        // One handler per raider that got a result; extra results have no place to show.
        for (int i = 0; i < handlers.Count && i < loot.Count; i++)
        {
            FillResultsInfo(handlers[i], loot[i], isEndless);
            handlers[i].gameObject.SetActive(true);
            _usedHandlers.Add(handlers[i]);
        }
    }

    private static void FillResultsInfo(ResultsInfoHandler handler, RaiderLootResult result, bool isEndless)
    {
        var items = result.items ?? new List<Item>();

        handler.TokenID = result.tokenId;
        handler.ItemsEarned = items;
        handler.RaiderNameText.text = result.raiderName;
        handler.XPEarnedText.text = $"+{result.experience} XP";
        handler.ItemEarnedText.text = items.Count == 1 ? "1 item earned" : $"{items.Count} items earned";
        // Shown when the chest opens (EnableLootInfo).
        handler.ItemEarnedText.gameObject.SetActive(false);

        var raider = GameManager.PlayerRaiders.LoadedRaiders.FirstOrDefault(loaded => loaded != null && loaded.raiderData.tokenId == result.tokenId);
        if (raider != null)
        {
            // The server spent a run when the raid started: the count shown (and the roster's) is the one it holds now.
            ServiceLocator.Get<BackendService>().DownloadRaiderData(result.tokenId.ToString(), json =>
            {
                var downloaded = new LoadedRaider(JsonConvert.DeserializeObject<RaiderData>(json), raider.guildRaider, LoadedRaider.GetNameForInit());
                GameManager.PlayerRaiders.UpdateRaiderMetaData(downloaded);
                int runs = isEndless ? downloaded.raiderData.endlessRaidsRemaining : downloaded.raiderData.raidsRemaining;
                handler.RunsRemainingText.text = $"Runs remaining: {runs}";
            });
        }

        foreach (Transform child in handler.LootInfoParent.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (var item in items)
        {
            var card = Instantiate(handler.ItemObjectPrefab, handler.LootInfoParent.transform);
            card.SetActive(true);
            card.GetComponent<DungeonLootCard>().SetUp(item);
        }
    }

    /// <summary>
    /// Duels name the winner; choice events list their options under the event text.
    /// </summary>
    private static string GetResultText(InstanceEventGetStateResponse response)
    {
        EventData eventData = response.eventData;
        if (response.eventType == Enums.EEventType.duel_result.ToString() && eventData.winnerData != null)
        {
            return eventData.winnerData.name + " is victorious!";
        }

        if (eventData.choices != null && eventData.choices.Count > 0)
        {
            return eventData.bodyText + "\n" + string.Join("\n", eventData.choices.Select(choice => choice.type?.name));
        }

        return eventData.bodyText;
    }

    private void Continue()
    {
        _continueButton.interactable = false;
        bool instanceCompleted = CurrentResponse.instanceCompleted;

        // On this scene a completed instance only sends the closing action; anything else asks
        // for the next event, whose scene the dungeon manager loads.
        GameManager.Dungeon.GetNextEvent();

        if (instanceCompleted)
        {
            GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.MainMenu);
        }
    }
}
