/*
 * Shows a popup of stash items and currency balances read from GameManager.StashCurrency,
 * refreshing both every time the component is enabled. Buying goes through SendSpendToServer: it
 * checks the Aurum balance, updates the local stash and display at once, and sends the purchase to
 * the backend. When the backend answers, stash and balance are downloaded again so the server's
 * figures replace the local ones. A warning object is shown for two seconds when a purchase cannot
 * be afforded or the backend reports payment required.
 */
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TelriVik.GameServices.Models;

public class StashManager : PopupManager
{
    [SerializeField] private Transform _stashParent;
    [SerializeField] private Transform _currenciesParent;
    [SerializeField] private List<StashDataCardUI> _allStash = new List<StashDataCardUI>();
    [SerializeField] private List<StashDataCardUI> _allBalance = new List<StashDataCardUI>();
    [SerializeField] private GameObject _stashCard;
    [SerializeField] private GameObject _stashWarning;
    [SerializeField] private TMP_Text _aurumText;

    public void OnEnable()
    {
        ResetAllData();
    }

    private void ResetAllData()
    {
        LoadStash();
        LoadCurrencies();
    }

    private void LoadStash()
    {
        Stash stash = GameManager.StashCurrency.Stash;

        foreach (StashDataCardUI cardUI in _allStash)
        {
            // The icon URL is set only while the card has no sprite yet. It is built from the
            // stash asset base, the upper-cased internal name and .png.
            if (cardUI.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite == null)
            {
                cardUI.transform.GetChild(0).GetChild(0).GetComponent<LoadSpriteFromURL>().url = TelriVik.GameConstants.AssetsConstants.StashAssets + cardUI.InternalName.ToUpper() + ".png";
            }

            cardUI.NameText.text = CheckRealName(cardUI.InternalName);
            // Price is the unit price times the card's count: the dungeon key at 25 with a count
            // of 4 shows 100. Names not listed in CheckPrice price at 0.
            cardUI.PriceText.text = (int.Parse(CheckPrice(cardUI.InternalName)) * cardUI.count).ToString();

            // A null ProductsStash leaves every amount text as it was. A card with no matching key
            // also keeps its previous text.
            if (stash.ProductsStash != null)
            {
                foreach (var product in stash.ProductsStash)
                {
                    if (cardUI.InternalName == product.Key)
                    {
                        cardUI.AmountText.text = $"Your Balance: {product.Value}";
                        break;
                    }
                }
            }
        }
    }

    private void LoadCurrencies()
    {
        Balance balance = GameManager.StashCurrency.Balance;

        if (balance.BalanceCurrency.TryGetValue("AURUM", out string value))
        {
            // Aurum is held as an integer string in units of 10^-18, so "1500000000000000000"
            // becomes 1.5 and is shown as "1.50". InvariantCulture keeps the period as the decimal
            // separator.
            double currency = (double)BigInteger.Parse(value) / System.Math.Pow(10, 18);
            _aurumText.text = currency.ToString("F2", CultureInfo.InvariantCulture);
        }
        else
        {
            _aurumText.text = "0.00";
        }

        foreach (StashDataCardUI cardUI in _allBalance)
        {
            if (cardUI.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite == null)
            {
                // Currency icon names are lower-cased, unlike the upper-cased stash icon names.
                cardUI.transform.GetChild(0).GetChild(0).GetComponent<LoadSpriteFromURL>().url = TelriVik.GameConstants.AssetsConstants.Currencies + cardUI.InternalName.ToLower() + ".png";
            }

            cardUI.NameText.text = CheckRealName(cardUI.InternalName);

            foreach (var currency in balance.BalanceCurrency)
            {
                if (currency.Key == cardUI.InternalName)
                {
                    // Only Aurum is scaled by 10^18; other currency values are shown as stored.
                    if (currency.Key == "AURUM")
                    {
                        double currencyToShow = (double)BigInteger.Parse(currency.Value) / System.Math.Pow(10, 18);
                        cardUI.AmountText.text = "Your Balance: " + currencyToShow.ToString("F2", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        cardUI.AmountText.text = "Your Balance: " + currency.Value;
                    }
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Maps internal names to display names; any name not listed gets an empty string.
    /// </summary>
    private static string CheckRealName(string internalname)
    {
        switch (internalname)
        {
            case "GAME_DUNGEON_KEY_0001":
                return "Dungeon Key";
            case "GAME_SCROLL_OF_KNOWLEDGE_0002":
                return "Scroll of Knowledge";
            case "MINOR_HEALTH_POTION":
                return "Minor Health Potion";
            case "BASIC_HEALTH_POTION":
                return "Basic Health Potion";
            case "MINOR_DAMAGE_POTION":
                return "Minor Damage Potion";
            case "BASIC_DAMAGE_POTION":
                return "Basic Damage Potion";
            case "AURUM":
                return "Aurum";
            case "SHARD":
                return "Shard";
            case "ASH":
                return "Ash";
            case "WOOD":
                return "Wood";
            case "IRON":
                return "Iron";
            case "GRAPHITE":
                return "Graphite";
            case "GOLD":
                return "Gold";
            case "LOBSTER":
                return "Lobster";
            case "MINNOW":
                return "Minnow";
            case "APPLE":
                return "Apple";
            case "CHEESE":
                return "Cheese";
            case "LOAF":
                return "Loaf";
            default:
                return "";
        }
    }

    /// <summary>
    /// Returns the unit price as text, which LoadStash parses with int.Parse; any name not listed
    /// costs 0.
    /// </summary>
    public string CheckPrice(string internalName)
    {
        switch (internalName)
        {
            case "GAME_DUNGEON_KEY_0001":
                return "25";
            case "GAME_SCROLL_OF_KNOWLEDGE_0002":
                return "250";
            default:
                return "0";
        }
    }

    public void SendSpendToServer(string sku, int count, int price)
    {
        // The stash is updated locally before the server call so the new count shows immediately.
        // The later download replaces it with the server's data.
        if(CheckToBuy(price))
        {
            Stash stash = GameManager.StashCurrency.Stash;

            if (stash.ProductsStash != null)
            {
                if (stash.ProductsStash.TryGetValue(sku, out _))
                {
                    stash.ProductsStash[sku] += count;
                }
                else
                {
                    stash.ProductsStash.Add(sku, count);
                }
            }
            else
            {
                // A null ProductsStash is created on the first purchase.
                stash.ProductsStash = new Dictionary<string, int>();
                stash.ProductsStash.Add(sku, count);
            }
            LoadStash();

            SpendData spendData = new SpendData(sku, count);

            // The request body is the JSON of SpendData, with sku and count keys, and
            // DownloadStashData runs as the response callback.
            ServiceLocator.Get<BackendService>().PurchaseStashItem(JsonConvert.SerializeObject(spendData), DownloadStashData);
        }
        else
        {
            OpenWarning();
        }
    }

    private bool CheckToBuy(int price)
    {
        // price is compared with the whole Aurum amount and is not multiplied by count. On success
        // the displayed Aurum drops at once: with 30.00 held and a price of 25 it shows "5.00".
        // The stored balance string stays unchanged until the balance is downloaded again. No
        // AURUM entry means the purchase is refused.
        if (GameManager.StashCurrency.Balance.BalanceCurrency.TryGetValue("AURUM", out string value))
        {
            if ((double)BigInteger.Parse(value) / System.Math.Pow(10, 18) >= price)
            {
                _aurumText.text = ((double)BigInteger.Parse(value) / System.Math.Pow(10, 18) - price).ToString("F2", CultureInfo.InvariantCulture);
                return true;
            }
        }
        return false;
    }

    private void DownloadStashData(string callbackString = "")
    {
        // A 402 response only adds the warning. Both branches re-download stash and balance, so
        // the local changes made before sending are replaced.
        if(callbackString == "HTTP/1.1 402 Payment Required") 
        {
            OpenWarning();
            ServiceLocator.Get<BackendService>().DownloadStashData(UpdateStashUI);
            ServiceLocator.Get<BackendService>().DownloadBalanceData(UpdateBalanceUI);
        }
        else
        {
            ServiceLocator.Get<BackendService>().DownloadStashData(UpdateStashUI);
            ServiceLocator.Get<BackendService>().DownloadBalanceData(UpdateBalanceUI);
        }
    }

    private void UpdateStashUI(string stashData)
    {
        // The downloaded text is stored through PlayerData before the cards are redrawn.
        ServiceLocator.Get<PlayerData>().SetStashData(stashData);

        LoadStash();
    }

    private void UpdateBalanceUI(string balanceData)
    {
        ServiceLocator.Get<PlayerData>().SetBalanceData(balanceData);

        LoadCurrencies();
    }

    private void OpenWarning()
    {
        // Cancelling first restarts the two-second timer on repeated warnings, so an earlier
        // pending close cannot hide the new warning early. CloseWarning is invoked by name, so
        // renaming that method breaks this without a compile error.
        CancelInvoke("CloseWarning");

        _stashWarning.SetActive(true);

        Invoke("CloseWarning", 2f);
    }

    private void CloseWarning()
    {
        _stashWarning.SetActive(false);
    }

    /// <summary>
    /// Payload for PurchaseStashItem; Newtonsoft serializes its public fields under the keys sku
    /// and count.
    /// </summary>
    private class SpendData
    {
        public string sku;
        public int count;

        public SpendData(string newSku, int amount)
        {
            sku = newSku;
            count = amount;
        }
    }
}
