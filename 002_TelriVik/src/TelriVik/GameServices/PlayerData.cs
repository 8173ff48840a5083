/*
 * Keeps the signed-in player's data for other services. Callers hand in JSON text, which is parsed
 * into raider, guild, favorites, stash and balance models, and the readiness flags tell waiting
 * code when player and guild data have arrived. It also downloads item images as textures through
 * BestHTTP and its cache, retrying with the cache bypassed when a response is missing or
 * suspiciously small, and hands the result to a callback. InitializeService must run after
 * LoggerService is registered, because the download path logs through the logger fetched there.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using BestHTTP.Caching;
using TelriVik.Core;
using Enums;
using TelriVik.GameConstants;
using static TelriVik.GameServices.GameManager;
using UnityEngine;
using Sirenix.Utilities;
using TelriVik.Data;
using TelriVik.GameServices.Models;
using Debug = UnityEngine.Debug;
using Extensions;

namespace TelriVik.GameServices
{
    public class PlayerData : GameService
    {
        public Root PlayerRaidersData { get; private set; }
        public GuildRoot GuildRaidersData { get; private set; }
        public bool AllPlayerDataReady { get; private set; }
        public bool AllGuildDataReady { get; private set; }
        public string PlayerUsername { get; private set; }
        public List<string> Favorites { get; private set; }

        private Stash _stash;
        private Balance _balance;
        private int _timeWaited;
        private int cDuplicate;
        private int cDownloaded;
        private int cFromCache;
        private ulong size;
        private DateTime startTime;
        private LoggerService _logger;

        #region Enable/Disable GuildMembers

        /// <summary>
        /// PlayerPrefs key under which the flag is stored as an int; with no saved value the getter
        /// reads 0.
        /// </summary>
        private const string ShowGuildMembersKey = "ShowGuildMembers";

        public static bool ShowGuildMembers
        {
            get => PlayerPrefs.GetInt(ShowGuildMembersKey, 0).IntToBool();
            set => PlayerPrefs.SetInt(ShowGuildMembersKey, value.BoolToInt());
        }

        #endregion

        public override void InitializeService()
        {
            ServiceLocator.Register<PlayerData>(this);
            _isServiceInitialized = true;
            _logger = ServiceLocator.Get<LoggerService>();
            AllPlayerDataReady = false;
            AllGuildDataReady = false;
            // Resetting here overwrites any value saved by an earlier session, so the flag starts
            // false on every run.
            ShowGuildMembers = false;

            HTTPManager.Setup();
            // Starts BestHTTP cache maintenance with a one-hour age limit and a size limit of
            // 50.ToMB(), after HTTPManager.Setup has run.
            HTTPCacheService.BeginMaintainence(new HTTPCacheMaintananceParams(TimeSpan.FromHours(1), 50.ToMB()));

            base.InitializeService();
        }

        /// <summary>
        /// Clears readiness so code waiting on a new login does not see the previous login's flags;
        /// the loaded data objects stay until they are replaced.
        /// </summary>
        public void NewLoginAttempt()
        {
            ShowGuildMembers = false;
            AllPlayerDataReady = false;
            AllGuildDataReady = false;
        }

        /// <summary>
        /// If the text is malformed, Newtonsoft throws before the flag is set, so
        /// AllPlayerDataReady stays false.
        /// </summary>
        public void SetPlayerData(string text)
        {
            PlayerRaidersData = JsonConvert.DeserializeObject<Root>(text);
            AllPlayerDataReady = true;
        }

        public void SetUserFavoritesData(string text)
        {
            Favorites = JArray.Parse(text).ToObject<List<string>>();
        }

        /// <summary>
        /// A null payload means there is no guild data. The flag is still raised so waiters can
        /// continue, and GuildRaidersData keeps whatever it held before.
        /// </summary>
        public void OnPlayerGuildDataReceived(string json)
        {
            if (json != null)
            {
                SetGuildRaidersData(json);
            }
            else
            {
                NoGuildMembersToShow();
            }
        }

        public void NoGuildMembersToShow()
        {
            AllGuildDataReady = true;
        }

        private void SetGuildRaidersData(string json)
        {
            // Uses Unity's JsonUtility rather than the Newtonsoft parsing used for player data, so
            // GuildRoot is filled only through fields that JsonUtility serializes.
            GuildRaidersData = JsonUtility.FromJson<GuildRoot>(json);
            AllGuildDataReady = true;
        }

        /// <summary>
        /// Runs the download as a coroutine on this component without waiting for it, so OnDestroy
        /// and OnApplicationQuit stop it.
        /// </summary>
        public void VoidSendDownloadRequest(string assetPath, Action<Texture2D> callback, bool redownload = false)
        {
            StartCoroutine(SendDownloadRequest(assetPath, callback, redownload));
        }

        public IEnumerator SendDownloadRequest(string assetPath, Action<Texture2D> callback, bool redownload = false)
        {
            _logger.LogAsyncInfo($"Downloading avatar item image from {assetPath}", this);

            if (redownload)
            {
                _logger.LogAsyncInfo("Redownloading!", this);
                // Drops the cached copy so it is not served again; DisableCache, set from the same
                // flag, skips the cache for this request.
                HTTPCacheService.DeleteEntity(new Uri(AssetsConstants.AssetBucket + assetPath));
            }

            var request = new HTTPRequest(new Uri(AssetsConstants.AssetBucket + assetPath));
            request.DisableCache = redownload;
            var requestTask = request.GetAsTexture2DAsync();

            // Task.IsCompleted is also true for faulted and canceled tasks, so the wait ends on
            // any outcome.
            yield return new WaitUntil(() => requestTask.IsCompleted || requestTask.IsFaulted || requestTask.IsCanceled && request != null);

            // With no response the download restarts once with redownload set, so the cache is
            // bypassed; if that attempt also gets no response the callback receives null.
            if (request.Response == null)
            {
                // An empty path ends the coroutine without calling the callback, so a caller
                // waiting on it gets nothing.
                if (string.IsNullOrEmpty(assetPath))
                {
                    _logger.LogWarning($"assetPath is null: breaking download request");
                    yield break;
                }

                if (redownload)
                {
                    _logger.LogWarning($"No response for texture download {assetPath}.", this);
                    callback(null);
                    yield break;
                }

                _logger.LogWarning($"Something went wrong with a texture download for {assetPath}. We'll try again, so you can close this message!");
                StartCoroutine(SendDownloadRequest(assetPath, callback, true));
                yield break;
            }

            // Check for success
            if (!request.Response.IsSuccess || requestTask.IsFaulted || requestTask.IsCanceled)
            {
                // A failed status, or a faulted or canceled task, counts as not found and gives
                // the callback null.
                _logger.LogWarning($"{assetPath} not found.\n {request.Response.Message}", this);
                callback(null);
            }
            else
            {
                if (request.Response.IsFromCache)
                {
                    // Successful loads are tallied by source, with cache hits and fresh downloads
                    // counted separately.
                    cFromCache++;
                    _logger.LogAsyncSuccess($"{assetPath} loaded from cache!", this);
                }
                else
                {
                    cDownloaded++;
                    _logger.LogAsyncSuccess($"{assetPath} download successful!", this);
                }

                // Both sides must be at most 8 pixels for this branch. An 8×8 or 4×2 result counts
                // as a broken image and the download restarts with the cache bypassed, while 9×8
                // passes because its width exceeds 8.
                if (requestTask.Result.height <= 8 && requestTask.Result.width <= 8)
                {
                    if (string.IsNullOrEmpty(assetPath))
                    {
                        _logger.LogWarning($"assetPath is null: breaking download request");
                        yield break;
                    }

                    _logger.LogWarning($"Something went wrong with a texture download for {assetPath}. We'll try again, so you can close this message!");
                    StartCoroutine(SendDownloadRequest(assetPath, callback, true));
                    yield break;
                }

                var texture = requestTask.Result;
                // Point filtering samples the nearest texel, so pixel art stays sharp when scaled.
                texture.filterMode = FilterMode.Point;

                // Unity's implicit bool is false for a null or destroyed texture, and that case
                // reaches the callback as null.
                if (texture)
                {
                    callback(texture);
                }
                else
                {
                    callback(null);
                    _logger.LogWarning($"No texture downloaded");
                }
            }
        }

        public void SetStashData(string text)
        {
            _stash = JsonConvert.DeserializeObject<Stash>(text);
            // The parsed model is also set on the static StashCurrency, so code reading it there
            // sees this data.
            StashCurrency.Stash = _stash;
        }

        public void SetBalanceData(string text)
        {
            _balance = JsonConvert.DeserializeObject<Balance>(text);
            StashCurrency.Balance = _balance;
        }

        /// <summary>
        /// Only the guild side is null-checked, so PlayerRaidersData must already be set. Each
        /// player raider whose tokenId appears in the guild list is removed from that list and
        /// supplies PlayerUsername: with player tokens 3 and 7 and guild tokens 7 and 9, entry 7 is
        /// dropped and its username kept. If several match, the last one's username remains.
        /// </summary>
        public void RemoveGuildDuplicates()
        {
            if (GuildRaidersData == null)
            {
                return;
            }

            foreach (RaiderData raider in PlayerRaidersData.raiders)
            {
                if (ListContainsRaider(GuildRaidersData.raiders, raider))
                {
                    PlayerUsername = GetGuildRaiderUsername(raider.tokenId);
                    GuildRaidersData.RemoveTokenID(raider.tokenId);
                }
            }
        }

        private static bool ListContainsRaider(IEnumerable<GuildRaiderData> originalList, RaiderData raider)
        {
            return originalList.Any(p => p.tokenId == raider.tokenId);
        }

        private string GetGuildRaiderUsername(int raiderTokenId)
        {
            foreach (GuildRaiderData guildData in GuildRaidersData.raiders)
            {
                if (guildData.tokenId == raiderTokenId)
                {
                    return guildData.username;
                }
            }
            // Returns an empty string when nothing matches; RemoveGuildDuplicates checks
            // membership first, so it gets a real username.
            return "";
        }


        private void OnDestroy()
        {
            // Stops pending downloads, including the retries they started; their callbacks are
            // then never called.
            StopAllCoroutines();
        }

        private void OnApplicationQuit()
        {
            StopAllCoroutines();
        }
    }
}
