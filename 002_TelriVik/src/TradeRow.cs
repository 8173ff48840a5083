/*
 * Displays one trade as a scroller row and lets the user act on it. SetData puts our raider's side
 * on the left and the other raider's on the right, shows expiry and status, and chooses which
 * buttons appear. ActionClicked sets the new status on the trade and sends it through
 * BackendService; success clears the busy flag, asks the parent list to reload and downloads fresh
 * data for the recipient raider, while failure re-enables the buttons and logs the error.
 */
using System;
using TMPro;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using EnhancedUI.EnhancedScroller;
using UI.Guild;
using UnityEngine;
using UnityEngine.UI;

public class TradeRow : EnhancedScrollerCellView
{
    public TMP_Text timeCueText;
    public TradeSide leftSide;
    public TradeSide rightSide;
    public TMP_Text initiatorCue;
    public GameObject positiveButton;
    public GameObject negativeButton;
    public TMP_Text statusCue;
    public ButtonClickedDelegate CallRefreshOnParent;
    private Trade _thisTrade;
    private bool _isTheProposer;
    /// <summary>
    /// Set while an update request is pending; it ignores further clicks until a success or failure
    /// callback clears it.
    /// </summary>
    private bool _requestInProgress;
    
    public void SetData(Trade data, bool isProposer)
    {
        _thisTrade = data;
        _isTheProposer = isProposer;
        Trade.TradeStatus thisStatus = (Trade.TradeStatus)data.status;
        Debug.Log("Trade is " + data);
        var timeDiff = DateTime.Parse(data.expiresAt) - DateTime.Now;
        // Over 100 hours shows whole days, else whole hours, both rounded down; e.g. 130 hours
        // gives "5 days", 30.5 hours gives "30 hours".
        var timeRemaining = timeDiff.TotalHours > 100
            ? $"{Math.Floor(timeDiff.TotalDays)} days"
            : $"{Math.Floor(timeDiff.TotalHours)} hours";
        timeCueText.text = "Expires: " + timeRemaining;
        // Our raider is the proposer or the recipient depending on isProposer; its inventory and
        // data feed both sides below.
        var myRaider = GameManager.PlayerRaiders.AccountRaiders.GetRaiderById( isProposer ? data.proposer_token_id : data.recipient_token_id);
        if (isProposer)
        {
            //if proposer, inventory is ours accurately
            leftSide.InitWithData(data, $"My Raider #{data.proposer_token_id}", data.offered_items, myRaider.raiderData.inventory);
            // Only the left side gets an inventory, so only our items can show the equipped cue;
            // the right side gets our raider data so items we would receive are bordered red when
            // our level is too low.
            rightSide.InitWithData(data, $"Their Raider #{data.recipient_token_id}", data.desired_items, null, myRaider.raiderData);
        }
        else
        {
            //we need to specify on this side
            leftSide.InitWithData(data, $"My Raider #{data.recipient_token_id}", data.desired_items, myRaider.raiderData.inventory);
            rightSide.InitWithData(data, $"Their Raider #{data.proposer_token_id}", data.offered_items, null, myRaider.raiderData);
        }

        initiatorCue.text = isProposer ? "My proposal" : "Received proposal";
        // Buttons and cues are reset first because a recycled row may still show the previous
        // trade's state.
        positiveButton.SetActive(false);
        negativeButton.SetActive(false);
        statusCue.enabled = false;
        timeCueText.enabled = false;

        switch (thisStatus)
        {
            case Trade.TradeStatus.Pending:
                timeCueText.enabled = true;
                // An expired pending trade shows "Expired" and no buttons.
                if (data.HasExpired())
                {
                    timeCueText.text = "Expired";
                    break;
                }
                // The proposer may only cancel; the recipient sees both buttons, the negative one
                // labelled Reject.
                if (isProposer)
                {
                    negativeButton.SetActive(true);
                    SetTextForButton(negativeButton, "Cancel");
                    break;
                }

                positiveButton.SetActive(true);
                negativeButton.SetActive(true);
                SetTextForButton(negativeButton, "Reject");
                break;
            case Trade.TradeStatus.Cancelled:
                statusCue.enabled = true;
                statusCue.text = "Cancelled";
                break;
            case Trade.TradeStatus.Rejected:
                statusCue.enabled = true;
                statusCue.text = "Rejected";
                break;
            case Trade.TradeStatus.Completed:
                statusCue.enabled = true;
                statusCue.text = "Completed";
                break;
            case Trade.TradeStatus.UnableToComplete:
                statusCue.enabled = true;
                statusCue.text = "Unable to complete";
                break;
            // An unknown status code is shown as text rather than hidden.
            default:
                statusCue.enabled = true;
                statusCue.text = $"Invalid code {data.status}";
                break;
        }

    }

    private static void SetTextForButton(GameObject button, string newText)
    {
        button.GetComponentInChildren<TMP_Text>().text = newText;
    }

    static void SetStateOnButton(GameObject obj, bool interactiveState)
    { 
        // Passing true also finds a Button on an inactive object, so hidden buttons are updated
        // too.
        obj.GetComponentInChildren<Button>(true).interactable = interactiveState;
    }

    void ProcessFailedSale(string someText)
    {
        _requestInProgress = false;
        SetStateOnButton(negativeButton, true);
        SetStateOnButton(positiveButton, true);
        ServiceLocator.Get<LoggerService>().LogError(someText);
    }

    void HandleSuccessfulTrade()
    {
        _requestInProgress = false;
        // Reloads the whole list, which rebuilds this row from the new data.
        CallRefreshOnParent();
        ServiceLocator.Get<BackendService>().DownloadRaiderData(_thisTrade.recipient_token_id.ToString(), UpdateRaiderInfo);
    }

    static void UpdateRaiderInfo(string raiderData)
    {
        // Builds a LoadedRaider from the downloaded JSON, paired with the active raider's guild
        // data, and hands it to PlayerRaiders to update the inventory.
        LoadedRaider updateRaider = new LoadedRaider(JsonUtility.FromJson<RaiderData>(raiderData), GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit());
        GameManager.PlayerRaiders.UpdateRaiderInventory(updateRaider);
    }

    public void ActionClicked(bool val)
    {
        if (_requestInProgress) return;
        _requestInProgress = true;
        Debug.Log($"VAL WAS {val}");
        SetStateOnButton(negativeButton, false);
        SetStateOnButton(positiveButton, false);
        // True completes the trade; false cancels it when we proposed it or rejects it when we
        // received it.
        if (val)
        {
            _thisTrade.status = (int)Trade.TradeStatus.Completed;
        }
        else
        {
            _thisTrade.status = _isTheProposer ?
                (int)Trade.TradeStatus.Cancelled : (int)Trade.TradeStatus.Rejected;
        }
        // The status is written on the row's trade object before the request; the coroutine runs
        // on this component.
        StartCoroutine(ServiceLocator.Get<BackendService>().UpdateTrade(_thisTrade, HandleSuccessfulTrade, ProcessFailedSale));
    }
}
