/*
 * Drives a dungeon run from backend state responses: it holds the current response, tracks the
 * floor and picks the next scene. SetActiveDungeon starts a run and asks for the next event, while
 * ContinueActiveDungeon resumes by evaluating the given response directly. GetNextEvent either
 * finishes the run or fetches a new state, which EvaluateGetStateResponse routes to the Dungeon,
 * Combat or DungeonCompleted scene. On explore events the tileset is downloaded first, and
 * ReachedEndOfCurrentFloor then advances the floor or, on the last one, plays dialog and asks for
 * the next event.
 */
using System;
using System.Collections;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.UI;
using Sentry;
using Gameplay.Dungeons;
using EnumUtils = Sirenix.Utilities.EnumUtils;
using UnityEngine;
using ScriptableObjects.Gameplay.Dungeons;

namespace TelriVik.GameServices
{
    public class DungeonDataManager : Manager
    {
        public DungeonDialog DialogWriter;
        [SerializeField] private TileSetProcesser _tileSetProcesser;
        [Space]
        [SerializeField] public DungeonTileConfiguration tilesConfiguration;
        [SerializeField] public DungeonTileConfiguration mementoTilesConfiguration;
        [SerializeField] public DungeonTileConfiguration glimmerTilesConfiguration;
        [SerializeField] public DungeonLayoutConfiguration layoutConfiguration;
        
        /// <summary>
        /// Zero-based floor index, reset to 0 when a run starts or resumes; it is compared with
        /// _finalFloor, which only explore events set.
        /// </summary>
        private int _currentFloor;
        private int _finalFloor;
        
        private bool _dungeonCompleted;
        /// <summary>
        /// Cleared just before OnEndOfNpcDialog is raised and set by DungeonEnemyFinishedWalking;
        /// ReachedEndOfFloor waits on it.
        /// </summary>
        private bool _dungeonEnemyFinishedWalking;
        public DynamicDungeonData lastDungeonRun;

        private InstanceEventGetStateResponse _currentResponse;
        private DynamicDungeonData _selectedDungeonData;
        private LoggerService _logger;
        
        public DynamicDungeonData SelectedDungeonData => _selectedDungeonData;
        public TileSetProcesser TileSetProcesser => _tileSetProcesser;
        public int CurrentFloor => _currentFloor;
        public InstanceEventGetStateResponse CurrentResponse => _currentResponse;
        public bool DungeonCompleted => _dungeonCompleted;
        public Enums.EDifficulty LastDifficulty { get; set; }
        
        public Action OnEndOfNpcDialog;
        public Action OnEndOfBeforeEncounterDialog;

        /// <summary>
        /// Example: with finalFloor 2, floors 0 and 1 advance through FinishedFloor, while floor 2
        /// plays the closing dialog and calls GetNextEvent.
        /// </summary>
        public bool IsLastFloor()
        {
            return _currentFloor == _finalFloor;
        }
        
        public override void InitializeManager()
        {
            base.InitializeManager();
            _logger = ServiceLocator.Get<LoggerService>();
            _currentFloor = 0;
            _managerInitialized = true;
        }

        public void SetActiveDungeonConfiguration(DynamicDungeonData dungeonData)
        {
            _selectedDungeonData = dungeonData;
        }
        
        /// <summary>
        /// Starts a new run: it shows the intro loading screen with the response's texts, then asks
        /// the backend for the next event instead of evaluating this response.
        /// </summary>
        public void SetActiveDungeon(InstanceEventGetStateResponse response)
        {
            _currentResponse = response;
            _dungeonCompleted = false;
            ResetCurrentFloor();
            
            ServiceLocator.Get<Managers.LoadingScreen>().SelectLoadingScreen(Enums.ELoadingScreens.Intro);
            ServiceLocator.Get<Managers.LoadingScreen>().SendDungeonInfo(_currentResponse.eventData.titleText,
                _currentResponse.eventData.bodyText,
                _currentResponse.eventData.musicCreditsText);
            ServiceLocator.Get<Managers.LoadingScreen>().ShowLoadingScreen();
            GameManager.MusicAudioManager.SetActualMasterVolumeToSlider();
            GetNextEvent();
        }
        
        /// <summary>
        /// Resumes a run: it clears cached combat actions so they are downloaded again, and routes
        /// the given response at once without a new request.
        /// </summary>
        public void ContinueActiveDungeon(InstanceEventGetStateResponse response)
        {
            _currentResponse = response;
            _dungeonCompleted = false;
            ResetCurrentFloor();
            
            GameManager.Combat.CombatActions.ClearData();
            ServiceLocator.Get<Managers.LoadingScreen>().SelectLoadingScreen(Enums.ELoadingScreens.Basic);
            ServiceLocator.Get<Managers.LoadingScreen>().SendDungeonInfo(_currentResponse.eventData.titleText,
                _currentResponse.eventData.bodyText,
                _currentResponse.eventData.musicCreditsText);
            ServiceLocator.Get<Managers.LoadingScreen>().ShowLoadingScreen();
            
            GameManager.MusicAudioManager.SetActualMasterVolumeToSlider();
            EvaluateGetStateResponse(response);
        }

        /// <summary>
        /// Only swaps in the response and clears the completed flag; the floor, the scene and the
        /// combat data are left as they are.
        /// </summary>
        public void RefreshSocket(InstanceEventGetStateResponse response)
        {
            _currentResponse = response;
            _dungeonCompleted = false;
            GameManager.MusicAudioManager.SetActualMasterVolumeToSlider();
        }
        
        /// <summary>
        /// Shows the intro screen with the current response's texts, then requests the following
        /// event.
        /// </summary>
        private void DungeonTextScreen(InstanceEventGetStateResponse response)
        {
            ServiceLocator.Get<Managers.LoadingScreen>().SelectLoadingScreen(Enums.ELoadingScreens.Intro);
            ServiceLocator.Get<Managers.LoadingScreen>().SendDungeonInfo(_currentResponse.eventData.titleText,
                                                                    _currentResponse.eventData.bodyText,
                                                                    _currentResponse.eventData.musicCreditsText);
            ServiceLocator.Get<Managers.LoadingScreen>().ShowLoadingScreen();
            GetNextEvent();
        }
        
        /// <summary>
        /// Advances the floor without changing the scene, unlike FinishedFloor.
        /// </summary>
        public void NextFloor()
        {
            _currentFloor++;
        }

        public void ResetCurrentFloor()
        {
            _currentFloor = 0;
        }

        public void DungeonEnemyFinishedWalking()
        {
            _dungeonEnemyFinishedWalking = true;
        }

        public void UpdateCurrentResponse(InstanceEventGetStateResponse response)
        {
            _currentResponse = response;
            _currentResponse.UpdateRaiderParticipants();
        }
        
        /// <summary>
        /// When the instance is complete and the DungeonCompleted scene is already active, the end
        /// is reported to the backend; otherwise completion is marked, combat data is cleared and
        /// that scene is loaded. An incomplete instance fetches the state by coroutine and hands it
        /// to EvaluateGetStateResponse.
        /// </summary>
        public void GetNextEvent()
        {
            _logger.LogDetailedInfo("Getting Next Event...", _currentResponse?.ToString(), this);
            if (_currentResponse.instanceCompleted)
            {
                _logger.LogSuccess("Instance completed!", this);
                if (GameManager.ScenesTransition.GetActiveScene() == Enums.ESceneID.DungeonCompleted)
                {
                    ServiceLocator.Get<BackendService>().SendEndOfDungeonEventAction();
                }
                else
                {
                    _dungeonCompleted = true;
                    GameManager.Combat.CombatActions.ClearData();
                    GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.DungeonCompleted);
                }
            }
            else
            {
                //The "ready_for_next_event" packet will let the backend know that the following packet can have new eventData
                ServiceLocator.Get<BackendService>().SendEventAction("ready_for_next_event");
                
                StartCoroutine(ServiceLocator.Get<BackendService>().GetStateAsync(EvaluateGetStateResponse));
            }
        }

        /// <summary>
        /// Routes a state response by eventType; an event type that matches none of the branches
        /// only replaces the stored response.
        /// </summary>
        public void EvaluateGetStateResponse(InstanceEventGetStateResponse response)
        {
            _logger.LogDetailedPacket($"socket response - {response.eventType} .", true, response?.ToString(), this);
            // Read before _currentResponse is overwritten, so a stat_choice event keeps the party
            // from the previous response; with no previous party1, the new response's party1 is
            // used.
            var party1 = _currentResponse?.eventData?.party1 ?? response.eventData.party1;
            _currentResponse = response;
            
            if (string.Equals(_currentResponse.eventType, Enums.EEventType.explore.ToString()))
            {
                // The final floor is only updated here, so IsLastFloor uses the value from the
                // latest explore event.
                _finalFloor = _currentResponse.eventData.finalFloor;
                StartCoroutine(DownloadExploreTiles(response.eventData.tilesetFilename));
                GameManager.MusicAudioManager.DownloadMusic(_currentResponse.eventData.musicURL);
            }
            else if (string.Equals(_currentResponse.eventType, Enums.EEventType.combat.ToString()))
            {
                ServiceLocator.Get<Managers.LoadingScreen>().SelectLoadingScreen(Enums.ELoadingScreens.Basic);
                ServiceLocator.Get<Managers.LoadingScreen>().ShowLoadingScreen("Preparing next combat");
                
                GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Combat);
            }
            else if (string.Equals(_currentResponse.eventType, Enums.EEventType.duel_combat.ToString()))
            {
                // Duels clear the combat actions cache first, while plain combat events keep it.
                GameManager.Combat.CombatActions.ClearData();
                
                ServiceLocator.Get<Managers.LoadingScreen>().SelectLoadingScreen(Enums.ELoadingScreens.Basic);
                ServiceLocator.Get<Managers.LoadingScreen>().ShowLoadingScreen("Preparing next combat");
                
                // The stored response is replaced by the adjusted duel participants before the
                // Combat scene loads.
                _currentResponse = InstanceEventGetStateResponse.GetCorrectDuelEventParticipants(response);
                GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Combat);
            }
            else if (string.Equals(_currentResponse.eventType, Enums.EEventType.stat_choice.ToString()))
            {
                _currentResponse.eventData.party1 = party1;
                GameManager.Combat.CombatActions.ClearData();
                GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.DungeonCompleted);
                GameManager.MusicAudioManager.DownloadMusic(_currentResponse.eventData.musicURL);
            }
            else if(string.Equals(_currentResponse.eventType, Enums.EEventType.loot_result.ToString()))
            {
                GameManager.Combat.CombatActions.ClearData();
                GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.DungeonCompleted);
            }
            else if (string.Equals(_currentResponse.eventType, Enums.EEventType.duel_result.ToString()))
            {
                GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.DungeonCompleted);
            }
            else if (string.Equals(_currentResponse.eventType, Enums.EEventType.text_choice.ToString()))
            {
                GameManager.Combat.CombatActions.ClearData();
                GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.DungeonCompleted);
            }
            else if (string.Equals(_currentResponse.eventType, Enums.EEventType.intro.ToString()))
            {
                // An intro event shows its text and then requests the next event, looping back
                // through GetNextEvent.
                DungeonTextScreen(_currentResponse);
            }
        }
        /// <summary>
        /// The tile configuration depends on SetActiveDungeonConfiguration having been called
        /// first; the coroutine checks once per frame until the tileset is processed, then loads
        /// the Dungeon scene.
        /// </summary>
        private IEnumerator DownloadExploreTiles(string tileSetURL)
        {
            _tileSetProcesser.PrepareNewDungeonTileSet();
            if (_selectedDungeonData.instanceType == Enums.EInstanceType.MEMENTO_MORI.ToString())
            {
               _tileSetProcesser.SetUpTileConfiguration(mementoTilesConfiguration);
            }
            else if (_selectedDungeonData.instanceType == Enums.EInstanceType.GLIMMER_OF_HOPE.ToString())
            {
                _tileSetProcesser.SetUpTileConfiguration(glimmerTilesConfiguration);
            }
            else
            {
                _tileSetProcesser.SetUpTileConfiguration(tilesConfiguration);
            }
            _tileSetProcesser.DownloadAndProcessTileSet(tileSetURL);

            while(!_tileSetProcesser.TileSetProcessed)
            {
                yield return null;
            }

            GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Dungeon);
        }

        public void ReachedEndOfCurrentFloor()
        {
            StartCoroutine(ReachedEndOfFloor());
        }
        
        /// <summary>
        /// On the last floor, a non-empty NPC dialog is written out, OnEndOfNpcDialog is raised,
        /// and the coroutine waits until DungeonEnemyFinishedWalking is called; if nothing calls
        /// it, the coroutine never resumes. Only the first beforeNextSceneDialog line is shown
        /// before the next event is requested.
        /// </summary>
        private IEnumerator ReachedEndOfFloor()
        {
            if (IsLastFloor())
            {
                if (_currentResponse.eventData.npcActorDialog != null && _currentResponse.eventData.npcActorDialog != "")
                {
                    DialogWriter.SetDialog(_currentResponse.eventData.npcActorDialog);
                    yield return new WaitUntil(() => !DialogWriter.Writing);
                    // Cleared after the dialog and before the event is raised, so a call from an
                    // earlier walk cannot satisfy the wait below.
                    _dungeonEnemyFinishedWalking = false;
                    OnEndOfNpcDialog?.Invoke();
                    yield return new WaitUntil(() => _dungeonEnemyFinishedWalking);
                }
                if (_currentResponse.eventData.beforeNextSceneDialog?.Count > 0)
                {
                    DialogWriter.SetDialog(_currentResponse.eventData.beforeNextSceneDialog[0]);
                    yield return new WaitUntil(() => !DialogWriter.Writing);
                }                
                GetNextEvent();
            }
            else
            {
                FinishedFloor();
            }
        }
        
        /// <summary>
        /// Moves to the next floor index and reloads the Dungeon scene for it.
        /// </summary>
        private void FinishedFloor()
        {
            _currentFloor++;
            CreateNewFloor();
        }

        private static void CreateNewFloor()
        {
            GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Dungeon);
        }
    }
}
