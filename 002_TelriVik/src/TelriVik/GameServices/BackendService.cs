/*
 * Wraps the client's HTTP and Socket.IO traffic with the game backend. Public entry methods build
 * escaped query strings or JSON bodies and start Unity coroutines. Those coroutines send
 * UnityWebRequests carrying a Bearer header from the stored session token, then pass the response
 * text to caller callbacks. The session token is set only by DownloadPlayerData, so it must run
 * before any authorized request. One SocketManager field holds the current socket: each
 * Open*Socket method replaces it, attaches shared logging handlers and, for most socket kinds,
 * writes connection values to PlayerPrefs keyed by the active raider's token id. Acknowledgements
 * of event actions set _serverReady, which GetStateAsync waits on and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelriVik.Core;
using BestHTTP.SocketIO3;
using BestHTTP.SocketIO3.Events;
using UnityEngine;
using UnityEngine.Networking;
using Sentry;
using TelriVik;
using Enums;
using Newtonsoft.Json;
using System.Linq;
using TelriVik.GameConstants;
using Managers;
using PlatformSupport.Collections.ObjectModel;
using TelriVik.Data;
using Random = UnityEngine.Random;

namespace TelriVik.GameServices
{
    public class BackendService : GameService
    {
        /// <summary>
        /// Parsed login token. DownloadPlayerData is the only method that assigns it, and nearly
        /// every request builds its Bearer header from _sessionToken.idToken. A request started
        /// before that assignment throws a NullReferenceException when the header is built, before
        /// anything is sent.
        /// </summary>
        private UserToken _sessionToken;
        /// <summary>
        /// Holds the single live Socket.IO manager. Each Open*Socket call overwrites the reference
        /// with a new manager, and OnDisconnected tears down whichever manager it holds at that
        /// moment.
        /// </summary>
        private SocketManager _socketManager;
        /// <summary>
        /// Set to true when the most recent acknowledged event action reported status "ok", and to
        /// false for any other status. GetStateAsync waits for true and then resets it, so each
        /// awaited state fetch uses up one successful acknowledgement.
        /// </summary>
        private bool _serverReady;

        private LoggerService _logger;

        /// <summary>
        /// Re-evaluated on every use, so PlayerPrefs keys follow whichever raider is active when
        /// the call runs. For example, token id 42 gives "secret-42" and "room-42". If the active
        /// raider changes between opening a socket and clearing the instance, the keys written and
        /// the keys deleted belong to different raiders.
        /// </summary>
        private static int ActiveRaiderId => GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId;
        
        /// <summary>
        /// Request body with one public field, which serializes as {"id":n}.
        /// </summary>
        private class IdPayload
        {
            public IdPayload(int newId)
            {
                id = newId;
            }

            public int id;
        }
        
        /// <summary>
        /// JsonConvert writes public fields under their own names, so these field names are the
        /// wire format, and renaming one changes the JSON the server receives. For example, raider
        /// 7 selling indexes "3,9" produces
        /// {"id":7,"itemIds":"3,9","unity_inventory_hash":…,"unity_soldItems_hash":…}.
        /// </summary>
        private class SellPayload
        {
            public SellPayload(
                int raiderId,
                string itemIndexes,
                string inventoryHash,
                string soldItemsHash)
            {
                id = raiderId;
                itemIds = itemIndexes;
                unity_inventory_hash = inventoryHash;
                unity_soldItems_hash = soldItemsHash;
            }

            public int id;
            public string itemIds;
            public string unity_inventory_hash;
            public string unity_soldItems_hash;
        }

        /// <summary>
        /// Registers this instance with the ServiceLocator before resolving the logger, then marks
        /// the service initialized before the base call runs. The BestHTTP global logger is lowered
        /// to Error level, so that library reports only errors; this setting affects all sockets
        /// opened later.
        /// </summary>
        public override void InitializeService()
        {
            ServiceLocator.Register(this);
            _logger = ServiceLocator.Get<LoggerService>();
            _isServiceInitialized = true;
            BestHTTP.HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.Error;
            _logger.LogSuccess("Backend service initialized.", this);
            base.InitializeService();
        }

        /// <summary>
        /// Checks only that a manager exists and exposes a Socket object. It does not ask whether
        /// that socket is connected, and it returns false before the first Open*Socket call.
        /// </summary>
        public bool IsSocketOpen()
        {
            return _socketManager?.Socket != null;
        }

        /// <summary>
        /// Serializes the credentials with JsonUtility, with returnSecureToken set to true, and
        /// starts the Login coroutine. The callback receives the raw response body; onErrorCallback
        /// receives only the UnityWebRequest result kind, not any message text.
        /// </summary>
        public void LoginUser(string email, string password, Action<string> callback, Action<UnityWebRequest.Result> onErrorCallback)
        {
            _logger.LogInfo($"Logging in user {email}.", this);

            UserCredentials newUser = new UserCredentials()
            {
                email = email,
                password = password,
                returnSecureToken = true,
            };

            StartCoroutine(Login(JsonUtility.ToJson(newUser), email, callback, onErrorCallback));
        }

        /// <summary>
        /// Parses the token JSON into _sessionToken and persists its idToken under the
        /// "sessionToken" PlayerPrefs key. It then shows the basic loading screen and fetches the
        /// raider list. The loading screen is not hidden here. LoadData passes null to the callback
        /// on failure, so the callback must handle a null string.
        /// </summary>
        public void DownloadPlayerData(string token, Action<string> callback)
        {
            _logger.LogDetailedInfo("Downloading player data.", token, this);
            
            _sessionToken = JsonUtility.FromJson<UserToken>(token);
            PlayerPrefs.SetString("sessionToken", _sessionToken.idToken);

            ServiceLocator.Get<LoadingScreen>().SelectLoadingScreen(ELoadingScreens.Basic, true);
            ServiceLocator.Get<LoadingScreen>().ShowLoadingScreen("Downloading player data. . .", true);
            StartCoroutine(LoadData(_sessionToken.idToken, callback));
        }

        /// <summary>
        /// The request is authorized with the stored _sessionToken.idToken, so DownloadPlayerData
        /// must have run first.
        /// </summary>
        public void DownloadUserFavoritesData(string token, Action<string> callback)
        {
            _logger.LogDetailedInfo("Downloading user favorites data.", token, this);
            StartCoroutine(LoadUserFavoritesData(_sessionToken.idToken, callback));
        }

        /// <summary>
        /// Also authorized with the stored session token. LoadPlayerGuildData passes null to the
        /// callback on a failed request and writes no error log.
        /// </summary>
        public void DownloadPlayerGuildData(string token, Action<string> callback)
        {
            _logger.LogDetailedInfo("Downloading player guild data.", token, this);
            StartCoroutine(LoadPlayerGuildData(_sessionToken.idToken, callback));
        }

        /// <summary>
        /// Shows the loading screen before the request starts. LoadGuildRaiders invokes the
        /// callback only on success, so on failure the callback is never invoked.
        /// </summary>
        public void DownloadGuildRaidersData(Action<string> callback)
        {
            ServiceLocator.Get<LoadingScreen>().SelectLoadingScreen(ELoadingScreens.Basic, true);
            ServiceLocator.Get<LoadingScreen>().ShowLoadingScreen("Downloading guild raiders data. . .", true);
            StartCoroutine(LoadGuildRaiders(_sessionToken.idToken, callback));
        }

        /// <summary>
        /// Fire-and-forget fetch. On success the callback receives the stash JSON text; on failure
        /// the error is only logged.
        /// </summary>
        public void DownloadStashData(Action<string> callback)
        {
            _logger.LogInfo("Downloading stash data.", this);
            StartCoroutine(LoadStashData(_sessionToken.idToken, callback));
        }

        public void DownloadBalanceData(Action<string> callback)
        {
            _logger.LogInfo("Downloading balance data", this);
            StartCoroutine(LoadBalanceData(_sessionToken.idToken, callback));
        }

        /// <summary>
        /// Requests DungeonsEndpoint. DownloadMultiRaiderDungeonsData follows the same pattern with
        /// MultiRaiderDungeonsEndpoint, and in both cases the callback runs only on success.
        /// </summary>
        public void DownloadDungeonsData(Action<string> callback)
        {
            _logger.LogInfo("Downloading Dungeons data", this);
            StartCoroutine(LoadDungeonsData(_sessionToken.idToken, callback));
        }
        
        public void DownloadMultiRaiderDungeonsData(Action<string> callback)
        {
            _logger.LogInfo("Downloading Dungeons data", this);
            StartCoroutine(LoadMultiRaiderDungeonsData(_sessionToken.idToken, callback));
        }

        /// <summary>
        /// Requests the loot list from DungeonsLootEndpoint; the multi-raider variant below uses
        /// its own endpoint. Neither passes this as the logging context.
        /// </summary>
        public void DownloadDungeonsLootData(Action<string> callback)
        {
            _logger.LogInfo("Downloading dungeons loot data");
            StartCoroutine(LoadDungeonsLootData(_sessionToken.idToken, callback));
        }

        public void DownloadMultiRaiderDungeonsLootData(Action<string> callback)
        {
            _logger.LogInfo("Downloading dungeons loot data");
            StartCoroutine(LoadMultiRaiderDungeonsLootData(_sessionToken.idToken, callback));
        }
        
        /// <summary>
        /// raiderId is appended unescaped after RaiderEndpoint, followed by "&amp;inventory=true",
        /// so it must not contain characters that change the URL.
        /// </summary>
        public void DownloadRaiderData(string raiderId, Action<string> callback)
        {
            _logger.LogInfo($"Downloading Raider data: {raiderId}.", this);
            StartCoroutine(LoadRaiderData(_sessionToken.idToken, raiderId, callback));
        }
        
        public void DownloadForgeItemList(string raiderId, Action<string> callback)
        {
            _logger.LogInfo($"Downloading Raider data: {_sessionToken.idToken}.", this);
            StartCoroutine(LoadForgeItemList(_sessionToken.idToken, raiderId, callback));
        }
        
        /// <summary>
        /// Builds an escaped query string and appends it to ForgeItemOddsEndpoint. For example,
        /// token 7, items 0, 4 and 9 and hash "a+b" give
        /// "id=7&amp;item1=0&amp;item2=4&amp;item3=9&amp;hash=a%2Bb". Escaping the hash stops
        /// characters such as '+', '&amp;' or '/' from being read as query syntax.
        /// LoadForgeItemOdds sends no Authorization header.
        /// </summary>
        public void DownloadForgeItemOdds(LoadedRaider raider, int item1Index, int item2Index,
            int item3Index, string hash,  Action<string> callback)
        {
            _logger.LogInfo($"Downloading Raider data: {_sessionToken.idToken}.", this);

            string data = $"id={Uri.EscapeDataString(raider.raiderData.tokenId.ToString())}&item1={Uri.EscapeDataString(item1Index.ToString())}" +
                          $"&item2={Uri.EscapeDataString(item2Index.ToString())}" +
                          $"&item3={Uri.EscapeDataString(item3Index.ToString())}" +
                          $"&hash={Uri.EscapeDataString(hash)}";
            
            StartCoroutine(LoadForgeItemOdds(data, callback));
        }
        
        /// <summary>
        /// Packs the raider token and the three item indexes into a ForgeSingleItem, together with
        /// the hash, item name and slot. JsonUtility serializes it, and LoadSingleForge POSTs it as
        /// JSON with the Bearer header. Failures are logged and the callback is not invoked.
        /// </summary>
        public void SingleForge(LoadedRaider raider, int item1Index, int item2Index,
            int item3Index, string hash, string item_name, string slot, Action<string> callback)
        {
            _logger.LogInfo($"Single Forge: {_sessionToken.idToken}.", this);

            ForgeSingleItem singleForge = new ForgeSingleItem()
            {
                id = raider.raiderData.tokenId,
                item1 = item1Index,
                item2 = item2Index,
                item3 = item3Index,
                hash = hash,
                item_name = item_name,
                item_slot = slot,
            };
            
            StartCoroutine(LoadSingleForge(JsonUtility.ToJson(singleForge), callback));
        }

        /// <summary>
        /// The id is an int, so appending it unescaped is enough to form the query, for example
        /// "id=7".
        /// </summary>
        public void GetReputation(LoadedRaider raider, Action<string> callBack)
        {
            _logger.LogInfo($"Get Ranked Data: {_sessionToken.idToken}.", this);
            
            string data = $"id={raider.raiderData.tokenId.ToString()}";

            StartCoroutine(GetReputationData(data, callBack));
        }

        /// <summary>
        /// A public coroutine, so the caller must start it. The indices are joined with commas:
        /// [2,5,11] becomes "2,5,11" and an empty list becomes "". On failure errorCallback
        /// receives the response body rather than request.error, which lets server-written messages
        /// reach the caller.
        /// </summary>
        public IEnumerator MassForge(int raiderId, List<int> itemIndices, string inventoryHash, string selectedItemsHash, string item_name, string slot, 
                                    string risk_limit, string level_cutoff, bool common, bool uncommon, bool rare, bool epic, Action<string> callback, Action<string> errorCallback)
        {
            string serializedIndices = string.Join(",", itemIndices);

            string assetUrl = AssetsConstants.MassForgeEndpoint;

            var payload = JsonConvert.SerializeObject(new MassForgeItems(raiderId, serializedIndices, inventoryHash,
                selectedItemsHash, item_name, slot, risk_limit, level_cutoff, common, uncommon, rare, epic));
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(payload);

            // Put with a byte[] attaches a raw upload handler and a buffer download handler.
            // Switching the method to POST afterwards keeps the JSON body unchanged; a form-based
            // Post helper would re-encode the data.
            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Item sold!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Fire-and-forget with no callback. UpdateData reports a failure through a pop-up error
        /// and a log entry.
        /// </summary>
        public void UpdateRaiderData(string tokenID, string raiderData)
        {
            _logger.LogInfo($"Updating Raider data: {tokenID}.", this);
            StartCoroutine(UpdateData(tokenID, raiderData));
        }

        public void PurchaseStashItem(string stashItem, Action<string> callback)
        {
            StartCoroutine(PurchaseItem(stashItem, callback));
        }

        /// <summary>
        /// For a guild raider, a not-allowed message is shown and the method returns without
        /// sending a request and without invoking either callback.
        /// </summary>
        public void UseScrollOfKnowledge(int raiderId, string resetStats, string resetClasses, Action callback, Action<string> errorCallback)
        {
            if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
            {
                GameManager.LogErrorManager.NotAllowedGuildMessage();
                return;
            }
            StartCoroutine(UseScroll(raiderId, resetStats, resetClasses, callback, errorCallback));
        }

        public void UpdateRaiderClass(string raiderId, string classes, Action callback)
        {
            StartCoroutine(UpdateRaiderClasses(raiderId, classes, callback));
        }

        public void UpdateRaiderFavorite(string raiderId, Action callback)
        {
            StartCoroutine(SetAsFavoriteRaider(raiderId, callback));
        }

        /// <summary>
        /// UnityEngine.Random.Range(int, int) excludes its upper bound, so each of the 10
        /// characters is a digit from 0 to 9, for example "0472918356". Leading zeros survive
        /// because the result is a string. It draws from Unity's shared random state.
        /// </summary>
        public static string MakeNewSeed() =>
            string.Join("", Enumerable.Range(0, 10).Select(_ => Random.Range(0, 10).ToString()));

        /// <summary>
        /// Every value is escaped before it is appended to AssetsConstants.Raid. For example, token
        /// 7, difficulty Normal, title "Deep Hall" and guildUserAction false give
        /// "id=7&amp;…&amp;difficulty=NORMAL&amp;instanceTitle=Deep%20Hall&amp;clientSeed=…&amp;guildUserAction=false".
        /// The difficulty is the enum member name in upper case, and the boolean is lower-cased to
        /// "true" or "false".
        /// </summary>
        public void NewRaid(LoadedRaider raider, DynamicDungeonData dungeon, 
                                                    EDifficulty difficulty, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogInfo($"Generating new Raid for {raider.raiderData.id}.", this);

            string data = $"id={Uri.EscapeDataString(raider.raiderData.tokenId.ToString())}" +
                          $"&instanceType={Uri.EscapeDataString(dungeon.instanceType)}&difficulty={Uri.EscapeDataString(difficulty.ToString().ToUpper())}" +
                          $"&instanceTitle={Uri.EscapeDataString(dungeon.title)}" +
                          $"&clientSeed={Uri.EscapeDataString(MakeNewSeed())}" +
                          $"&guildUserAction={Uri.EscapeDataString(guildUserAction.ToString().ToLower())}";

            StartCoroutine(GetRaid(data, guildUserAction, callback, errorCallback));
        }
        
        /// <summary>
        /// Expects at least three raiders and sends only indexes 0 to 2; an array with fewer than
        /// three throws IndexOutOfRangeException. Extra raiders are logged but not included in the
        /// request.
        /// </summary>
        public void NewRaid(LoadedRaider[] raiders, DynamicDungeonData dungeon, 
                                                            EDifficulty difficulty, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            for (int i = 0; i < raiders.Length; i++)
            {
                _logger.LogInfo($"Generating new Multi-Raid for {raiders[i].raiderData.id}.", this);
            }

            // The query-style string is wrapped in literal double quotes so that the replacements
            // below can turn it into a flat JSON object.
            string data =
                $"\"id1={Uri.EscapeDataString(raiders[0].raiderData.tokenId.ToString())}" +
                $"&id2={Uri.EscapeDataString(raiders[1].raiderData.tokenId.ToString())}" +
                $"&id3={Uri.EscapeDataString(raiders[2].raiderData.tokenId.ToString())}" +
                $"&instanceType={Uri.EscapeDataString(dungeon.instanceType)}&difficulty={Uri.EscapeDataString(difficulty.ToString().ToUpper())}" +
                $"&instanceTitle={Uri.EscapeDataString(dungeon.title)}" +
                $"&clientSeed={Uri.EscapeDataString(MakeNewSeed())}" +
                $"&guildUserAction={Uri.EscapeDataString(guildUserAction.ToString().ToLower())}\"";

            // Trace: "\"id1=5&id2=6\"" first becomes "\"id1\":\"5&id2\":\"6\"", and after the '&'
            // replacement becomes "\"id1\":\"5\",\"id2\":\"6\"". EscapeDataString has already
            // percent-encoded every '=', '&' and '"' inside the values, so only the separators are
            // rewritten.
            data = data.Replace("=", "\":\"");
            data = data.Replace("&", "\",\"");
            // Adding the braces completes the object, for example {"id1":"5","id2":"6",…}.
            // GetMultiRaid POSTs this string as the JSON body.
            data = "{" + data + "}";
            
            StartCoroutine(GetMultiRaid(data, guildUserAction, callback, errorCallback));
        }

        /// <summary>
        /// Sends only the escaped raider token id. A 403 on a guild action shows the not-allowed
        /// pop-up instead of logging an error, and errorCallback runs for every failure.
        /// </summary>
        public void AbortReconnect(LoadedRaider raider, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogInfo($"Aborting reconnect for {raider.raiderData.id}.", this);

            string data = $"id={Uri.EscapeDataString(raider.raiderData.tokenId.ToString())}";

            StartCoroutine(AbortReconnectRequest(data, guildUserAction, callback, errorCallback));
        }

        /// <summary>
        /// The token id arrives as a string and is escaped, and a fresh client seed is added.
        /// GetCreateMatch only logs a failure and never invokes the callback in that case.
        /// </summary>
        public void CreateMatch(string raiderTokenID, Action<string> callback)
        {
            string data = $"id={Uri.EscapeDataString(raiderTokenID)}" +
                          $"&clientSeed={Uri.EscapeDataString(MakeNewSeed())}";

            StartCoroutine(GetCreateMatch(data, callback));
        }
        
        /// <summary>
        /// The match code is escaped, so codes containing reserved characters still reach the
        /// server intact. Failures are logged only.
        /// </summary>
        public void JoinMatch(string raiderTokenID, string code, Action<string> callback)
        {
            string data = $"id={Uri.EscapeDataString(raiderTokenID)}" +
                          $"&code={Uri.EscapeDataString(code)}";

            StartCoroutine(GetJoinMatch(data, callback));
        }

        // duel socket is given a separate player secret
        public void OpenDuelSocket(string secret, string playerSecret, string code, Action callback, Action refreshCallback)
        {
            // Opens a Socket.IO connection that carries secret, playerSecret and code as query
            // parameters, with a 5-second timeout. The same three values and a timestamp are
            // written under the active raider's keys. OnServerReady later reads them back to tag
            // Sentry events.
            _logger.LogInfo("=============================", this);
            _logger.LogInfo($"Opening DUEL socket with secret: {secret}, playerSecret: {playerSecret}, code:{code}.", this);
            
            var socketOptions = new SocketOptions();
            socketOptions.Timeout = TimeSpan.FromSeconds(5);
            socketOptions.AdditionalQueryParams = new ObservableDictionary<string, string>();
            socketOptions.AdditionalQueryParams.Add("secret", secret);
            socketOptions.AdditionalQueryParams.Add("playerSecret", playerSecret);
            socketOptions.AdditionalQueryParams.Add("code", code);
            
            PlayerPrefs.SetString($"secret-{ActiveRaiderId}", playerSecret);
            PlayerPrefs.SetString($"duel-{ActiveRaiderId}", secret);
            PlayerPrefs.SetString($"room-{ActiveRaiderId}", code);
            // DateTime.ToBinary packs Kind and ticks into one long, so DateTime.FromBinary can
            // recover the local time exactly from the stored string.
            PlayerPrefs.SetString($"lastOpened-{ActiveRaiderId}", DateTime.Now.ToBinary().ToString());

            Debug.Log("secret: " + PlayerPrefs.GetString($"secret-{ActiveRaiderId}"));
            Debug.Log("duel: " + PlayerPrefs.GetString($"duel-{ActiveRaiderId}"));
            Debug.Log("room: " + PlayerPrefs.GetString($"room-{ActiveRaiderId}"));

            // Replaces the field's current manager with a new one. SocketLogListeners must run
            // after this assignment because it attaches handlers to the new manager's Socket.
            _socketManager = new SocketManager(new Uri(AssetsConstants.DungeonHost), socketOptions);
            SocketLogListeners();
            // Registered with On, so the callback runs on every server:ready event. OpenSocket
            // uses Once, so its callback runs only on the first.
            _socketManager.Socket.On("server:ready", callback);
            _socketManager.Socket.On(SocketIOEventTypes.Error,()=>StartCoroutine(RestartSocketAfterDuration(TimeSpan.FromSeconds(1), ()=>OpenSocket(secret, refreshCallback, refreshCallback))));
        }
        
        /// <summary>
        /// Lobby variant with a 30-minute timeout instead of 5 seconds. It listens for
        /// "server:lobby" and registers no error-driven restart, so a socket error here is only
        /// logged by SocketLogListeners.
        /// </summary>
        public void OpenLobbySocket(string secret, string playerSecret, string code, Action callback)
        {
            _logger.LogInfo("=============================", this);
            _logger.LogInfo($"Opening LOBBY socket with secret: {secret}, playerSecret: {playerSecret}, code:{code}.", this);
            
            var socketOptions = new SocketOptions();
            socketOptions.Timeout = TimeSpan.FromMinutes(30);
            socketOptions.AdditionalQueryParams = new ObservableDictionary<string, string>();
            socketOptions.AdditionalQueryParams.Add("secret", playerSecret);
            socketOptions.AdditionalQueryParams.Add("playerSecret", secret);
            socketOptions.AdditionalQueryParams.Add("code", code);
            
            PlayerPrefs.SetString($"secret-{ActiveRaiderId}", playerSecret);
            PlayerPrefs.SetString($"duel-{ActiveRaiderId}", secret);
            PlayerPrefs.SetString($"room-{ActiveRaiderId}", code);
            PlayerPrefs.SetString($"lastOpened-{ActiveRaiderId}", DateTime.Now.ToBinary().ToString());

            Debug.Log("secret: " + PlayerPrefs.GetString($"secret-{ActiveRaiderId}"));
            Debug.Log("duel: " + PlayerPrefs.GetString($"duel-{ActiveRaiderId}"));
            Debug.Log("room: " + PlayerPrefs.GetString($"room-{ActiveRaiderId}"));

            _socketManager = new SocketManager(new Uri(AssetsConstants.DungeonHost), socketOptions);
            SocketLogListeners();
            _socketManager.Socket.On("server:lobby", callback);
        }
        
        /// <summary>
        /// Opens a dungeon socket using a single secret and stores only the secret and a timestamp
        /// for the active raider. No duel or room keys are written, so OnServerReady tags whatever
        /// values those keys already hold.
        /// </summary>
        public void OpenSocket(string secret, Action callback, Action refreshCallback)
        {
            _logger.LogInfo("=============================", this);
            _logger.LogInfo($"Opening DUNGEON socket with {secret}. At {AssetsConstants.DungeonHost}", this);
            
            var socketOptions = new SocketOptions();
            socketOptions.Timeout = TimeSpan.FromSeconds(5);
            socketOptions.AdditionalQueryParams = new ObservableDictionary<string, string>();
            socketOptions.AdditionalQueryParams.Add("secret", secret);
            
            PlayerPrefs.SetString($"secret-{ActiveRaiderId}", secret);
            PlayerPrefs.SetString($"lastOpened-{ActiveRaiderId}", DateTime.Now.ToBinary().ToString());

            _socketManager = new SocketManager(new Uri(AssetsConstants.DungeonHost), socketOptions);
            SocketLogListeners();
            _socketManager.Socket.Once("server:ready", callback);
            // A socket error waits one second, tears down the connection and calls OpenSocket
            // again with the same secret. The new call passes refreshCallback as both its ready
            // and refresh callbacks, so after any restart the original ready callback never runs
            // again.
            _socketManager.Socket.On(SocketIOEventTypes.Error,()=>StartCoroutine(RestartSocketAfterDuration(TimeSpan.FromSeconds(1), ()=>OpenSocket(secret, refreshCallback, refreshCallback))));
        }
        
        /// <summary>
        /// Sends the combined value as a single "secrets" query parameter and writes nothing to
        /// PlayerPrefs. An error reopens the socket with identical arguments, so the callback stays
        /// the same across restarts.
        /// </summary>
        public void OpenAutoDungeonSocket(string secrets, Action callback)
        {
            _logger.LogInfo("=============================", this);
            _logger.LogInfo($"Opening Autorun socket with {secrets}. At {AssetsConstants.DungeonHost}", this);
            
            var socketOptions = new SocketOptions();
            socketOptions.Timeout = TimeSpan.FromSeconds(5);
            socketOptions.AdditionalQueryParams = new ObservableDictionary<string, string>();
            socketOptions.AdditionalQueryParams.Add("secrets", secrets);

            _socketManager = new SocketManager(new Uri(AssetsConstants.DungeonHost), socketOptions);
            SocketLogListeners();
            _socketManager.Socket.On("auto-run:ready", callback);
            _socketManager.Socket.On(SocketIOEventTypes.Error,()=>StartCoroutine(RestartSocketAfterDuration(TimeSpan.FromSeconds(1), ()=>OpenAutoDungeonSocket(secrets, callback))));
        }

        /// <summary>
        /// Attaches the shared logging handlers to the current manager's Socket. Both server:ready
        /// and the two failure events use Once, so they fire at most once per manager. Error ends
        /// up with two subscribers: OnError logs, and the restart handler added by OpenSocket or
        /// OpenAutoDungeonSocket reconnects.
        /// </summary>
        private void SocketLogListeners()
        {
            _socketManager.Socket.On<ConnectResponse>(SocketIOEventTypes.Connect, OnConnected);
            _socketManager.Socket.Once("server:ready", OnServerReady);
            _socketManager.Socket.On<Error>(SocketIOEventTypes.Error, OnError);
            _socketManager.Socket.On(SocketIOEventTypes.Disconnect, OnDisconnected);
            _socketManager.Socket.Once("server:startup-failed", OnStartupFailed);
            _socketManager.Socket.Once("server:expired-secret", OnExpiredSecret);
        }

        private void OnStartupFailed()
        {
            _logger.LogPacket("socket - 42[\"server:startup-failed\"]", true, this);
        }
        
        private void OnExpiredSecret()
        {
            _logger.LogPacket("socket - 42[\"server:expired-secret\"]", true, this);
        }

        /// <summary>
        /// Tags the Sentry scope with the stored secret, duel and room values and with the selected
        /// dungeon's instanceType. Later error reports then carry the connection they came from. A
        /// key that was never written reads back as PlayerPrefs' default empty string.
        /// </summary>
        private void OnServerReady()
        {
            _logger.LogPacket("socket - 40[\"server:ready\"]", true, this);

            SentrySdk.ConfigureScope(scope =>
            {
                scope.SetTag("secret", PlayerPrefs.GetString($"secret-{ActiveRaiderId}"));
                scope.SetTag("duel", PlayerPrefs.GetString($"duel-{ActiveRaiderId}"));
                scope.SetTag("room", PlayerPrefs.GetString($"room-{ActiveRaiderId}"));
                scope.SetTag("dungeon", GameManager.Dungeon.SelectedDungeonData.instanceType);
            });
        }

        /// <summary>
        /// Logs the session id from the connect response.
        /// </summary>
        private void OnConnected(ConnectResponse resp)
        {
            _logger.LogPacket("socket - Connected : 0" + resp.sid, true, this);
        }

        /// <summary>
        /// Emits a bare event name with no arguments and no acknowledgement, so the caller receives
        /// no result.
        /// </summary>
        public void SendCustomEventAction(string actionType)
        {
            _logger.LogPacket($"socket emit action(NO ACK)-  [\"{actionType}\"].", false, this);
            _socketManager.Socket.Emit(actionType);
        }

        /// <summary>
        /// Like the overload above, but the server's acknowledgement is parsed as a
        /// WebSocketResponse and passed to the action.
        /// </summary>
        public void SendCustomEventAction(string actionType, Action<WebSocketResponse> action)
        {
            _logger.LogPacket($"socket emit action -  [\"{actionType}\"].", false, this);
            _socketManager.Socket.ExpectAcknowledgement<WebSocketResponse>(action)
                .Emit(actionType);
        }

        /// <summary>
        /// Emits "instance:event:action:v1" with the action name and optional args. The
        /// acknowledgement first updates _serverReady through OnSendEventActionResponse, and only
        /// then is NotOkCallback checked. This order means the callback reacts to this
        /// acknowledgement's status: it runs only when a callback was supplied and the status was
        /// not "ok".
        /// </summary>
        public void SendEventAction(string actionType = "ready_for_next_event", UserAction args = null, Action NotOkCallback = null)
        {
            _logger.LogDetailedPacket($"socket emit action -  [\"{actionType}\"].", false, args != null ? args.ToString() : null, this);
            _socketManager.Socket.ExpectAcknowledgement<WebSocketResponse>((r) =>
                {
                    OnSendEventActionResponse(r);
                    if (NotOkCallback != null && !_serverReady)
                    {
                        NotOkCallback();
                    }
                })
                .Emit("instance:event:action:v1", actionType, args);
        }

        /// <summary>
        /// Sends the final ready_for_next_event action with null args. Its acknowledgement clears
        /// the stored instance keys and closes the socket.
        /// </summary>
        public void SendEndOfDungeonEventAction()
        {
            _logger.LogPacket($"socket emit - [\"instance:event:action:v1\", \"ready_for_next_event\"]", false, this);
            _socketManager.Socket.ExpectAcknowledgement<WebSocketResponse>(OnSendClosingEventActionResponse)
                .Emit("instance:event:action:v1", "ready_for_next_event", null);
        }

        /// <summary>
        /// Emits the get-state request immediately, using the secret stored for the active raider.
        /// Unlike GetStateAsync, it does not wait for _serverReady and does not change it.
        /// </summary>
        public void GetState(Action<InstanceEventGetStateResponse> GetStateResponse)
        {
            _logger.LogPacket($"socket emit - [\"instance:event:get-state:v1\"], [\"{PlayerPrefs.GetString($"secret-{ActiveRaiderId}")}\"].", false, this);
            _socketManager.Socket.ExpectAcknowledgement<InstanceEventGetStateResponse>(GetStateResponse)
                .Emit("instance:event:get-state:v1", PlayerPrefs.GetString($"secret-{ActiveRaiderId}"));
        }

        /// <summary>
        /// WaitUntil checks the flag once per frame. If no "ok" acknowledgement ever arrives, the
        /// coroutine waits until it is stopped. Resetting the flag after the emit means the next
        /// call waits for a new successful action.
        /// </summary>
        public IEnumerator GetStateAsync(Action<InstanceEventGetStateResponse> GetStateResponse)
        {
            yield return new WaitUntil(()=>_serverReady);
            _logger.LogPacket($"awaited socket emit - [\"instance:event:get-state:v1\"], [\"{PlayerPrefs.GetString($"secret-{ActiveRaiderId}")}\"].", false, this);
            _socketManager.Socket.ExpectAcknowledgement<InstanceEventGetStateResponse>(GetStateResponse)
                .Emit("instance:event:get-state:v1", PlayerPrefs.GetString($"secret-{ActiveRaiderId}"));
            _serverReady = false;
        }

        /// <summary>
        /// Sends the value stored under "autoruns-{id}"; this class never writes that key, so it
        /// must be set before this call. The typed acknowledgement is passed straight to
        /// GetStateResponse.
        /// </summary>
        public void GetAutoDungeonState(Action<Server.AutoRunGetStateResponse> GetStateResponse)
        {
            _logger.LogPacket(
                $"socket emit - [\"auto-run:get-state:v1\"], [\"{PlayerPrefs.GetString($"autoruns-{ActiveRaiderId}")}\"].", false, this);
            _socketManager.Socket.ExpectAcknowledgement<Server.AutoRunGetStateResponse>(GetStateResponse)
                .Emit("auto-run:get-state:v1", PlayerPrefs.GetString($"autoruns-{ActiveRaiderId}"));
        }

        /// <summary>
        /// The log line shows the first data element, or "no data" when the list is empty or
        /// absent. The comparison with "ok" is exact and case-sensitive, so any other status,
        /// including "OK", clears _serverReady.
        /// </summary>
        private void OnSendEventActionResponse(WebSocketResponse response)
        {
            _logger.LogDetailedPacket(
                $"socket response -  {response?.status}",
                true, response?.data?.Count > 0 ? response?.data?[0] : "no data", this);
            if (response.status == "ok")
            {
                _serverReady = true;
            }
            else
            {
                _serverReady = false;
            }
        }
        
        /// <summary>
        /// Logs the status only and leaves _serverReady unchanged.
        /// </summary>
        private void OnSendEventActionResponseWithoutGetStateAsync(WebSocketResponse response)
        {
            _logger.LogPacket($"socket response - \"{response.status}\".", true, this);
        }

        /// <summary>
        /// Deletes every per-raider key for the currently active raider, including "dungeon-",
        /// whichever open method wrote them, and then closes the socket. A later reconnect
        /// therefore finds no stored secret, duel, room or timestamp.
        /// </summary>
        private void OnSendClosingEventActionResponse(WebSocketResponse response)
        {
            _logger.LogPacket($"socket response - \"{response.status}\".", true, this);

            PlayerPrefs.DeleteKey($"secret-{ActiveRaiderId}");
            PlayerPrefs.DeleteKey($"duel-{ActiveRaiderId}");
            PlayerPrefs.DeleteKey($"dungeon-{ActiveRaiderId}");
            PlayerPrefs.DeleteKey($"room-{ActiveRaiderId}");
            PlayerPrefs.DeleteKey($"lastOpened-{ActiveRaiderId}");

            _logger.LogSuccess($"Instance cleared.", this);
            
            OnDisconnected();
        }

        private void OnError(Error error)
        {
            _logger.LogError($"Socket Error: {error.message}.", this);
        }

        /// <summary>
        /// Public teardown that requires _socketManager to be non-null; calling it before any
        /// socket was opened throws. Turning handlers off first detaches every subscription on this
        /// socket, including this method's own Disconnect handler and the error-restart handlers,
        /// before Disconnect and Close run.
        /// </summary>
        public void OnDisconnected()
        {
            _socketManager.Socket.Off();
            _socketManager.Socket.Disconnect();
            _socketManager.Close();
            _logger.LogSuccess($"Socket Disconnected.", this);
            _logger.LogSuccess($"===================.", this);
        }

        /// <summary>
        /// Posts the raw credential JSON without a Bearer header, since no token exists yet. On
        /// failure onErrorCallback runs before the log call. On success the Sentry scope user is
        /// set to the email so later reports identify the account.
        /// </summary>
        private IEnumerator Login(string credentials, string email, Action<string> callback, Action<UnityWebRequest.Result> onErrorCallback)
        {
            _logger.LogAsyncInfo($"POST: Start login... {email}", this);

            using (UnityWebRequest request = new UnityWebRequest(AssetsConstants.AuthEndpoint, "POST"))
            {
                var data = new System.Text.UTF8Encoding().GetBytes(credentials);
                request.uploadHandler = new UploadHandlerRaw(data);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    onErrorCallback(request.result);
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Login success!", request.downloadHandler.text, this);
                    SentrySdk.ConfigureScope(scope =>
                    {
                        scope.User = new SentryUser { Email = email };
                    });
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// The only loader here, besides LoadPlayerGuildData, that reports failure to its caller,
        /// which it does by passing null to the callback.
        /// </summary>
        private IEnumerator LoadData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.RaidersEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    callback(null);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("LoadData success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Failures are logged and the callback is not invoked, so callers receive no signal on
        /// error.
        /// </summary>
        private IEnumerator LoadUserFavoritesData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.GetFavoriteEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("LoadUserFavoritesData success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Requests GuildRaidersEndpoint, the same endpoint as LoadGuildRaiders. It differs only in
        /// its failure path: it passes null to the callback and writes no error log.
        /// </summary>
        private IEnumerator LoadPlayerGuildData(string token, Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.GuildRaidersEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    callback(null);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Loading guild raiders success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }            
        
        /// <summary>
        /// Failures are logged only, and the callback is never invoked on error.
        /// </summary>
        private IEnumerator LoadGuildRaiders(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading guild raiders...", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.GuildRaidersEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Loading guild raiders success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same GET-and-callback pattern as the other loaders, against StashEndpoint. The callback
        /// runs only on success.
        /// </summary>
        private IEnumerator LoadStashData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading stash data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.StashEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load Stash Data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        
        /// <summary>
        /// Same pattern against BalanceEndpoint. Connection and protocol errors are logged and stop
        /// there.
        /// </summary>
        private IEnumerator LoadBalanceData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading balance data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.BalanceEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load Balance Data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same pattern against DungeonsEndpoint. The success log text is shared with the balance
        /// loader.
        /// </summary>
        private IEnumerator LoadDungeonsData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading Dungeons data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.DungeonsEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load Balance Data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same pattern against MultiRaiderDungeonsEndpoint. The callback runs only on success.
        /// </summary>
        private IEnumerator LoadMultiRaiderDungeonsData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading Dungeons data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.MultiRaiderDungeonsEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load Balance Data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Same pattern against DungeonsLootEndpoint, with failures logged only.
        /// </summary>
        private IEnumerator LoadDungeonsLootData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading Dungeons loot data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.DungeonsLootEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load dungoen loot data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same pattern against MultiRaiderDungeonsLootEndpoint, with failures logged only.
        /// </summary>
        private IEnumerator LoadMultiRaiderDungeonsLootData(string token, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading Dungeons loot data..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.MultiRaiderDungeonsLootEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load dungoen loot data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Builds the URL the same way as the async overload below, so both fetch the raider
        /// together with its inventory.
        /// </summary>
        private IEnumerator LoadRaiderData(string token, string raiderId, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading raider data {AssetsConstants.RaiderEndpoint + raiderId}..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.RaiderEndpoint + raiderId + "&inventory=true"))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load Raider Data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Awaitable variant that polls the request with Task.Yield until it is done, then parses
        /// the body with JsonUtility into TResultType. A non-success result is logged, but parsing
        /// still proceeds on the returned text. Any exception, including a parse failure, is logged
        /// and yields default(TResultType).
        /// </summary>
        public async System.Threading.Tasks.Task<TResultType> LoadRaiderData<TResultType>(string raiderId)
        {
            try
            {
                using (UnityWebRequest www = UnityWebRequest.Get(AssetsConstants.RaiderEndpoint + raiderId + "&inventory=true"))
                {
                    www.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");

                    UnityWebRequestAsyncOperation operation = www.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await System.Threading.Tasks.Task.Yield();
                    }

                    if (www.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogError($"Failed: {www.error}");
                    }

                    return JsonUtility.FromJson<TResultType>(www.downloadHandler.text);
                }
            }
            catch (Exception e)
            {
                Debug.LogError($" failed: {e.Message}");
                return default;
            }
        }
        
        /// <summary>
        /// raiderId is appended unescaped after ForgeItemListEndpoint. On success the callback
        /// receives the list JSON; on failure the error is logged only.
        /// </summary>
        private IEnumerator LoadForgeItemList(string token, string raiderId, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading forging data {AssetsConstants.ForgeItemListEndpoint}..", token, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.ForgeItemListEndpoint + raiderId))
            {
                request.SetRequestHeader("Authorization", $"Bearer {token}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Load Forge Data success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Sends the prebuilt query without an Authorization header; the session token appears only
        /// in the log line. The callback runs only on success.
        /// </summary>
        private IEnumerator LoadForgeItemOdds(string data, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading forging ite Odds {AssetsConstants.ForgeItemOddsEndpoint}..", _sessionToken.idToken, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.ForgeItemOddsEndpoint + data))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Builds the request by hand: a raw upload handler for the JSON bytes and a buffer
        /// download handler, so the response text can be read afterwards. Failures are logged only.
        /// </summary>
        private IEnumerator LoadSingleForge(string data, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start loading single forge data {AssetsConstants.ForgeEndpoint}..", _sessionToken.idToken, this);

            using (UnityWebRequest request = new UnityWebRequest(AssetsConstants.ForgeEndpoint, "POST"))
            {
                var stream = new System.Text.UTF8Encoding().GetBytes(data);
                request.uploadHandler = new UploadHandlerRaw(stream);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                request.SetRequestHeader("Content-Type", "application/json");
                
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// A public coroutine that posts raider JSON to RaiderUpdateEndpoint plus the token id.
        /// There is no callback: success is only logged, and failure raises a pop-up error through
        /// LogErrorManager.
        /// </summary>
        public IEnumerator UpdateData(string tokenID, string data)
        {
            var assetUrl = AssetsConstants.RaiderUpdateEndpoint + tokenID;
            _logger.LogDetailedAsyncInfo($"POST: Start loading raider data from {assetUrl}..", data, this);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);

            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    GameManager.LogErrorManager.PopUpError(request.error);
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogAsyncSuccess("Raider Update Complete!", null);
                }
            }
        }

        /// <summary>
        /// Appends the query to ReputationEndpoint with the Bearer header. Failures are only
        /// logged; the optional errorCallback parameter is not invoked here.
        /// </summary>
        private IEnumerator GetReputationData(string data, Action<string> callBack, Action errorCallback = null)
        {
            _logger.LogDetailedAsyncInfo($"GET: Raider reputation", data, this);
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.ReputationEndpoint + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    callBack(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// POSTs the JSON object built by the multi-raider NewRaid. Failures are reported through
        /// the optional errorCallback, and success passes the response body to the callback.
        /// </summary>
        private IEnumerator GetMultiRaid(string data, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start getting raid..", data, this);

            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);

            using (UnityWebRequest request = UnityWebRequest.Put(AssetsConstants.MultiRaid, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    // Matches the exact error text "HTTP/1.1 403 Forbidden". The non-short-circuit
                    // & evaluates both sides but gives the same result as &&. Only guild actions
                    // get the pop-up and have the raid buttons re-enabled; other failures are
                    // logged.
                    if ((request.error == "HTTP/1.1 403 Forbidden") & guildUserAction)
                    {
                        ServiceLocator.Get<PopUpService>().ShowNotAllowedGuildRun();
                        MissionsManager.Instance.EnableAllRaidButtons();
                    }
                    else
                    {
                        _logger.LogError(request.error, this);
                    }
                    
                    // Runs after either failure branch, so callers can restore their UI whether or
                    // not the guild pop-up was shown.
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get Raid Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// GET version of GetMultiRaid. The query from the single-raider NewRaid is appended to
        /// AssetsConstants.Raid, and the same 403 guild handling and errorCallback follow.
        /// </summary>
        private IEnumerator GetRaid(string data, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogDetailedAsyncInfo($"GET: Start getting raid..", data, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.Raid + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    if ((request.error == "HTTP/1.1 403 Forbidden") & guildUserAction)
                    {
                        ServiceLocator.Get<PopUpService>().ShowNotAllowedGuildRun();
                        MissionsManager.Instance.EnableAllRaidButtons();
                    }
                    else
                    {
                        _logger.LogError(request.error, this);
                    }
                    
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get Raid Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same failure handling as GetRaid, with the 403 pop-up applied to guild actions. On
        /// success the server's response is passed to the callback.
        /// </summary>
        private IEnumerator AbortReconnectRequest(string data, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogDetailedAsyncInfo($"Aborting Reconnect...", data, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.AbortReconnectEndpoint + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    if ((request.error == "HTTP/1.1 403 Forbidden") & guildUserAction)
                    {
                        ServiceLocator.Get<PopUpService>().ShowNotAllowedGuildRun();
                        MissionsManager.Instance.EnableAllRaidButtons();
                    }
                    else
                    {
                        _logger.LogError(request.error, this);
                    }
                    
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Clear Reconnect Data Success", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        

        /// <summary>
        /// Fetches the general price list without an Authorization header. A public coroutine, so
        /// the caller starts it.
        /// </summary>
        public IEnumerator GetPricingInfo(Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.PriceItemEndpoint))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// SerializeSimpleForm URL-encodes each key and value and joins the pairs with '&amp;'. The
        /// bytes are decoded back to text and appended to the endpoint. The rarities and levels
        /// lists are comma-joined in item order, so position i in both lists describes the same
        /// item; an empty item list sends empty values.
        /// </summary>
        public IEnumerator GetPricingInfo(List<InventoryItem> items, LoadedRaider raider, Action<string> callback)
        {
            Dictionary<string, string> urlParam = new Dictionary<string, string>();
            urlParam.Add("generation", raider.raiderData.generation.ToString());
            urlParam.Add("rarities", String.Join(",",items.Select(item => item.item.rarity.ToString())));
            urlParam.Add("levels", String.Join(",",items.Select(item => item.item.level.ToString())));
            string byteString = System.Text.Encoding.UTF8.GetString(UnityWebRequest.SerializeSimpleForm(urlParam));
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.PriceItemEndpoint + byteString))
            {
                yield return request.SendWebRequest();
    
                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// The ?? "" turns a null endpoint into an empty URL instead of a null argument. The string
        /// overload of Put encodes stashItem as UTF-8. On failure the callback receives
        /// request.error rather than a response body, so one callback handles both outcomes.
        /// </summary>
        private IEnumerator PurchaseItem(string stashItem, Action<string> callback)
        {
            var assetUrl = AssetsConstants.StashPurchaseEndpoint ?? "";
            _logger.LogDetailedAsyncInfo($"POST: Start purchasing item in {assetUrl}..", stashItem, this);

            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, stashItem))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    callback(request.error);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Purchase Complete!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Failures are logged without a context object and the callback is not invoked.
        /// </summary>
        private IEnumerator GetCreateMatch(string data, Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.CreateMatch + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Match Created!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same shape as GetCreateMatch, against JoinMatch: the callback runs only on success.
        /// </summary>
        private IEnumerator GetJoinMatch(string data, Action<string> callback)
        {
            _logger.LogDetailedAsyncInfo($"GET: Joining Match ..", data, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.JoinMatch + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Match Joined!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so while Time.timeScale is 0 the restart never happens.
        /// After the wait the current socket is torn down before the callback opens a new one, so
        /// two managers never hold live handlers at once.
        /// </summary>
        private IEnumerator RestartSocketAfterDuration(TimeSpan duration,Action callback)
        {
            yield return new WaitForSeconds((float) duration.TotalSeconds);
            _logger.LogAsyncInfo($"Restarting.....", this);
            OnDisconnected();
            callback();
        }
        
        /// <summary>
        /// The anonymous object serializes as {"id":"7","reset_stats":…,"reset_classes":…}, with
        /// the id sent as a string. On failure errorCallback receives request.error; on success the
        /// callback runs with no arguments.
        /// </summary>
        private IEnumerator UseScroll(int raiderId, string resetStats, string resetClasses, Action callback, Action<string> errorCallback)
        {
            var assetUrl = AssetsConstants.UseScrollEndpoint;
            
            var payload = JsonConvert.SerializeObject(new {id = raiderId.ToString(), reset_stats= resetStats, reset_classes= resetClasses});
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(payload);

            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback(request.error);
                }
                else
                {
                    Debug.Log(request.downloadHandler.text);
                    _logger.LogDetailedAsyncSuccess("Scroll of Knowledge used!", request.downloadHandler.text, this);
                    callback();
                }
            }
        }
        
        /// <summary>
        /// Builds the URL from PlayHost with the raider id in the path and sends the classes JSON
        /// with PUT. The callback runs after both success and failure, so it cannot tell the two
        /// apart.
        /// </summary>
        private IEnumerator UpdateRaiderClasses(string raiderId, string classes, Action callback)
        {
            var assetUrl = AssetsConstants.PlayHost + $"api/raider/{raiderId}/specialize";
            _logger.LogDetailedAsyncInfo($"POST: Start sending classes in {assetUrl}..", classes, this);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(classes);

            using (UnityWebRequest request =UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "PUT";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Classes sended!", request.downloadHandler.text, this);
                }
                
                callback();
            }
        }

        /// <summary>
        /// The body is the token id string sent as raw bytes under a JSON content type. The
        /// callback runs on both paths, so the caller refreshes the same way whatever the result.
        /// </summary>
        private IEnumerator SetAsFavoriteRaider(string tokenId, Action callback)
        {
            var assetUrl = AssetsConstants.SetFavoriteEndpoint ?? "";
            _logger.LogDetailedAsyncInfo($"POST: Toggle raider as favourite {assetUrl}..", tokenId, this);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(tokenId);

            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    callback();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Toggle Favorite Completed!", request.downloadHandler.text, this);
                    callback();
                }
            }
        }
        
        /// <summary>
        /// A public coroutine for selling items. On failure errorCallback receives the response
        /// body, which keeps any message the server wrote; on success processSale receives the
        /// body.
        /// </summary>
        public IEnumerator SellItem(int raiderId, List<int> itemIndices, string inventoryHash, string soldItemsHash, Action<string> processSale, Action<string> errorCallback)
        {
            var serializedIndices = string.Join(",", itemIndices);

            string assetUrl = AssetsConstants.SellItemEndpoint;

            var payload = JsonConvert.SerializeObject(new SellPayload(raiderId, serializedIndices, inventoryHash, soldItemsHash));
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(payload);

            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Item sold!", request.downloadHandler.text, this);
                    processSale(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Authorized GET of trade info. Failures are logged only and the callback is not invoked.
        /// </summary>
        public IEnumerator GetTradingInfo(Action<string> callback)
        {
            _logger.LogInfo($"GET: Start loading data for Trade..");

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.GetTradeInfoEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("GetTradingInfo success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Like GetTradingInfo, but failures also invoke the optional errorCallback so the caller
        /// can react.
        /// </summary>
        public IEnumerator GetTrades(Action<string> callback, Action errorCallback = null)
        {
            _logger.LogInfo($"GET: Start loading data for Trade..");

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.ListTradesEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("GetTrades success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// The payload is serialized before the status check. A trade whose status is not Prepped
        /// throws when the coroutine first runs, so no request is sent.
        /// </summary>
        public IEnumerator CreateTrade(Trade trade, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"POST: Start loading data for Trade creation..");
            var tradeObject = JsonConvert.SerializeObject(trade);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(tradeObject);
            if (trade.status != SQTradingStatus.Prepped) throw new Exception("Shouldn't be prepped like this");
            
            using (UnityWebRequest request = UnityWebRequest.Put(AssetsConstants.CreateTradeEndpoint, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    // Logs and passes the response body instead of request.error, so the server's
                    // reason for rejecting the trade reaches errorCallback.
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("CreateTrade success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Keeps the PUT method that Put sets; the method is not switched to POST. On failure the
        /// log records request.error while errorCallback receives the response body.
        /// </summary>
        public IEnumerator UpdateTrade(Trade trade, Action callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"POST: Start loading data for Trade updating..");
            var tradeObject = JsonConvert.SerializeObject(trade);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(tradeObject);
            
            using (UnityWebRequest request = UnityWebRequest.Put(AssetsConstants.UpdateTradesEndpoint, dataBytes))
            {
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("UpdateTrade success!", request.downloadHandler.text, this);
                    callback();
                }
            }
        }
        
        /// <summary>
        /// Reads raiderTokenIds[0] for the log line, so an empty list throws before any request.
        /// The ids are comma-joined and then escaped: ["12","34"] becomes "ids=12%2C34", which
        /// keeps the whole list in a single parameter.
        /// </summary>
        public void ForecastAutoRunCost(List<string> raiderTokenIds, int count, DynamicDungeonData dungeon, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogInfo($"Forecasting Auto Run Costs for {raiderTokenIds[0]}.", this);

            string data = $"ids={Uri.EscapeDataString(string.Join(",", raiderTokenIds))}" +
                          $"&count={Uri.EscapeDataString(count.ToString())}" +
                          $"&instanceType={Uri.EscapeDataString(dungeon.instanceType)}" +
                          $"&guildUserAction={Uri.EscapeDataString(guildUserAction.ToString().ToLower())}";

            StartCoroutine(GetAutoRunForecast(data, callback, errorCallback));
        }
        
        /// <summary>
        /// Appends the forecast query to AutoRunForecastEndpoint with the Bearer header. Failures
        /// invoke the optional errorCallback.
        /// </summary>
        private IEnumerator GetAutoRunForecast(string data, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogDetailedAsyncInfo($"GET: Forecast Autorun cost..", data, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.AutoRunForecastEndpoint + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get Autorun Forecast Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Builds the same comma-joined ids as the forecast, adding difficulty in upper case and a
        /// fresh client seed for the run. An empty id list throws on the log line before any
        /// request.
        /// </summary>
        public void NewAutoRun(List<string> raiderTokenIds, int count, DynamicDungeonData dungeon, EDifficulty difficulty, bool guildUserAction, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogInfo($"Generating new Raid for {raiderTokenIds[0]}.", this);

            string data = $"ids={Uri.EscapeDataString(string.Join(",", raiderTokenIds))}" +
                          $"&instanceType={Uri.EscapeDataString(dungeon.instanceType)}&difficulty={Uri.EscapeDataString(difficulty.ToString().ToUpper())}" +
                          $"&count={Uri.EscapeDataString(count.ToString())}" +
                          $"&clientSeed={Uri.EscapeDataString(MakeNewSeed())}" +
                          $"&guildUserAction={Uri.EscapeDataString(guildUserAction.ToString().ToLower())}";

            StartCoroutine(GetAutoRun(data, callback, errorCallback));
        }
        
        /// <summary>
        /// GET to AutoRunEndpoint. On success the callback receives the response body; on failure
        /// the optional errorCallback runs.
        /// </summary>
        private IEnumerator GetAutoRun(string data, Action<string> callback, Action errorCallback = null)
        {
            _logger.LogDetailedAsyncInfo($"GET: New Autorun..", data, this);

            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.AutoRunEndpoint + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get New Autoruns Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Starts GetGemCountInfo with only the success callback, so a failed request is just
        /// logged.
        /// </summary>
        public void DownloadGemCountInfo(Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"Downloading gem count data: .", this);
            StartCoroutine(GetGemCountInfo(callback));
        }
        
        /// <summary>
        /// Same as the gem-count download, against SocketingInfoEndpoint.
        /// </summary>
        public void DownloadSocketingInfo(Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"Downloading socketing count data: .", this);
            StartCoroutine(GetSocketingInfo(callback));
        }
        
        /// <summary>
        /// Forwards to FuseGems. A raider id of -1 makes that coroutine throw as soon as it starts,
        /// before any request.
        /// </summary>
        public void UploadFuseRequest(string internalName, string rarity, int raiderId, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo("uploading fusing data", this);
            StartCoroutine(FuseGems(internalName, rarity, raiderId, callback, errorCallback));
           
        }
        /// <summary>
        /// The parameter order differs from SocketGem's: tokenId becomes the raider_id query value
        /// and itemIdx becomes itemIdx.
        /// </summary>
        public void UploadSocketRequest(int tokenId, int itemIdx, string internalName, string rarity, string socket_name, string item_name, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo("uploading socketing data", this);
            StartCoroutine(SocketGem(internalName, rarity, tokenId, itemIdx, socket_name, item_name, callback, errorCallback));
            
        }
        /// <summary>
        /// Forwards the selected indexes and both hashes to UnSocketGem, which POSTs them as JSON.
        /// </summary>
        public void UploadUnsocketRequest(int raiderId, List<int> itemIndices, string inventoryHash, string selectedItemsHash, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo("uploading unsocketing data", this);
            StartCoroutine(UnSocketGem(raiderId, itemIndices, inventoryHash, selectedItemsHash, callback, errorCallback));
        }

        /// <summary>
        /// The dictionary serializes as {"raider_id":7}. The -1 check runs after serialization but
        /// before the request, so -1 throws and nothing is sent.
        /// </summary>
        public IEnumerator RevealGem(int chosenRaiderId, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"POST: Start loading data for Reveal..");
            var postData = new Dictionary<string, int> { { "raider_id", chosenRaiderId } };
            var tradeObject = JsonConvert.SerializeObject(postData);
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(tradeObject);
            Debug.Log(tradeObject);
            
            if (chosenRaiderId == -1) throw new Exception("Shouldn't be prepped like this");
            
            using (UnityWebRequest request = UnityWebRequest.Put(AssetsConstants.RevealGemEndpoint, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Reveal success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// All parameters travel in the query string, interpolated without escaping, and rarity is
        /// lower-cased. For example, raider 7, internalName "x" and rarity "Rare" give
        /// "?raider_id=7&amp;internalName=x&amp;rarity=rare". Values containing '&amp;', '=' or
        /// spaces change the URL.
        /// </summary>
        private IEnumerator FuseGems(string internalName, string rarity, int chosenRaiderId, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"POST: Start loading data for Reveal..");
            if (chosenRaiderId == -1) throw new Exception("Shouldn't be prepped like this");
            
            // PostWwwForm with an empty string posts an empty body. The Content-Type set on the
            // next line replaces the form content type that PostWwwForm sets.
            using (UnityWebRequest request = UnityWebRequest.PostWwwForm(AssetsConstants.FuseGemsEndpoint + $"?raider_id={chosenRaiderId}&internalName={internalName}&rarity={rarity.ToLower()}", ""))
            {
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Reveal success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same unescaped query scheme as FuseGems, extended with itemIdx, item_name and
        /// socket_name. On failure errorCallback receives the response body.
        /// </summary>
        private IEnumerator SocketGem(string internalName, string rarity, int chosenRaiderId, int chosenItemIdx, string socket_name, string item_name, Action<string> callback, Action<string> errorCallback)
        {
            _logger.LogInfo($"POST: Start loading data for Reveal..");
            if (chosenRaiderId == -1) throw new Exception("Shouldn't be prepped like this");
            
            using (UnityWebRequest request = UnityWebRequest.PostWwwForm(AssetsConstants.SocketGemEndpoint + $"?raider_id={chosenRaiderId}&internalName={internalName}&rarity={rarity.ToLower()}&itemIdx={chosenItemIdx}&item_name={item_name}&socket_name={socket_name}", ""))
            {
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Socket success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Joins the item indexes with commas and POSTs a MassUnsocket object as JSON, following
        /// the same pattern as SellItem and MassForge.
        /// </summary>
        private IEnumerator UnSocketGem(int raiderId, List<int> itemIndices, string inventoryHash, string selectedItemsHash, Action<string> callback, Action<string> errorCallback)
        {
            var serializedIndices = string.Join(",", itemIndices);

            string assetUrl = AssetsConstants.UnsocketGemEndpoint;

            var payload = JsonConvert.SerializeObject(new MassUnsocket(raiderId, serializedIndices, inventoryHash, selectedItemsHash));
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(payload);

            using (UnityWebRequest request = UnityWebRequest.Put(assetUrl, dataBytes))
            {
                request.method = "POST";
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.downloadHandler.text, this);
                    errorCallback(request.downloadHandler.text);
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("unsocket", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        
        /// <summary>
        /// Both info loaders accept an optional errorCallback. The public Download methods start
        /// them without one, so failures are only logged.
        /// </summary>
        private IEnumerator GetGemCountInfo(Action<string> callback, Action errorCallback = null)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.GemCountInfoEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get gem count info  Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Same pattern as GetGemCountInfo, against SocketingInfoEndpoint.
        /// </summary>
        private IEnumerator GetSocketingInfo(Action<string> callback, Action errorCallback = null)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.SocketingInfoEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get gem count info  Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// Passes errorCallback through, so a failed leaderboard fetch reaches the caller.
        /// </summary>
        public void DownloadLeaderboardData(Action<string> callback, Action errorCallback)
        {
            _logger.LogInfo($"Downloading leaderboard data", this);
            StartCoroutine(GetLeaderboardData(callback, errorCallback));
        }
        
        private IEnumerator GetLeaderboardData(Action<string> callback, Action errorCallback = null)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(AssetsConstants.LeaderboardDataEndpoint))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error, this);
                    errorCallback?.Invoke();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess("Get leaderboard data Success!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// The token id is escaped and a fresh client seed is added. EnterQueue sends the request
        /// to the ranked or unranked endpoint according to isRanked.
        /// </summary>
        public void SendMatchmakingRequest(string raiderTokenID, bool isRanked, Action<string> callback, Action errorCallback)
        {
            string data = $"id={Uri.EscapeDataString(raiderTokenID)}" +
                          $"&clientSeed={Uri.EscapeDataString(MakeNewSeed())}";

            StartCoroutine(EnterQueue(data, isRanked, callback, errorCallback));
        }

        /// <summary>
        /// The isRanked flag chooses both the endpoint and the log wording. errorCallback is
        /// invoked directly, so passing null throws when a request fails.
        /// </summary>
        private IEnumerator EnterQueue(string data, bool isRanked, Action<string> callback, Action errorCallback)
        {
            _logger.LogDetailedAsyncInfo($"GET: " + (isRanked ? "Ranked" : "Unranked") + " PvP Match ..", data, this);

            using (UnityWebRequest request = UnityWebRequest.Get((isRanked ? AssetsConstants.RankedMatch : AssetsConstants.UnrankedMatch) + data))
            {
                request.SetRequestHeader("Authorization", $"Bearer {_sessionToken.idToken}");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    _logger.LogError(request.error);
                    errorCallback();
                }
                else
                {
                    _logger.LogDetailedAsyncSuccess((isRanked ? "Ranked" : "Unranked") + " Joined!", request.downloadHandler.text, this);
                    callback(request.downloadHandler.text);
                }
            }
        }
    }
}
