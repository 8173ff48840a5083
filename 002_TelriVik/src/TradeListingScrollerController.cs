/*
 * Lists trades in an EnhancedScroller with a dropdown filter. SetItemData keeps the full set in
 * _backupList and DoFilter derives the shown subset from it by the selected option's text, so
 * changing the filter needs no new download. Each row is told whether this account owns the
 * proposing raider, and gets CallParentRefresh so a successful action reloads the whole list
 * through RefresherDelegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TelriVik.Data;
using TelriVik.GameServices;
using EnhancedUI.EnhancedScroller;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

public class TradeListingScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    private List<Trade> _data;
    public EnhancedScroller myScroller;
    public TradeRow tradeListingPrefab;
    public TMP_Text emptyCue;
    /// <summary>
    /// Token ids of this account's raiders, captured on enable; a trade whose proposer id is in
    /// here is shown as our proposal.
    /// </summary>
    private List<int> _myRaiderIds;
    private List<Trade> _backupList;
    public TMP_Dropdown filterDropdown;
    public RefreshTradesDelegate RefresherDelegate;

    void CallParentRefresh()
    {
        // Invoked without a null check, so RefresherDelegate must be assigned before any row
        // completes an action.
        RefresherDelegate();
    }

    void OnEnable()
    {
        _myRaiderIds = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Select(r => r.raiderData.tokenId).ToList();
    }

    public void DoFilter()
    {
        // Matching is on the visible option text, so an option whose text matches no case leaves
        // the shown list as it was; DoFilter also needs SetItemData to have filled _backupList.
        string selectedOption = filterDropdown.options[filterDropdown.value].text;

        switch (selectedOption)
        {
            case "All Trades":
                Setter(_backupList);
                break;
            case "Pending":
                // Pending here also needs an expiry of now or later; pending trades past expiry
                // are listed under Failures and --Expired.
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.Pending && DateTime.Parse(t.expiresAt) >= DateTime.Now));
                break;
            case "Completed":
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.Completed));
                break;
            case "Failures":
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.UnableToComplete ||
                                                t.status == (int)Trade.TradeStatus.Cancelled ||
                                                t.status == (int)Trade.TradeStatus.Rejected ||
                                                (t.status == (int)Trade.TradeStatus.Pending && DateTime.Parse(t.expiresAt) <= DateTime.Now)));
                break;
            case "--Rejected":
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.Rejected));
                break;
            case "--Cancelled":
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.Cancelled));
                break;
            case "--Unable":
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.UnableToComplete));
                break;
            case "--Expired":
                Setter(_backupList.FindAll(t => t.status == (int)Trade.TradeStatus.Pending && DateTime.Parse(t.expiresAt) <= DateTime.Now));
                break;
        }
    }

    public void SetItemData(IEnumerable<Trade> items)
    { 
        // A copy of the full set is kept so every filter starts from all trades.
        _backupList = new List<Trade>(items);
        DoFilter();
    }

    void Setter(IEnumerable<Trade> items)
    {
        _data = items.ToList();
        // The empty cue shows only when the filter leaves no trades.
        emptyCue.enabled = _data.Count == 0;
        myScroller.Delegate = this;
        myScroller.ReloadData();
    }

    #region ScrollView

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row is a fixed 125 units tall.
        return 125;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(tradeListingPrefab) as TradeRow;
        var data = _data[dataIndex];
    // Rows are recycled, so SetData rewrites the whole row; the bool is true when the proposer's
    // raider is in this account.
    cellView.SetData(data, _myRaiderIds.Contains(data.proposer_token_id));
        cellView.CallRefreshOnParent = CallParentRefresh;
        return cellView;
    }

    #endregion
}
