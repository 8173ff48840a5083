/*
 * Drives the trade listing screen. Start loads the trades and the per-trade fee and hands
 * RefreshTrades to the listing controller so rows can request a reload after an action.
 * RefreshTrades disables the refresh button until the success or error callback re-enables it, and
 * updates the shown aurum balance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using TelriVik.Data;
using TelriVik.GameServices;
using Newtonsoft.Json;
using TMPro;
using UI.Guild;
using UnityEngine;
using UnityEngine.UI;

public class TradeHome : MonoBehaviour
{
    public TMP_Text aurumText;
    public TMP_Text feeText;
    public TradeListingScrollerController listingController;
    public Button refreshButton;

    public void RefreshTrades()
    {
        refreshButton.interactable = false;
        GameManager.TradeManager.RefreshTradesDelegate(SetTrades, RefreshErrorCallback);
        UpdateAurumBalance();
    }

    public void Exit()
    {
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.MainMenu);
    }

    public void OpenTrading()
    {
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.TradeCreation);
    }

    void RefreshErrorCallback()
    {
        refreshButton.interactable = true;
    }


    void Start()
    {
        RefreshTrades();
        GameManager.TradeManager.GetInfo((fee) => { SetTradeInfo(fee); });
        listingController.RefresherDelegate = RefreshTrades;
    }

    void SetTradeInfo(int fee)
    {
        feeText.text = "Aurum fee per trade: " + fee;
    }

    void SetTrades(List<Trade> freshTrades)
    {
        // A destroyed Unity object tests false, so a reply arriving after the scene is gone is
        // ignored.
        if (refreshButton)
        {
            refreshButton.interactable = true;

            listingController.SetItemData(freshTrades);
        }
    }

    double GetAurumValue()
    {
        if (GameManager.StashCurrency.Balance.BalanceCurrency.TryGetValue("AURUM", out var aurumBalance))
        {
            // The balance is a base-unit integer string scaled by 10^18; e.g.
            // "2500000000000000000" gives 2.5, shown as "2.50".
            return (double)BigInteger.Parse(aurumBalance) / Math.Pow(10, 18);
        }

        return 0;
    }

    void UpdateAurumBalance()
    {
        if (GetAurumValue() > 0)
            aurumText.text = GetAurumValue().ToString("F2", CultureInfo.InvariantCulture);
        else
            aurumText.text = "0.00";
    }
}
