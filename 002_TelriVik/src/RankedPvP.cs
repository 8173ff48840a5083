/*
 * Drives the ranked PvP screen. On enable it shows the active raider's name, level, first class
 * and ranked stats, fetching reputation from the backend when none is cached. It also wires the
 * menu buttons and downloads the leaderboard to build one row per entry. Each frame it redraws a
 * clock at a fixed UTC−6 offset, and when the minute changes it lets the ranked toggle work only
 * inside four two-hour windows. The queue button starts a coroutine that asks GameManager for a
 * duel and waits for its callback or a timeout. The viewingState field decides which canvas is
 * shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.Data;
using Extensions;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RankedPvP : MonoBehaviour
{
    /// <summary>
    /// Loading is the first member, so it is the default value of viewingState before any switch.
    /// </summary>
    private enum ViewingState
    {
        Loading,
        Leaderboard,
        Battle,
        Reward,
    }
    
    /// <summary>
    /// Starts empty so the first Update always writes the clock and checks the time slots.
    /// </summary>
    private string currentTimeHM = "";
    
    [SerializeField] private TextMeshProUGUI raiderRankText;
    [SerializeField] private TextMeshProUGUI reputationText;
    [SerializeField] private TextMeshProUGUI winRateText;
    [SerializeField] private TextMeshProUGUI lastReputationText;
    [SerializeField] private TextMeshProUGUI battleQueueButtonText;
    
    [SerializeField] private TextMeshProUGUI timeElapsedText;
    [SerializeField] private TextMeshProUGUI raiderName;
    [SerializeField] private TextMeshProUGUI raiderLevelAndClass;
    [SerializeField] private TextMeshProUGUI currentTimeText;
    [SerializeField] private TextMeshProUGUI rankedText;

    [SerializeField] private Button battleQueueButton;
    [SerializeField] private Button battleMenuButton;
    [SerializeField] private Button leaderboardMenuButton;
    [SerializeField] private Button rewardCanvasButton;
    [SerializeField] private Button closeButton;

    [SerializeField] private GameObject loadingCanvas;
    [SerializeField] private GameObject battleCanvas;
    [SerializeField] private GameObject leaderboardCanvas;
    [SerializeField] private GameObject rewardCanvas;
    
    // PvP Settings
    [SerializeField] private Toggle rankedToggle;
    [SerializeField][Range(1,100)] private int totalSearchTime = 90;  // Total amount of time of the queue (in seconds)
    
    [SerializeField] private CharacterSpriteManager raiderSpriteManager; 

    [SerializeField] private GameObject rankingTemplate;  // Basically the leaderboard table row
    [SerializeField] private Transform rankingListTransform;

    /// <summary>
    /// Each inner list holds two entries: index 0 is the window start and index 1 is the end, both
    /// as time of day.
    /// </summary>
    private List<List<TimeSpan>> TimeSpanSlots = new List<List<TimeSpan>>();

    private ViewingState viewingState;
    
    private LoadedRaider currentRaider;
    /// <summary>
    /// Stays 0 until the raider's tokenId is found in the leaderboard, and 0 shows as "Unranked".
    /// </summary>
    private int currentRaiderRanking;
    
    /// <summary>
    /// Set by the duel callback or by the timeout, and read by the AwaitMatch loop.
    /// </summary>
    private bool isQueueFinished;
    private bool isRanked;

    /// <summary>
    /// Builds the ranked windows 00–02, 06–08, 12–14 and 18–20. Awake runs before OnEnable and
    /// Update, so the list is ready for the first clock check.
    /// </summary>
    private void Awake()
    {
        TimeSpan start = new TimeSpan(0, 0, 0);
        TimeSpan end = new TimeSpan(2, 0, 0);
        TimeSpanSlots.Add(new List<TimeSpan>(){start, end});

        start = new TimeSpan(6, 0, 0);
        end = new TimeSpan(8, 0, 0);
        TimeSpanSlots.Add(new List<TimeSpan>(){start, end});

        start = new TimeSpan(12, 0, 0);
        end = new TimeSpan(14, 0, 0);
        TimeSpanSlots.Add(new List<TimeSpan>(){start, end});

        start = new TimeSpan(18, 0, 0);
        end = new TimeSpan(20, 0, 0);
        TimeSpanSlots.Add(new List<TimeSpan>(){start, end});
    }

    private void Start()
    {
        SetCurrentRaiderSprite();
    }

    private void OnEnable()
    {
        currentRaider = GameManager.PlayerRaiders.ActiveRaider;
        
        // Shows only the first class, with its first letter uppercased; with no classes the text
        // reads "Level 5 - No Class".
        raiderLevelAndClass.text = $"Level {currentRaider.raiderData.level} {(currentRaider.raiderData.classes != null && currentRaider.raiderData.classes.Count > 0 
            ? currentRaider.raiderData.classes[0].type.FirstToUpper() : "- No Class")}";

        raiderName.text = currentRaider.raiderData.name;

        // Ranked data is fetched only when the raider has none. The callback stores it on the
        // active raider, so later enables skip the request.
        if (GameManager.PlayerRaiders.ActiveRaider.raiderData.rankedData == null)
            ServiceLocator.Get<BackendService>().GetReputation(GameManager.PlayerRaiders.ActiveRaider, SetRaiderRankingData);
        else
            SetRaiderRankingData();
        
        // On the first enable viewingState is already Loading, so the equality guard makes this
        // call do nothing. On later enables it resets the view from whatever was shown before.
        ToggleRankedCanvas(ViewingState.Loading);

        // Removes the rows built on an earlier enable before UpdateLeaderboardData adds them
        // again.
        DestroyAllPrefabs();
        
        // MenuButtons
        battleQueueButton.onClick.RemoveAllListeners();
        // Clearing every listener first keeps repeated enables from stacking duplicate handlers on
        // the same buttons.
        battleMenuButton.onClick.RemoveAllListeners();
        leaderboardMenuButton.onClick.RemoveAllListeners();
        rewardCanvasButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        battleQueueButton.onClick.AddListener(() => {StartCoroutine(AwaitMatch());});
        battleMenuButton.onClick.AddListener(() => ToggleRankedCanvas(ViewingState.Battle));
        leaderboardMenuButton.onClick.AddListener(() => ToggleRankedCanvas(ViewingState.Leaderboard));
        rewardCanvasButton.onClick.AddListener(() => ToggleRankedCanvas(ViewingState.Reward));
        closeButton.onClick.AddListener(CloseScene);

        // Switching to Battle here means the screen opens on the battle canvas while the
        // leaderboard downloads.
        ToggleRankedCanvas(ViewingState.Battle);

        UpdateLeaderboardData();
    }

    private void Update()
    {
        UpdateCurrentTime();
    }

    private void UpdateCurrentTime()
    {
        // Uses a fixed six-hour offset from UTC, matching the "CST" label written below.
        DateTime CSTNow = DateTime.UtcNow.Add(TimeSpan.FromHours(-6)); 
        string timeHM = CSTNow.ToString("HH:mm");
        
        // The string has minute precision, so the label update and slot check run at most once per
        // minute.
        if (timeHM == currentTimeHM)
            return;
        
        currentTimeHM = timeHM;
        currentTimeText.text = "Current Time (CST):\n" + currentTimeHM;
        
        CheckRankTimeSlot(CSTNow);
    }

    private void CheckRankTimeSlot(DateTime currentTime)
    {
        TimeSpan currentTimeSpan = currentTime.TimeOfDay;
        bool isCurrentTimeSlot = false;
        
        for(int i=0; i < TimeSpanSlots.Count; i++)
        {
            // Both comparisons are strict. A time exactly equal to a window's start or end falls
            // outside it, while 13:30 falls inside 12:00–14:00.
            if (currentTimeSpan > TimeSpanSlots[i][0] && currentTimeSpan < TimeSpanSlots[i][1])
            {
                isCurrentTimeSlot = true;
                break;
            }
        }

        if (isCurrentTimeSlot)
        {
            rankedToggle.interactable = true;
            rankedText.color = new Color(244f / 255f, 187f / 255f, 68f / 255f);
        }
        else
        {
            // Outside a window the toggle is switched off as well as locked, so a ranked choice
            // made earlier cannot carry over.
            rankedToggle.isOn = false;
            rankedToggle.interactable = false;
            rankedText.color = Color.gray;
        }

    }
    
    /// <summary>
    /// Searches for a PvP duel, times out after a set amount of time.
    /// </summary>
    IEnumerator AwaitMatch()
    {
        // The flag is reset on each run, so a callback from an earlier query cannot end the new
        // loop at once.
        isQueueFinished = false;
        float elapsedSeconds = 0f;
        rankedToggle.enabled = false;
        
        // The current label is saved so it can be put back after the search ends.
        string queueButtonLabel = battleQueueButtonText.text;
        battleQueueButtonText.text = "Searching...";
        battleQueueButton.enabled = false;
        
        // The callback only marks the queue finished. The loop below polls that flag once per
        // frame.
        GameManager.Instance.QueryDuel(currentRaider.raiderData.tokenId.ToString(), isRanked, () =>
        {
            isQueueFinished = true;
        });
        
        while (!isQueueFinished)
        {
            elapsedSeconds += Time.deltaTime;

            // The float is cast to int first and then split, so 75.4 seconds shows as "1m: 15s".
            timeElapsedText.text = $"{(int)elapsedSeconds/60}m: {(int)elapsedSeconds%60}s";
            
            // Once more than totalSearchTime seconds pass without the callback, the loop ends
            // anyway.
            if (elapsedSeconds > totalSearchTime)
            {
                // Set it to finished so that it can leave the loop.
                isQueueFinished = true;
            }
            
            yield return null; // waits a frame.
        } 
        
        // Runs after either ending and gives back the toggle, the button and its original label.
        rankedToggle.enabled = true;
        battleQueueButton.enabled = true;
        battleQueueButtonText.text = queueButtonLabel;
    }

    private void UpdateLeaderboardData()
    {
        // AddLeaderboardEntries receives the downloaded JSON. The second callback switches the
        // view to the Loading canvas.
        ServiceLocator.Get<BackendService>().DownloadLeaderboardData(AddLeaderboardEntries, () =>
        {
            ToggleRankedCanvas(ViewingState.Loading);
        });
    }

    private void AddLeaderboardEntries(string leaderboardDataJson)
    {
        // A JSON null gives an empty list, so no rows are built.
        List<RaiderData> leaderboardData = JsonConvert.DeserializeObject<List<RaiderData>>(leaderboardDataJson) ?? new List<RaiderData>();
        
        for (int i = 0; i < leaderboardData.Count; i++)
        {
            string currentRaiderClass = "";
    
            // Get first class
            if (leaderboardData[i].classes != null && leaderboardData[i].classes.Count > 0)
            {
                currentRaiderClass = leaderboardData[i].classes[0].type;
            }
            
            // Each entry makes a new row under rankingListTransform. Its text is set only if the
            // prefab carries a RaiderRanking component.
            RaiderRanking raiderRanking = Instantiate(rankingTemplate, rankingListTransform).GetComponent<RaiderRanking>();
            
            if (raiderRanking)
                raiderRanking.SetRaiderInfoText(leaderboardData[i].name, leaderboardData[i].level,
                    currentRaiderClass, leaderboardData[i].rankedData.reputation, i+1);
            
            
            // When the active raider appears in the list, its position is stored and the stats
            // labels are redrawn to show the rank.
            if (leaderboardData[i].tokenId == currentRaider.raiderData.tokenId)
            {
                currentRaiderRanking = i+1;
                SetRaiderRankingData();
            }
        }
    }

    private void SetRaiderRankingData()
    {
        // The cast to object gives the conditional a common type for the int rank and the
        // "Unranked" string.
        raiderRankText.text = $"Current Rank:  {(currentRaiderRanking > 0 ? (object)currentRaiderRanking : "Unranked")}";
        // N0 adds group separators and drops decimals, so 12345 shows as "12,345" under an en-US
        // culture.
        reputationText.text = $"Reputation:  {currentRaider.raiderData.rankedData.reputation:N0}";
        lastReputationText.text = $"Last Season's Reputation:  {currentRaider.raiderData.rankedData.lastSeason:N0}";
        
        // With zero battles the rate is 0 rather than a division by zero. Seven wins in ten
        // battles gives 0.7, shown as "0.70" by the N format.
        float winRate = currentRaider.raiderData.rankedData.rankedBattleCount == 0 ? 0 : 
            (float)currentRaider.raiderData.rankedData.rankedWins/currentRaider.raiderData.rankedData.rankedBattleCount;
        
        winRateText.text = $"Win Rate: {winRate:N}";        
    }

    /// <summary>
    /// Only the rankedData part of the response is copied onto the active raider, which also caches
    /// it for the next enable.
    /// </summary>
    private void SetRaiderRankingData(string s)
    {
        RaiderData raider = JsonConvert.DeserializeObject<RaiderData>(s);
        GameManager.PlayerRaiders.ActiveRaider.raiderData.rankedData = raider.rankedData;
        SetRaiderRankingData();
    }

    private void SetCurrentRaiderSprite()
    {
        raiderSpriteManager.SetCharacter(currentRaider);
    }

    /// <summary>
    /// The value stored here is passed as the ranked flag to the next duel query.
    /// </summary>
    public void OnRankedToggle(bool isRankedToggle)
    {
        isRanked = isRankedToggle;
        battleQueueButtonText.color = isRanked ? new Color(244f / 255f, 187f / 255f, 68f / 255f) : Color.white; 
    }

    private void ToggleRankedCanvas(ViewingState newViewingState = ViewingState.Loading)
    {
        // The guard skips work when the state is unchanged. A state can be shown again only after
        // switching to another one.
        if (viewingState.Equals(newViewingState))
            return;

        viewingState = newViewingState;
        switch (viewingState)
        {
            case ViewingState.Battle:
                battleCanvas.SetActive(true);
                battleMenuButton.Select();
                
                loadingCanvas.SetActive(false);
                rewardCanvas.SetActive(false);
                leaderboardCanvas.SetActive(false);
                
                // Deselect other buttons
                leaderboardMenuButton.OnDeselect(null);
                rewardCanvasButton.OnDeselect(null);
                break;
            
            case ViewingState.Leaderboard:
                leaderboardCanvas.SetActive(true);
                leaderboardMenuButton.Select();
                
                loadingCanvas.SetActive(false);
                battleCanvas.SetActive(false);
                rewardCanvas.SetActive(false);
                
                // Deselect other buttons
                battleMenuButton.OnDeselect(null);
                rewardCanvasButton.OnDeselect(null);
                break;
            
            case ViewingState.Reward:
                rewardCanvas.SetActive(true);
                rewardCanvasButton.Select();
                
                loadingCanvas.SetActive(false);
                battleCanvas.SetActive(false);
                leaderboardCanvas.SetActive(false);
                
                // Deselect other buttons
                battleMenuButton.OnDeselect(null);
                leaderboardMenuButton.OnDeselect(null);
                break;
            
            // Activates the loading canvas and turns off the battle and leaderboard canvases and
            // their buttons' selection.
            default: // ViewingState.Loading
                loadingCanvas.SetActive(true);
                battleCanvas.SetActive(false);
                battleMenuButton.OnDeselect(null);
                
                leaderboardCanvas.SetActive(false);
                leaderboardMenuButton.OnDeselect(null);
                break;
        }
    }

    private void DestroyAllPrefabs()
    {
        // Destroys every row under the list transform, walking from the last child index down to
        // 0.
        for (int i = rankingListTransform.childCount - 1; i >= 0; i--)
        {
            Destroy(rankingListTransform.GetChild(i).gameObject);
        }
    }

    private void CloseScene()
    {
        // Disabling the component stops Update, and with it the clock and slot checks, while the
        // scene changes.
        enabled = false;
        GameManager.Instance.CancelReconnecting();
        // Also ends a running AwaitMatch coroutine before the main menu scene loads.
        StopAllCoroutines();
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.MainMenu);
    }
}
