/*
 * Acts as the persistent singleton that holds the scene-assigned managers, initializes them in a
 * fixed order and exposes them through static properties. When ServicesManager reports all
 * services ready, it switches to the login scene and hides the loading screen. It also drives duel
 * matchmaking: a backend request yields a duel secret, and that secret opens a lobby socket. The
 * lobby is then polled every two seconds until it answers ok, after which the instance state is
 * fetched and passed to the dungeon manager.
 */
using UnityEngine;
using DG.Tweening;
using System;
using TelriVik.Core;
using TelriVik.Data;

namespace TelriVik.GameServices
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField] private ServicesManager _servicesManager;
        [SerializeField] private PlayerRaidersDataManager _playerRaidersDataManager;
        [SerializeField] private DungeonDataManager _dungeonDataManager;
        [SerializeField] private CombatDataManager _combatDataManager;
        [SerializeField] private ScenesTransitionManager _scenesTransitionManager;
        [SerializeField] private StashCurrencyDataManager _stashCurrencyManager;
        [SerializeField] private MusicManager _musicAudioManager;
        [SerializeField] private LogErrorPopupManager _logErrorManager;
        [SerializeField] private TradeManager _tradeManager;
        [SerializeField] private SpriteManager _spriteManager;

        /// <summary>
        /// Set by the first GameManager whose Awake runs; every static accessor below dereferences
        /// it, so they throw if used before that Awake.
        /// </summary>
        private static GameManager _instance;

        public static ServicesManager Services => _instance._servicesManager;
        public static PlayerRaidersDataManager PlayerRaiders => _instance._playerRaidersDataManager;
        public static DungeonDataManager Dungeon => _instance._dungeonDataManager;
        public static CombatDataManager Combat => _instance._combatDataManager;
        public static ScenesTransitionManager ScenesTransition => _instance._scenesTransitionManager;
        public static StashCurrencyDataManager StashCurrency => _instance._stashCurrencyManager;
        public static MusicManager MusicAudioManager => _instance._musicAudioManager;
        public static LogErrorPopupManager LogErrorManager => _instance._logErrorManager;
        public static TradeManager TradeManager => _instance._tradeManager;
        public static SpriteManager SpriteManager => _instance._spriteManager;
        public static GameManager Instance => _instance;

        private void Awake()
        {
            // A second GameManager destroys its own object, so the first instance and its managers
            // are kept.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            // ServicesManager is initialized first; its service startup continues in a coroutine
            // across later frames while the managers below initialize synchronously.
            _servicesManager.InitializeManager();
            _playerRaidersDataManager.InitializeManager();
            _dungeonDataManager.InitializeManager();
            _combatDataManager.InitializeManager();
            _scenesTransitionManager.InitializeManager();
            Application.targetFrameRate = 60;

            _musicAudioManager.InitializeManager();
            _tradeManager.InitializeManager();
            _spriteManager.InitializeManager();

            _servicesManager.OnServicesInitialized += ChangeToLogin;
        }

        private void ChangeToLogin()
        {
            _scenesTransitionManager.ChangeToScene(Enums.ESceneID.Login);
            ServiceLocator.Get<Managers.LoadingScreen>().HideLoadingScreen();
        }

        public void CancelReconnecting()
        {
            // Removes the reconnection keys stored for the active raider. For token id 42 these
            // are secret-42, duel-42, room-42 and dungeon-42. Needs a loaded active raider.
            int currentRaiderID = PlayerRaiders.ActiveRaider.raiderData.tokenId;
            PlayerPrefs.DeleteKey("secret-" + currentRaiderID);
            PlayerPrefs.DeleteKey("duel-" + currentRaiderID);
            PlayerPrefs.DeleteKey("room-" + currentRaiderID);
            PlayerPrefs.DeleteKey("dungeon-" + currentRaiderID);
        }
        
        public void QueryDuel(string raiderTokenId, bool isRanked, Action errorCallback)
        {
            // errorCallback is passed only to the matchmaking request, so the later socket and
            // polling steps do not report through it.
            ServiceLocator.Get<BackendService>().SendMatchmakingRequest(raiderTokenId, isRanked, (duelSecretJson) =>
            {
                // The reply is deserialized into DuelSecret, whose secret, player secret and code
                // are used to open the lobby socket.
                var duelSecret = JsonUtility.FromJson<DuelSecret>(duelSecretJson);
                OpenMatchmakingSocket(duelSecret);
            }, errorCallback);
        }

        private void OpenMatchmakingSocket(DuelSecret duelSecret)
        {
            ServiceLocator.Get<BackendService>().OpenLobbySocket(
                duelSecret.secret,
                duelSecret.playerSecret,
                duelSecret.code,
                CheckServerIfMatched);
        }

        private void CheckServerIfMatched()
        {
            ServiceLocator.Get<BackendService>().SendCustomEventAction("instance:lobby:v1",
                (WebSocketResponse response) =>
                {
                    // Any status other than ok schedules another check in two seconds, with no
                    // limit on retries.
                    if (response.status == "ok")
                        SetDuel();
                    else
                        StartCoroutine(WaitForNextMatchmakerPing());
                });
        }

        private static void SetDuel()
        {
            // StartDuel passes the fetched state response to
            // DungeonDataManager.EvaluateGetStateResponse.
            ServiceLocator.Get<BackendService>().GetState(StartDuel);
        }

        private static void StartDuel(InstanceEventGetStateResponse response)
        {
            Dungeon.EvaluateGetStateResponse(response);
        }

        private System.Collections.IEnumerator WaitForNextMatchmakerPing()
        {
            yield return new WaitForSeconds(2);
            CheckServerIfMatched();
        }
        
        public void CloseSockets(Action callback)
        {
            // When no socket is open, nothing is sent and callback is not invoked.
            if (ServiceLocator.Get<BackendService>().IsSocketOpen())
            {
                ServiceLocator.Get<BackendService>().SendCustomEventAction("instance:lobby-abandon:v1");
                StartCoroutine(DelayedCloseSocket(callback));
            }
        }

        private System.Collections.IEnumerator DelayedCloseSocket(Action callback = null)
        {
            // Waits one second after the abandon event before disconnecting; callback runs only
            // after OnDisconnected.
            yield return Wait.WaitForSeconds(1f);
            
            ServiceLocator.Get<BackendService>().OnDisconnected();
            callback?.Invoke();
        }
    }
}
