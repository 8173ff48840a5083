/*
 * Runs a two-sided trade screen: the player's selected raider and a raider found by a typed token
 * id each have their inventory downloaded from the backend into a scroller panel. Clicks in a
 * panel report inventory indices, which become the offered or desired item lists. The trade button
 * is enabled only while both lists are non-empty. Submitting sends a Trade built from those lists
 * and both token ids to the backend, and on success the screen returns to the trade home scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Data;
using TelriVik.Core;
using TelriVik.GameServices;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeUI : MonoBehaviour
{
    /// <summary>
    /// These are the inventories shown in each panel; the index lists passed to ReceiveUpdate are
    /// positions in these lists.
    /// </summary>
    private List<InventoryItem> _myInventory = new List<InventoryItem>();
    private List<InventoryItem> _theirInventory = new List<InventoryItem>();
    private List<Item> _offeredItems = new List<Item>();
    private List<Item> _desiredItems = new List<Item>();

    /// <summary>
    /// Stays -1 until a proposer raider is chosen, and AttemptTradeSubmittal refuses to submit
    /// while it is -1.
    /// </summary>
    private int _myTokenId = -1;

    [SerializeField]
    private TMP_InputField tokenInputField;

    [SerializeField]
    private TMP_Dropdown myRaidersDropdown;

    public ScrollerController myPanel;
    public ScrollerController theirPanel;

    [SerializeField]
    private Button tradeButton;

    [SerializeField]
    private Button searchButton;

    private RaiderData _myCurrentRaider;

    /// <summary>
    /// Upper bound on the number of items per side, checked in AttemptTradeSubmittal.
    /// </summary>
    public const int TradeSideMax = 5;

    /// <summary>
    /// Maps panel indices to items: for example, isMe with [0, 2] sets _offeredItems to the items
    /// at positions 0 and 2 of _myInventory, and any repeated index throws.
    /// </summary>
    private void ReceiveUpdate(List<int> items, bool isMe)
    {
        if (items.Count != items.Distinct().Count())
        {
            throw new Exception("Duplicates");
        }
    
        if (isMe)
        {
            _offeredItems = items.Select((someIndex) => _myInventory[someIndex].item).ToList();
        }
        else
        {
            _desiredItems = items.Select((someIndex) => _theirInventory[someIndex].item).ToList();
        }

        tradeButton.interactable = _offeredItems.Any() && _desiredItems.Any();
    }

    /// <summary>
    /// Any change to the recipient text drops the current recipient's inventory and desired items,
    /// so a stale selection can't be submitted against a new token id.
    /// </summary>
    public void SearchUpdate(string text)
    {
        searchButton.interactable = string.IsNullOrWhiteSpace(text) ? false : true;
        _desiredItems.Clear();
        tradeButton.interactable = false;
        theirPanel.SetItemData(new List<InventoryItem>());
        theirPanel.myScroller.ReloadData();
    }

    public void GetRecipient(bool forMe)
    {
        int raiderTokenId = -1;
        if (forMe)
        {
            _offeredItems.Clear();
            _myInventory.Clear();
            // The dropdown options are built in RaidersInAccount order in Start, so the selected
            // index picks the same raider.
            raiderTokenId = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[myRaidersDropdown.value].raiderData.tokenId;
            _myCurrentRaider = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[myRaidersDropdown.value].raiderData;
            _myTokenId = raiderTokenId;
            myPanel.SetItemData(_myInventory);
        }
        else
        {
            _desiredItems.Clear();
            _theirInventory.Clear();
            theirPanel.SetItemData( _theirInventory );
            var val = tokenInputField.text.Trim();
            if (string.IsNullOrWhiteSpace(val))
            {
                return;
            }

            // Typing the selected raider's own token id leaves the recipient side empty.
            if (val == _myTokenId.ToString())
            {
                return;   
            }
            raiderTokenId = int.Parse(val);
            // A recipient owned by this account gets the "Complete Trade" label, and any other
            // token id gets "Submit Trade".
            if (GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Find((raider) => raider.raiderData.tokenId == int.Parse(val)) != null)
            {
                SetButtonText("Complete Trade");
            }
            else
            {
                SetButtonText("Submit Trade");
            }
        }
        RecipientGrab(forMe, raiderTokenId);
    }

    private void RecipientGrab(bool forMe, int tokenId)
    {
        Debug.Log($"Grab called! for {forMe}");
        StartCoroutine(DoRecipientDownload(forMe, tokenId));
    }

    /// <summary>
    /// Polls the backend task once per frame. Only a non-null result with a name fills a panel, so
    /// an unknown token id leaves the cleared panel empty.
    /// </summary>
    private IEnumerator DoRecipientDownload(bool forMe, int tokenId)
    {
        var buttonTxt = searchButton.GetComponentInChildren<TMP_Text>();
        // Only the recipient search shows the "Searching" label on the search button while the
        // lookup runs.
        if (!forMe)
        {
            buttonTxt.text = "Searching";
        }
        var getRaiderTask = ServiceLocator.Get<BackendService>().LoadRaiderData<RaiderData>(tokenId.ToString());
        yield return new WaitUntil(() => getRaiderTask.IsCompleted);

        if (!forMe)
        {
            buttonTxt.text = "Search";
        }
        // handle results

        var result = getRaiderTask.Result;
        if (result != null && result.name != null)
        {
            HandleRecipientSet(forMe, result);
        }

        yield return null;
    }

    bool IsSelfTrade()
    {
        var val = tokenInputField.text.Trim();
        // Returns true when the typed token id belongs to one of this account's raiders;
        // non-numeric text makes int.Parse throw.
        return GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Find((raider) => raider.raiderData.tokenId == int.Parse(val)) != null;
    }

    private void HandleRecipientSet(bool forMe, RaiderData raider)
    {
        if (forMe)
        {
            _myInventory = raider.inventory;
            myPanel.SetItemData(_myInventory);
            myPanel.myScroller.ReloadData();
        }
        else
        {
            _theirInventory = raider.inventory;
            theirPanel.SetItemData(_theirInventory);
        }
        
        theirPanel.myScroller.ReloadData();
    }

    public void Exit()
    {
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.TradeHome);
    }

    private void Start()
    {
        myRaidersDropdown.options.Clear();
        // Both panels report selections to ReceiveUpdate, and both read the proposer's raider
        // through GetMyCurrentRaider.
        myPanel.ItemsUpdateClicked = ReceiveUpdate;
        theirPanel.ItemsUpdateClicked = ReceiveUpdate;
        myPanel.GetRaiderViaDelegate = GetMyCurrentRaider;
        theirPanel.GetRaiderViaDelegate = GetMyCurrentRaider;
        myRaidersDropdown.AddOptions(GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Select((loadedRaider) =>
            new TMP_Dropdown.OptionData {text = $"(#{loadedRaider.raiderData.tokenId}) {loadedRaider.raiderData.name} - Level {loadedRaider.raiderData.level}" }).ToList());

        // A raider id requested by another scene is used once and then reset to -1, so later
        // visits start from the default selection.
        if (GameManager.TradeManager.raiderIdToLoadOnStart != -1)
        {
            var desiredRaiderIndex = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.FindIndex((raider) =>
                raider.raiderData.tokenId == GameManager.TradeManager.raiderIdToLoadOnStart);
            GameManager.TradeManager.raiderIdToLoadOnStart = -1;
            myRaidersDropdown.value = desiredRaiderIndex;
        }

        // With no raiders in the account there is nothing to offer, so the screen exits to the
        // trade home scene.
        if (myRaidersDropdown.options.Count >= 1)
        {
            GetRecipient(true);
            return;
        }
        Exit();
    }

    private RaiderData GetMyCurrentRaider()
    {
        return _myCurrentRaider;
    }

    private static double GetAurumValue()
    {
        if (GameManager.StashCurrency.Balance.BalanceCurrency.TryGetValue("AURUM", out var balance))
        {
            // Balances are integer strings scaled down by 10^18: for example,
            // "2500000000000000000" gives 2.5.
            return (double) System.Numerics.BigInteger.Parse(balance) / (Math.Pow(10, 18));
        }

        return 0;
    }
    
    public void AttemptTradeSubmittal()
    {
        // Both sides need from 1 to TradeSideMax items, and a proposer must be loaded.
        if (_offeredItems.Count == 0) return;
        if (_desiredItems.Count == 0) return;
        if (_offeredItems.Count > TradeSideMax) return;
        if (_desiredItems.Count > TradeSideMax) return;
        if (_myTokenId == -1) return;

        SetButtonText("Creating...");
        tradeButton.interactable = false;

        var newTrade = new Trade()
        {
            offered_items = _offeredItems,
            desired_items = _desiredItems,
            proposer_token_id = _myTokenId, 
            recipient_token_id = int.Parse(tokenInputField.text),
            status = SQTradingStatus.Prepped,
        };

        // The fee check applies only when the recipient is one of this account's raiders; failing
        // it returns with the trade button still disabled.
        if (IsSelfTrade())
        {
            if (GetAurumValue() < GameManager.TradeManager.tradeFee)
            {
                SetButtonText("Not Enough AURUM");
                return;
            }
        }
        
        // The backend coroutine calls HandedPersistedTrade on success, which leaves the screen, or
        // ProcessFailedTradeCreation on failure.
        StartCoroutine(ServiceLocator.Get<BackendService>().CreateTrade(newTrade, HandedPersistedTrade, ProcessFailedTradeCreation));
    }

    /// <summary>
    /// Re-enables the trade button two seconds after a failed creation so the player can try again.
    /// </summary>
    private IEnumerator ResetButton()
    {
        yield return new WaitForSeconds(2);
        tradeButton.interactable = true;
        SetButtonText("Submit trade");
    }

    private void ProcessFailedTradeCreation(string text)
    {
        SetButtonText("Sorry, error");
        StartCoroutine(ResetButton());
    }

    private void SetButtonText(string text)
    {
        tradeButton.GetComponentInChildren<TMP_Text>().text = text;
    }

    private void HandedPersistedTrade(string text)
    {
        Exit();
    }
}
