/*
 * Builds the dungeon selection list and starts, resumes or abandons dungeon runs and duels through
 * the backend service. Start creates one card for each single-player dungeon and one for each
 * party dungeon from the shared server data, then wires each card's raid button and the heroic
 * toggle. Both lists share one parent and are swapped by activating their cards, and search and
 * sort act only on the list that isDisplayingPartyDungeons selects. Starting a run checks
 * remaining runs or the key count cached by UpdateKeysText, asks the backend for a new raid and
 * opens a socket from the returned secret. Duels and matchmaking open lobby or duel sockets and
 * poll the lobby every two seconds until matched, and a three-minute countdown closes the sockets
 * if no match comes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.UI;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Enums;

namespace TelriVik.Data
{
    public sealed class MissionsManager : PopupManager
    {
        /// <summary>
        /// Instantiated once per dungeon under dungeonParent; its root must carry a DungeonUI,
        /// since Start reads that component straight off each new instance.
        /// </summary>
        public GameObject dungeonCardPrefab;
        [Header("UI")] public Transform dungeonParent;
        public ScrollRect scrollRect;
        public TextMeshProUGUI dungeonKeysText;
        public TextMeshProUGUI endlessKeysText;
        public Button endlessButton;
        /// <summary>
        /// Starts with any buttons assigned in the inspector; Start appends every card's raid
        /// button, single and party, so locking and unlocking reach all cards.
        /// </summary>
        public List<Button> raidsButtons;
        /// <summary>
        /// Single-player card objects in creation order; search, sort and OnDisable hide and show
        /// exactly these while the single list is on display.
        /// </summary>
        private List<GameObject> _singleDungeonObjects = new List<GameObject>();
        /// <summary>
        /// Last sort result for the single list, stored by SetSortByFilter.
        /// </summary>
        private List<DungeonUI> _filteredSingleDungeons = new List<DungeonUI>();

        /// <summary>
        /// Party card objects in creation order, the counterpart of the single list.
        /// </summary>
        private List<GameObject> _partyDungeonObjects = new List<GameObject>();
        /// <summary>
        /// Last sort result for the party list, stored by SetSortByFilter.
        /// </summary>
        private List<DungeonUI> _filteredPartyDungeons = new List<DungeonUI>();
        private LoggerService _logger;
        /// <summary>
        /// Handle of the newest countdown coroutine; each tick replaces it with the next tick's
        /// coroutine so StartMatchmakerCountdown can stop the live one.
        /// </summary>
        private Coroutine _matchmakerCountdown;

        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private GameObject _sortOrderGroupParent;
        [SerializeField] private GameObject toggleGO;
        [SerializeField] private PartyRaidManager partyRaidManager;
        [SerializeField] private GameObject _selectRaiderCanvas;
        [SerializeField] private GameObject _multiRaiderCanvas;

        private static MissionsManager instance;
        /// <summary>
        /// Replaced in Awake by the component found on this GameObject; it does all string
        /// filtering and ordering of cards.
        /// </summary>
        [SerializeField] private IFiltering<DungeonUI, int, int> _filterHandler;
        public Toggle heroic;
        /// <summary>
        /// Dungeon key count cached by UpdateKeysText; CanStartDungeon reads this copy, so it is
        /// only as fresh as the last text refresh.
        /// </summary>
        private int currentKeys;
        public DungeonLootPopup dungeonLootPopup;
        public GameObject reconnectPopupMenu;
        public GameObject adventuresMenu;
        public AutorunPopup dungeonAutorunsPopup;
        /// <summary>
        /// PlayerPrefs key that holds the heroic toggle as 1 or 0.
        /// </summary>
        private const string PrefHeroic = "heroic";
        public BasicMenuScalerManager BasicMenuManager;
        /// <summary>
        /// Picks the card list that search, sort and OnDisable act on; set by the two list buttons.
        /// </summary>
        public bool isDisplayingPartyDungeons;

        /// <summary>
        /// Assigned in Start, not Awake, so it is null until this component's Start has run.
        /// </summary>
        public static MissionsManager Instance
        {
            get { return instance; }
        }

        private void Awake()
        {
            // GetComponent with an interface type returns a component on this object that
            // implements it; ResetAllFilters, search and sort all dereference the result.
            _filterHandler = GetComponent<IFiltering<DungeonUI, int, int>>();
            CreateToggles();
        }


        protected override void Start()
        {
            instance = this;
            _logger = ServiceLocator.Get<LoggerService>();
            ServerSharedData sharedData = ServiceLocator.Get<ServerSharedData>();

            foreach (var dungeonData in sharedData.DungeonsDataDic.Values)
            {
                // Each single dungeon gets its own card, and the lambdas below capture that card.
                var currentDungeon = Instantiate(dungeonCardPrefab, dungeonParent).GetComponent<DungeonUI>();
                _singleDungeonObjects.Add(currentDungeon.gameObject);
                // The buttons lock before the run starts, so a run that cannot start unlocks them.
                currentDungeon.OnRaidButtonPress += DisableAllRaidButtons;
                currentDungeon.OnRaidButtonPress += StartDungeon;
                currentDungeon.transform.SetAsLastSibling();
                raidsButtons.Add(currentDungeon.raidButton);
                currentDungeon.iconNum = dungeonData.imageIndex;
                if (dungeonData.imageURL != null)
                {
                    currentDungeon.url = dungeonData.imageURL;
                }
                currentDungeon.SetDungeonInfo(dungeonData, dungeonLootPopup, dungeonAutorunsPopup, false);
                // One listener is added per card, so a single heroic change calls SetHeroic on
                // every card and pushes the state to the autorun popup once per card.
                heroic.onValueChanged.AddListener(a =>
                {
                    currentDungeon.SetHeroic(heroic.isOn);
                    dungeonAutorunsPopup.SetHeroic(heroic.isOn);
                });

                // When a dungeon was selected earlier, the list scrolls to its card; instanceType
                // is matched ignoring case, and a later match in either loop overrides an earlier
                // one because each SnapTo overwrites the content position.
                if (GameManager.Dungeon.SelectedDungeonData != null && string.Equals(dungeonData.instanceType,
                    GameManager.Dungeon.SelectedDungeonData.instanceType,
                    StringComparison.OrdinalIgnoreCase))
                {
                    SnapTo(currentDungeon.gameObject.GetComponent<RectTransform>());
                }
            }

            // Party cards open the party setup through DisplayMultiRaiderAssets instead of
            // starting a run, and a press on them does not run DisableAllRaidButtons.
            foreach (var dungeonData in sharedData.PartyDungeonsDataDic.Values)
            {
                DungeonUI currentDungeon =
                    Instantiate(dungeonCardPrefab, dungeonParent).GetComponent<DungeonUI>();
                _partyDungeonObjects.Add(currentDungeon.gameObject);
                currentDungeon.OnRaidButtonPress += DisplayMultiRaiderAssets;
                currentDungeon.transform.SetAsLastSibling();
                raidsButtons.Add(currentDungeon.raidButton);
                currentDungeon.iconNum = dungeonData.imageIndex;
                if (dungeonData.imageURL != null)
                {
                    currentDungeon.url = dungeonData.imageURL;
                }

                currentDungeon.SetDungeonInfo(dungeonData, dungeonLootPopup, dungeonAutorunsPopup, true);
                heroic.onValueChanged.AddListener(a =>
                {
                    currentDungeon.SetHeroic(heroic.isOn);
                    // Party cards forward the heroic state to partyRaidManager rather than to the
                    // autorun popup.
                    partyRaidManager.SetHeroic(heroic.isOn);
                });
                if (GameManager.Dungeon.SelectedDungeonData != null && string.Equals(dungeonData.instanceType,
                    GameManager.Dungeon.SelectedDungeonData.instanceType,
                    StringComparison.OrdinalIgnoreCase))
                {
                    SnapTo(currentDungeon.gameObject.GetComponent<RectTransform>());
                }
            }

            UpdateKeysText();
            // The preference listener is added before isOn is restored. The Toggle setter fires
            // onValueChanged only when the restored value differs from the current one, and then
            // it updates every card and rewrites the same preference.
            heroic.onValueChanged.AddListener(a => { SetHeroicPref(); });
            heroic.isOn = PlayerPrefs.GetInt(PrefHeroic, 0) == 1;
            // Ends with the single list shown and every party card hidden.
            OnSingleRaidDungeonsButtonPress();
        }

        private void OnEnable()
        {
            UpdateKeysText();
            // GetComponentsInChildren without includeInactive skips inactive objects, so only the
            // cards that are currently shown refresh their autorun state.
            foreach (var dungeon in dungeonParent.GetComponentsInChildren<DungeonUI>())
            {
                dungeon.UpdateAutorunState();
            }
            
            // These listeners are removed before they are added again, so CloseSockets runs once
            // per close however often the menu was enabled.
            BasicMenuManager.CloseInPanelButton.onClick.RemoveListener(CloseSockets);
            BasicMenuManager.CloseInPanelButton.onClick.AddListener(CloseSockets);
            BasicMenuManager.BlackCloseBackground.onClick.RemoveListener(CloseSockets);
            BasicMenuManager.BlackCloseBackground.onClick.AddListener(CloseSockets);
        }

        private void OnDisable()
        {
            // Leaving resets filters and reactivates all cards of the list on display so none stay
            // hidden by a search; the party list stays on display for the party screen.
            ResetAllFilters();
            List<GameObject> dungeons = isDisplayingPartyDungeons ? _partyDungeonObjects : _singleDungeonObjects;
            for (int i = 0; i < dungeons.Count; i++)
            {
                dungeons[i].SetActive(true);
            }
        }

        private void ResetAllFilters()
        {
            _filterHandler.ResetAllFilters();
            // The WithoutNotify setters clear the search text and the sort toggles without firing
            // their listeners, so a reset does not rerun a search or a sort by itself.
            _searchField.SetTextWithoutNotify("");
            Toggle[] toggles = _sortOrderGroupParent.GetComponentsInChildren<Toggle>();
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].SetIsOnWithoutNotify(false);
            }
        }

        private void CreateToggles()
        {
            // Enum.GetValues returns an array typed to the enum, so the as-cast succeeds. None is
            // skipped, and only keyCost and suggestedLevel get a label, so any other value yields
            // no toggle.
            EDungeonSelectFilter[] SortOrder = Enum.GetValues(typeof(EDungeonSelectFilter)) as EDungeonSelectFilter[];
            for (int i = 0; i < SortOrder.Length; i++)
            {
                if (SortOrder[i] != EDungeonSelectFilter.None)
                {
                    string name = "";
                    switch (SortOrder[i])
                    {
                        case EDungeonSelectFilter.keyCost:
                            name = "Key Cost";
                            break;
                        case EDungeonSelectFilter.suggestedLevel:
                            name = "Suggest Level";
                            break;
                        default:
                            break;
                    }

                    if (name != "")
                    {
                        // The enum's int value is what SetSortByFilter later receives, and every
                        // toggle here joins the parent's ToggleGroup.
                        CreateIndividualToggle(name, (int)SortOrder[i], _sortOrderGroupParent.transform,
                            SetSortByFilter, true);
                    }
                }
            }
        }

        private void CreateIndividualToggle(string name, int val, Transform parent,
            Action<bool, int> listenerCallBack, bool isToggleGroup = false)
        {
            GameObject currentToggle = Instantiate(toggleGO, parent);
            currentToggle.GetComponentInChildren<TextMeshProUGUI>().text = name;
            currentToggle.name = name;
            Toggle toggle = currentToggle.GetComponent<Toggle>();
            // val is captured per toggle: turning the Key Cost toggle on calls
            // SetSortByFilter(true, (int)keyCost), and turning it off passes false.
            currentToggle.GetComponent<Toggle>().onValueChanged
                .AddListener(a => { listenerCallBack(toggle.isOn, val); });
            if (isToggleGroup)
            {
                // In a ToggleGroup, turning one sort toggle on switches the others in the group
                // off.
                toggle.group = parent.GetComponent<ToggleGroup>();
            }
        }

        void SnapTo(RectTransform target)
        {
            // Forces a layout pass so freshly instantiated cards have their final positions before
            // they are measured.
            Canvas.ForceUpdateCanvases();

            // Both points are taken into the scroll view's local space, and their difference is
            // how far the content must move so the target sits where the content origin was. For
            // example, content at y 0 and a target at y -300 give y 300, which moves the content
            // up by 300.
            Vector2 newPos =
                (Vector2)scrollRect.transform.InverseTransformPoint(dungeonParent.position) -
                (Vector2)scrollRect.transform.InverseTransformPoint(target.position);

            // Only vertical scrolling is applied.
            newPos.x = 0;

            dungeonParent.GetComponent<RectTransform>().anchoredPosition = newPos;
        }

        /// <summary>
        /// The dungeon argument is ignored; every raid button is locked.
        /// </summary>
        private void DisableAllRaidButtons(DynamicDungeonData dungeon)
        {
            foreach (var raidButton in raidsButtons)
            {
                raidButton.interactable = false;
            }
        }

        /// <summary>
        /// Restores both locks: enabled, which StartDungeon clears, and interactable, which
        /// DisableAllRaidButtons clears; the endless button is restored as well.
        /// </summary>
        public void EnableAllRaidButtons()
        {
            foreach (var raidButton in raidsButtons)
            {
                raidButton.enabled = true;
                raidButton.interactable = true;
            }

            endlessButton.enabled = true;
            endlessButton.interactable = true;
        }


        /// <summary>
        /// A value of 1 gives the singular; 0, 2 or a negative value gives the plural.
        /// </summary>
        private static string Pluralize(int val, string singular, string plural)
        {
            return val == 1 ? singular : plural;
        }

        private static string Pluralize(int val, string singular)
        {
            // Regular plurals only: Pluralize(2, "Key") returns "Keys".
            return Pluralize(val, singular, singular + "s");
        }

        private void SetHeroicPref()
        {
            PlayerPrefs.SetInt(PrefHeroic, heroic.isOn ? 1 : 0);
        }

        public void UpdateKeysText()
        {
            // A missing stash entry leaves keys at 0.
            GameManager.StashCurrency.Stash.ProductsStash.TryGetValue("GAME_DUNGEON_KEY_0001", out int keys);
            currentKeys = keys;
            string missionWord = Pluralize(GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining, "Mission");
            string runWord = Pluralize(GameManager.PlayerRaiders.ActiveRaider.raiderData.endlessRaidsRemaining, "Run");
            string keyWord = Pluralize(currentKeys, "Key");
            // Both lines show the same key count; the first shows regular missions left and the
            // second shows endless runs left, with the numbers wrapped in rich-text colour and
            // bold tags.
            dungeonKeysText.text =
                $"You have <color=#FFC41F><b>{GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining}</b></color> {missionWord} Left and <color=#FFC41F><b> {currentKeys} </b></color>Dungeon {keyWord}";
            endlessKeysText.text =
                $"You have <color=#FFC41F><b>{GameManager.PlayerRaiders.ActiveRaider.raiderData.endlessRaidsRemaining}</b></color> Endless {runWord} Left and <color=#FFC41F><b> {currentKeys} </b></color>Dungeon {keyWord}";
        }

        public void OpenPopup(LoadedRaider raider)
        {
            // The raider argument is ignored; opening only refreshes the counters from the active
            // raider.
            UpdateKeysText();
        }

        public void CancelReconnecting()
        {
            LoadedRaider currentRaider = GameManager.PlayerRaiders.ActiveRaider;
            // Runs when the backend answers and replaces the raider's ongoing instance with a new,
            // empty one.
            Action<string> ResetOngoingInstance = s => { currentRaider.raiderData.OngoingInstance = new OngoingInstance(); };

            ServiceLocator.Get<BackendService>().AbortReconnect(
                GameManager.PlayerRaiders.ActiveRaider,
                GameManager.PlayerRaiders.ActiveRaider.guildRaider,
                ResetOngoingInstance
            );

            // The saved reconnect keys are deleted at once, without waiting for the abort
            // callback; each key ends in the token id, so every raider keeps a separate set.
            int tokenId = GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId;
            PlayerPrefs.DeleteKey("secret-" + tokenId);
            PlayerPrefs.DeleteKey("duel-" + tokenId);
            PlayerPrefs.DeleteKey("room-" + tokenId);
            PlayerPrefs.DeleteKey("dungeon-" + tokenId);
        }

        public void TryContinueDungeon()
        {
            int tokenId = GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId;

            RaiderData raiderData = GameManager.PlayerRaiders.ActiveRaider.raiderData;
            // A run can resume only when the raider carries an ongoing instance with a non-empty
            // secret.
            if (raiderData.OngoingInstance != null && !string.IsNullOrEmpty(raiderData.OngoingInstance.instanceSecret))
            {
                ContinueRaid(tokenId);
            }
            else
            {
                _logger.LogError("No dungeon to continue.");
                // Otherwise the reconnect keys, including lastOpened, are cleared and the
                // reconnect popup gives way to the adventures menu.
                PlayerPrefs.DeleteKey("secret-" + tokenId);
                PlayerPrefs.DeleteKey("duel-" + tokenId);
                PlayerPrefs.DeleteKey("room-" + tokenId);
                PlayerPrefs.DeleteKey("dungeon-" + tokenId);
                PlayerPrefs.DeleteKey("lastOpened-" + tokenId);
                adventuresMenu.SetActive(true);
                reconnectPopupMenu.SetActive(false);
            }
        }

        private void ContinueRaid(int raider)
        {
            _logger.LogInfo("Secret exists! Continuing Dungeon.");
            string secret = GameManager.PlayerRaiders.ActiveRaider.raiderData.OngoingInstance.instanceSecret;
            // The instance type is turned into its string form so it can be compared with the
            // dictionary keys and the endless type name.
            string dungeonType = GameManager.PlayerRaiders.ActiveRaider.raiderData.OngoingInstance.instanceType.ToString();
            Dictionary<string, DynamicDungeonData> sharedDungeons = ServiceLocator.Get<ServerSharedData>().DungeonsDataDic;

            // The configuration is picked in this order: an empty or endless type uses the endless
            // data, then the single dictionary is tried, then the party dictionary; with no match
            // the active configuration is left as it was.
            if (string.IsNullOrEmpty(dungeonType))
            {
                GameManager.Dungeon.SetActiveDungeonConfiguration(ServiceLocator.Get<ServerSharedData>().endlessDungeonData);
            }
            else if (dungeonType == EInstanceType.ENDLESS_DUNGEON.ToString())
            {
                GameManager.Dungeon.SetActiveDungeonConfiguration(ServiceLocator.Get<ServerSharedData>().endlessDungeonData);
            }
            else if (sharedDungeons.ContainsKey(dungeonType))
            {
                GameManager.Dungeon.SetActiveDungeonConfiguration(sharedDungeons[dungeonType]);
            }
            else
            {
                Dictionary<string, DynamicDungeonData> sharedPartyDungeons = ServiceLocator.Get<ServerSharedData>().PartyDungeonsDataDic;
                if (sharedPartyDungeons.ContainsKey(dungeonType))
                {
                    GameManager.Dungeon.SetActiveDungeonConfiguration(sharedPartyDungeons[dungeonType]);
                }
            }
            
            // Any type whose name contains PVP resumes through the duel socket and returns before
            // the dungeon socket below.
            if (dungeonType.Contains("PVP"))
            {
                OpenDuelSocket(new DuelSecret()
                {
                    secret = GameManager.PlayerRaiders.ActiveRaider.raiderData.OngoingInstance.playerSecret,
                    playerSecret = GameManager.PlayerRaiders.ActiveRaider.raiderData.OngoingInstance.playerSecret
                });
                return;
            }

            // Other dungeons reopen the socket with the stored instance secret, and their state
            // arrives in ContinueDungeon.
            ServiceLocator.Get<BackendService>().OpenSocket(secret, GetStateResumeDungeon, GetStateRefreshDungeon);
        }

        private void ContinuePVP(int raider)
        {
            // Rebuilds the duel credentials from the duel-, secret- and room- PlayerPrefs entries
            // for the given token id; a missing entry reads as an empty string.
            DuelSecret duelSecret = new DuelSecret()
            {
                secret = PlayerPrefs.GetString("duel-" + raider),
                playerSecret = PlayerPrefs.GetString("secret-" + raider),
                code = PlayerPrefs.GetString("room-" + raider),
            };

            OpenDuelSocket(duelSecret);
        }

        public void StartEndlessDungeon()
        {
            // Takes the same run check as any other dungeon, which counts endless runs for the
            // endless type.
            StartDungeon(ServiceLocator.Get<ServerSharedData>().endlessDungeonData);
        }

        public void StartDungeon(DynamicDungeonData dungeonData)
        {
            _logger.LogDetailedInfo("Starting Dungeon:", dungeonData.ToString());

            // The check relies on the key count cached by the last UpdateKeysText call.
            if (CanStartDungeon(dungeonData))
            {
                GameManager.Dungeon.SetActiveDungeonConfiguration(dungeonData);

                foreach (var raidButton in raidsButtons)
                {
                    // Disabled Button components ignore clicks while the request is pending.
                    raidButton.enabled = false;
                }

                EDifficulty selectedDifficulty;

                // Heroic applies only when the toggle is on and the dungeon data has no difficulty
                // of its own; a set difficulty always yields Normal.
                if (heroic.isOn && dungeonData.difficulty == null)
                {
                    selectedDifficulty = EDifficulty.Heroic;
                }
                else
                {
                    selectedDifficulty = EDifficulty.Normal;
                }

                try
                {
                    // OpenDungeonSocket receives the backend's secret JSON. The saved dungeon key
                    // and the last-run fields are written as soon as the call returns, not after
                    // the socket opens.
                    ServiceLocator.Get<BackendService>().NewRaid(GameManager.PlayerRaiders.ActiveRaider, dungeonData,
                        selectedDifficulty, GameManager.PlayerRaiders.ActiveRaider.guildRaider,
                        OpenDungeonSocket);
                    PlayerPrefs.SetString("dungeon-" + GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId,
                        dungeonData.instanceType);
                    GameManager.Dungeon.lastDungeonRun = dungeonData;
                    GameManager.Dungeon.LastDifficulty = selectedDifficulty;
                }
                catch
                {
                    // An exception from the request shows an error popup and turns the Button
                    // components back on.
                    GameManager.LogErrorManager.PopUpError($"Problem starting dungeon.");

                    foreach (var raidButton in raidsButtons)
                    {
                        raidButton.enabled = true;
                    }
                }
            }
            else
            {
                GameManager.LogErrorManager.PopUpError($"You are out of runs.");
                // Restores both enabled and interactable, undoing the lock the card press applied.
                EnableAllRaidButtons();
            }
        }
        
        /// <summary>
        /// Follows StartDungeon, but NewRaid receives every loaded raider as the party, while the
        /// guild raider, the run check and the saved key all use only the active raider.
        /// </summary>
        public void StartPartyRaidDungeon(DynamicDungeonData dungeonData)
        {
            _logger.LogDetailedInfo("Starting Dungeon:", dungeonData.ToString());

            if (CanStartDungeon(dungeonData))
            {
                GameManager.Dungeon.SetActiveDungeonConfiguration(dungeonData);

                foreach (var raidButton in raidsButtons)
                {
                    raidButton.enabled = false;
                }

                EDifficulty selectedDifficulty;

                if (heroic.isOn && dungeonData.difficulty == null)
                {
                    selectedDifficulty = EDifficulty.Heroic;
                }
                else
                {
                    selectedDifficulty = EDifficulty.Normal;
                }

                try
                {
                    ServiceLocator.Get<BackendService>().NewRaid(GameManager.PlayerRaiders.LoadedRaiders.ToArray(),
                        dungeonData, selectedDifficulty, GameManager.PlayerRaiders.ActiveRaider.guildRaider,
                        OpenDungeonSocket);
                    PlayerPrefs.SetString("dungeon-" + GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId,
                        dungeonData.instanceType);
                    GameManager.Dungeon.lastDungeonRun = dungeonData;
                    GameManager.Dungeon.LastDifficulty = selectedDifficulty;
                }
                catch
                {
                    GameManager.LogErrorManager.PopUpError($"Problem starting dungeon.");

                    foreach (var raidButton in raidsButtons)
                    {
                        raidButton.enabled = true;
                    }
                }
            }
            else
            {
                GameManager.LogErrorManager.PopUpError($"You are out of runs.");
            }
        }

        public void CreateDuel(TMP_InputField tokenID)
        {
            string player = GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString();
            // The backend returns a DuelSecret as JSON; its room code is written into the given
            // field so it can be shared, and then the lobby socket opens.
            ServiceLocator.Get<BackendService>().CreateMatch(player, (duelSecretJson =>
            {
                DuelSecret duelSecret = JsonUtility.FromJson<DuelSecret>(duelSecretJson);
                tokenID.text = duelSecret.code;
                OpenMatchmakingSocket(duelSecret);
            }));
        }

        public void JoinDuel(TMP_Text inputTokenID)
        {
            string player = GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString();
            // Zero-width spaces (U+200B) are trimmed from both ends only; an empty result or one
            // containing a hyphen is refused with a log line.
            string roomTokenID = inputTokenID.text.Trim('\u200B');

            if (string.IsNullOrEmpty(roomTokenID) || roomTokenID.Contains("-"))
            {
                ServiceLocator.Get<LoggerService>().LogError("Please enter a Room ID!");
                return;
            }

            ServiceLocator.Get<BackendService>().JoinMatch(player, roomTokenID, duelSecretJson =>
            {
                DuelSecret duelSecret = JsonUtility.FromJson<DuelSecret>(duelSecretJson);
                // The typed room code is copied into the secret before the duel socket opens.
                duelSecret.code = roomTokenID;
                OpenDuelSocket(duelSecret);
            });
        }

        public void QueryDuel(string raiderTokenId, bool isRanked, Action errorCallback)
        {
            // Failures go to errorCallback; on success the lobby socket opens and the lobby is
            // then polled until matched.
            ServiceLocator.Get<BackendService>().
                SendMatchmakingRequest(raiderTokenId, isRanked, 
                    duelSecretJson => {
                        DuelSecret duelSecret = JsonUtility.FromJson<DuelSecret>(duelSecretJson);
                        OpenMatchmakingSocket(duelSecret);
                    },
                    errorCallback);
        }

        public void StartMatchmakerCountdown(TMP_Text text)
        {
            // Any earlier countdown is stopped so only one runs at a time.
            if (_matchmakerCountdown != null) StopCoroutine(_matchmakerCountdown);
            // Counts down from three minutes, and each tick is a new coroutine, as in
            // MatchmakerCountdown.
            _matchmakerCountdown = StartCoroutine(MatchmakerCountdown(System.TimeSpan.FromMinutes(3), text));
        }

        private bool CanStartDungeon(DynamicDungeonData dungeonData)
        {
            // Endless runs draw on endlessRaidsRemaining and all others on raidsRemaining. Keys
            // are a fallback: with 0 runs and 3 keys, a cost of 2 passes and a cost of 5 fails;
            // while any run is left, the key count is not checked.
            int runsRemaining = dungeonData.instanceType == EInstanceType.ENDLESS_DUNGEON.ToString()
                ? GameManager.PlayerRaiders.ActiveRaider.raiderData.endlessRaidsRemaining
                : GameManager.PlayerRaiders.ActiveRaider.raiderData.raidsRemaining;
            return (runsRemaining > 0 || currentKeys >= dungeonData.keysCost);
        }

        private void OpenDuelSocket(DuelSecret duelSecret)
        {
            // SetDuel handles the socket's first callback and GetStateRefreshDungeon its second.
            ServiceLocator.Get<BackendService>().OpenDuelSocket(
                duelSecret.secret,
                duelSecret.playerSecret,
                duelSecret.code,
                SetDuel,
                GetStateRefreshDungeon);
        }

        private void OpenMatchmakingSocket(DuelSecret duelSecret)
        {
            // When the lobby socket calls back, the lobby is polled until the server reports a
            // match.
            ServiceLocator.Get<BackendService>().OpenLobbySocket(
                duelSecret.secret,
                duelSecret.playerSecret,
                duelSecret.code,
                () => CheckServerIfMatched());
        }

        public void OpenDungeonSocket(string secretJson)
        {
            // The secret JSON from NewRaid is parsed here, and SetDungeon then loads the new
            // dungeon state.
            DungeonSecret dungeonSecret = JsonUtility.FromJson<DungeonSecret>(secretJson);
            ServiceLocator.Get<BackendService>().OpenSocket(dungeonSecret.secret, SetDungeon, GetStateRefreshDungeon);
        }

        public void CloseSockets()
        {
            // With no open socket, nothing is sent or closed.
            if (ServiceLocator.Get<BackendService>().IsSocketOpen())
            {
                ServiceLocator.Get<BackendService>().SendCustomEventAction("instance:lobby-abandon:v1");
                // The abandon event gets one second before the disconnect. Invoke finds the method
                // by name, so renaming DelayedCloseSocket stops the disconnect without a compile
                // error.
                Invoke("DelayedCloseSocket", 1f);
            }
        }

        private void DelayedCloseSocket()
        {
            // StopAllCoroutines ends the countdown and any pending lobby ping on this component
            // before disconnecting.
            StopAllCoroutines();
            ServiceLocator.Get<BackendService>().OnDisconnected();
        }

        private void CheckServerIfMatched()
        {
            // Asks the lobby for its status: "ok" moves on to the duel, and anything else retries
            // after two seconds, so polling goes on until a match, a socket close or the
            // countdown's end.
            ServiceLocator.Get<BackendService>().SendCustomEventAction("instance:lobby:v1", response =>
            {
                if (response.status == "ok")
                {
                    SetDuel();
                }
                else
                {
                    StartCoroutine(WaitForNextMatchmakerPing());
                }
            });
        }

        /// <summary>
        /// Passed by ContinueRaid as the resume callback; fetches the instance state and hands it
        /// to ContinueDungeon.
        /// </summary>
        private void GetStateResumeDungeon()
        {
            ServiceLocator.Get<BackendService>().GetState(ContinueDungeon);
        }

        /// <summary>
        /// Passed to every socket as its second callback; fetches state the same way as the resume
        /// path.
        /// </summary>
        private void GetStateRefreshDungeon()
        {
            ServiceLocator.Get<BackendService>().GetState(ContinueDungeon);
        }

        /// <summary>
        /// Fetches the duel state and hands it to StartDuel for evaluation.
        /// </summary>
        private static void SetDuel()
        {
            ServiceLocator.Get<BackendService>().GetState(StartDuel);
        }

        /// <summary>
        /// Fetches the first state of a new run and hands it to LoadDungeon.
        /// </summary>
        private void SetDungeon()
        {
            ServiceLocator.Get<BackendService>().GetState(LoadDungeon);
        }

        /// <summary>
        /// Parses raider JSON into a new LoadedRaider and hands it to UpdateRaider.
        /// </summary>
        private void UpdateRaiderInfo(string x)
        {
            RaiderData raiderData = JsonUtility.FromJson<RaiderData>(x);
            LoadedRaider raider = new LoadedRaider(raiderData, false, null);
            GameManager.PlayerRaiders.UpdateRaider(raider);
        }

        private static void StartDuel(InstanceEventGetStateResponse response)
        {
            GameManager.Dungeon.EvaluateGetStateResponse(response);
        }

        /// <summary>
        /// Each call waits one second, takes one second off, writes the time as minutes and
        /// two-digit seconds, and starts a new coroutine for the next second. From 3:00 the first
        /// tick shows "2 : 59"; at zero the sockets close and a retry message replaces the clock.
        /// </summary>
        private IEnumerator MatchmakerCountdown(System.TimeSpan time, TMP_Text text)
        {
            yield return new WaitForSeconds(1f);
            var newTime = System.TimeSpan.FromSeconds(time.TotalSeconds - 1);
            text.text = string.Format("{0} : {1:D2}", newTime.Minutes, newTime.Seconds);
            if (newTime == System.TimeSpan.Zero)
            {
                CloseSockets();
                text.text = "Please close this pop-up and try again.";
            }
            else
            {
                _matchmakerCountdown = StartCoroutine(MatchmakerCountdown(newTime, text));
            }
        }

        private IEnumerator WaitForNextMatchmakerPing()
        {
            // Two seconds pass between lobby polls.
            yield return new WaitForSeconds(2f);
            CheckServerIfMatched();
        }


        private void LoadDungeon(InstanceEventGetStateResponse response)
        {
            // eventData is read with ?., so a response without it logs null instead of throwing.
            _logger.LogDetailedPacket("socket response - " + response.eventType + " .", true,
                response.eventData?.ToString(), this);
            GameManager.Dungeon.SetActiveDungeon(response);
        }

        private void ContinueDungeon(InstanceEventGetStateResponse response)
        {
            _logger.LogDetailedPacket("socket response - " + response.eventType + " .", true, response.ToString(),
                this);
            GameManager.Dungeon.ContinueActiveDungeon(response);
        }

        /// <summary>
        /// Search hides every card of the list on display, then shows only the cards the filter
        /// handler returns for the string; the other list stays hidden.
        /// </summary>
        public void OnSearchFilter(string s)
        {
            List<GameObject> dungeons = new List<GameObject>();
            List<DungeonUI> matchingDungeons = new List<DungeonUI>();
            
            if (isDisplayingPartyDungeons)
            {
                dungeons = _partyDungeonObjects;
                matchingDungeons = _filteredPartyDungeons;
            }
            else
            {
                dungeons = _singleDungeonObjects;
                matchingDungeons = _filteredSingleDungeons;
            }
            
            List<DungeonUI> dungeonUI = new List<DungeonUI>();
            for (int i = 0; i < dungeons.Count; i++)
            {
                dungeonUI.Add(dungeons[i].GetComponent<DungeonUI>());
                dungeons[i].SetActive(false);
            }

            matchingDungeons = _filterHandler.FilterByString(dungeonUI, s, true);

            for (int i = 0; i < matchingDungeons.Count; i++)
            {
                matchingDungeons[i].gameObject.SetActive(true);
            }
        }

        public void OnPressSortOrderDisplayButton()
        {
            // activeInHierarchy is false while any parent is inactive, so in that case this call
            // turns the panel on.
            _sortOrderGroupParent.SetActive(!_sortOrderGroupParent.activeInHierarchy);
        }

        /// <summary>
        /// Sorting only touches the cards of the list on display; turning a toggle off sorts by None.
        /// </summary>
        public void SetSortByFilter(bool isSet, int filter)
        {
            List<GameObject> dungeons = isDisplayingPartyDungeons ? _partyDungeonObjects : _singleDungeonObjects;
            List<DungeonUI> dungeonUI = new List<DungeonUI>();
            for (int i = 0; i < dungeons.Count; i++)
            {
                dungeonUI.Add(dungeons[i].GetComponent<DungeonUI>());
                dungeons[i].SetActive(false);
            }

            filter = isSet ? filter : (int)EDungeonSelectFilter.None;

            List<DungeonUI> sorted = _filterHandler.OrderByValue(dungeonUI, filter, true);
            if (isDisplayingPartyDungeons) _filteredPartyDungeons = sorted;
            else _filteredSingleDungeons = sorted;

            for (int i = 0; i < sorted.Count; i++)
            {
                // Moving each card to the end in sorted order makes the parent's sibling order,
                // and so the layout, follow the sort.
                sorted[i].transform.SetAsLastSibling();
                sorted[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Clears search and sort, then shows only the party cards.
        /// </summary>
        public void OnMultiRaidDungeonsButtonPress()
        {
            ResetAllFilters();
            isDisplayingPartyDungeons = true;
            
            for (int i = 0; i < _singleDungeonObjects.Count; i++)
            {
                _singleDungeonObjects[i].SetActive(false);
            }

            for (int i = 0; i < _partyDungeonObjects.Count; i++)
            {
                _partyDungeonObjects[i].SetActive(true);
            }
        }

        /// <summary>
        /// Also called at the end of Start, which makes the single list the default.
        /// </summary>
        public void OnSingleRaidDungeonsButtonPress()
        {
            ResetAllFilters();
            isDisplayingPartyDungeons = false;
            
            for (int i = 0; i < _singleDungeonObjects.Count; i++)
            {
                _singleDungeonObjects[i].SetActive(true);
            }

            for (int i = 0; i < _partyDungeonObjects.Count; i++)
            {
                _partyDungeonObjects[i].SetActive(false);
            }
        }
        
        public void DisplayMultiRaiderAssets(DynamicDungeonData dungeonData)
        {
            // Both the GameObject and its Canvas component are switched on.
            _multiRaiderCanvas.SetActive(true);
            _multiRaiderCanvas.GetComponent<Canvas>().enabled = true;
            _selectRaiderCanvas.SetActive(false);
            partyRaidManager.SetPartyDungeonData(dungeonData);
            // Invoking the close button runs all of its listeners, including CloseSockets added in
            // OnEnable, so any open socket is abandoned when the party setup opens.
            BasicMenuManager.CloseInPanelButton.onClick.Invoke();
        }
        
        public void OnMultiRaidBackPress()
        {
            // Goes back to the Adventures menu, hides the party setup and shows the party list
            // again with search and sort cleared.
            BasicMenuManager.OpenMenu("Adventures");
            _selectRaiderCanvas.SetActive(true);
            _multiRaiderCanvas.SetActive(false);
            partyRaidManager.ExitMultiRaid();
            ResetAllFilters();
            OnMultiRaidDungeonsButtonPress();
        }
    }
}
