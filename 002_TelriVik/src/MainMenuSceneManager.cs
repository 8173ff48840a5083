/*
 * Builds the main menu on Start. It shows a loading screen and asks for trades, then counts
 * pending, unexpired trades addressed to raiders in the account for the trades button. It rebuilds
 * the account raider list from the player's and guild data, favourites first, and fills the
 * scroller. It then requests balance and stash data; the stash callback shows the dungeon key
 * count. Refresh downloads the active raider again and merges it back into the account list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Enums;
using Managers;
using Newtonsoft.Json;
using Sentry;
using TMPro;
using UI.StartPanel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Color = UnityEngine.Color;

public class MainMenuSceneManager : MonoBehaviour
{   
    
    [SerializeField] private RaiderSelectorManager selectorManager;
    [SerializeField] private RaiderScrollerController _scrollerController;

    private AudioClip _musicMenu;
[SerializeField] private Button tradesButton;
    [SerializeField] private TMP_Text keysText;
    /// <summary>
    /// Looked up from the ServiceLocator on every access.
    /// </summary>
    private static PlayerData PlayerData => ServiceLocator.Get<PlayerData>();

    private void Awake()
    {
        // Ensures that the default keybinds are set before any Combat button prompts are shown
        KeyBindsSettings.CheckForFirstTimeSession();
    }

    public void Start()
    {
        ServiceLocator.Get<LoadingScreen>().SelectLoadingScreen(ELoadingScreens.Basic,true);
        ServiceLocator.Get<LoadingScreen>().ShowLoadingScreen("Creating raiders. . .",true);
        // The callback reads RaidersInAccount when it runs, so which raiders it matches depends on
        // whether trades arrive before or after CreateRaiders rebuilds the list.
        GameManager.TradeManager.RefreshTradesDelegate(val =>
        {
            IEnumerable<int> myTokenIds = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Select(r => r.raiderData.tokenId);
            // A trade counts only with status 0, an expiresAt later than local now, and a
            // recipient token in the account. An expiresAt that DateTime.Parse cannot read throws
            // inside the callback.
            var raidersTrades = val.FindAll(trade => trade.status == 0 && DateTime.Parse(trade.expiresAt) > DateTime.Now && myTokenIds.Contains(trade.recipient_token_id));
            
            // The label changes only when at least one trade matches, for example "Trades (3)".
            // The destroyed check covers the scene being torn down before the callback arrives.
            if (raidersTrades.Any() && !tradesButton.IsDestroyed())
            {
                tradesButton.GetComponentInChildren<TMP_Text>().text = $"Trades ({raidersTrades.Count})";
            }
        }, null);
        CreateRaiders();
        _scrollerController.SetItemData(GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Select(r => r.raiderData).ToList()); 
        ServiceLocator.Get<LoadingScreen>().HideLoadingScreen();
        ServiceLocator.Get<BackendService>().DownloadBalanceData(ServiceLocator.Get<PlayerData>().SetBalanceData);
        
        ServiceLocator.Get<BackendService>().DownloadStashData(StashUpdater);
        GameManager.MusicAudioManager.PlayMenuMusic();
        GameManager.MusicAudioManager.ClearActionAudios();
    }
    /// <summary>
    /// Adds "s" for the plural: (2, "key") gives "keys", and 0 also counts as plural.
    /// </summary>
    private static string Pluralize(int val, string singular)
    {
        return Pluralize(val, singular, singular + "s");
    }
    
    private static string Pluralize(int val, string singular, string plural) {
        return 1 == val ? singular : plural;
    }

    private void StashUpdater(string text)
    {
        ServiceLocator.Get<PlayerData>().SetStashData(text);
        // When the key is missing, TryGetValue leaves result at its type's default, and the text
        // shows that value.
        GameManager.StashCurrency.Stash.ProductsStash.TryGetValue("GAME_DUNGEON_KEY_0001", out var result);
        keysText.text = $"Dungeon Keys: {result}";
    }

    private void CreateRaiders()
    {
        PopulateAccountRaiders();
    }

    private static void PopulateAccountRaiders()
    {
        // Clearing first means every Start rebuilds the list from scratch.
        GameManager.PlayerRaiders.ClearAccountRaiders();

        foreach (var raiderData in PlayerData.PlayerRaidersData.raiders)
        {
            // Raiders are deduplicated by tokenId, so the player's own raiders, added first, win
            // over guild entries with the same token.
            var isRaiderInAccountAlready =  GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Any(accountRaider => accountRaider.raiderData.tokenId.Equals(raiderData.tokenId));
            if (isRaiderInAccountAlready) continue;
            GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Add(new LoadedRaider(raiderData, false, PlayerData.PlayerUsername));
        }

        // Guild raiders are added only when guild data is loaded and the static ShowGuildMembers
        // setting allows it.
        if (PlayerData.GuildRaidersData != null && TelriVik.GameServices.PlayerData.ShowGuildMembers)
        {
            foreach (var guildRaiderData in PlayerData.GuildRaidersData.raiders)
            {
                var isRaiderInAccountAlready =  GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Any(accountRaider => accountRaider.raiderData.tokenId.Equals(guildRaiderData.tokenId));
                if (isRaiderInAccountAlready) continue;
                GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Add(new LoadedRaider(guildRaiderData, true, guildRaiderData.username));
            }
        }
        //Sort the account Index
        SortRaiderByFavorites();
    }

    /// <summary>
    /// Moves favourites to the front, leaving other raiders in their order. Each insert at index 0
    /// reverses the favourites: favourites A then B end up as B, A at the head.
    /// </summary>
    private static void SortRaiderByFavorites()
    {
        var favoriteRaidersId = ServiceLocator.Get<PlayerData>().Favorites;
        var raiders = new List<LoadedRaider>();
        // Favourites are collected first because removing from RaidersInAccount inside this
        // foreach would throw.
        foreach (var loadedRaider in GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount)
        {
            if (!favoriteRaidersId.Contains(loadedRaider.raiderData.tokenId.ToString())) continue;
            var r = loadedRaider;
            raiders.Add(r);
        }
        for (var i = 0; i < raiders.Count; i++)
        {
            GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Remove(raiders[i]);
            GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Insert(0, raiders[i]);
        }
    }

    /// <summary>
    /// Callback for DownloadRaiderData
    /// </summary>
    /// <param name="raiderData"></param>
    private static void UpdateRaiderInfo(string raiderData)
    {
        var restData = JsonConvert.DeserializeObject<RaiderData>(raiderData);
        // The new copy keeps the active raider's guild flag, because the downloaded data alone
        // does not set it.
        var updatedRaider = new LoadedRaider(restData, GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit());
        GameManager.PlayerRaiders.UpdateRaiderMetaData(updatedRaider);
        GameManager.PlayerRaiders.UpdateRaiderInventory(updatedRaider);
        // Restrictions are written straight onto the active raider object.
        GameManager.PlayerRaiders.ActiveRaider.raiderData.restrictions = restData.restrictions;
    }
    /// <summary>
    /// When there is no active raider, nothing is downloaded and the callback is never invoked.
    /// </summary>
    private void Refresh(Action callback = null)
    {
        if (GameManager.PlayerRaiders.ActiveRaider != null)
        {
            
            ServiceLocator.Get<BackendService>().DownloadRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), s
                =>
            {
                UpdateRaiderInfo(s);
                callback?.Invoke();
            });
        }
        
    }
}
