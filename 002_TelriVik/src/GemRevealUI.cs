/*
 * Runs a screen where the player reveals unrevealed gems and fuses gem stacks for a chosen raider.
 * Both raider dropdowns list the account's raiders in the same order, so a dropdown index maps
 * straight to a raider token id. A reveal runs a coroutine that calls the backend once per
 * requested gem and lays each revealed gem into rows, then reloads balances and gem counts. Fusing
 * is started from the fuse list's callback. A single busy flag keeps reveal and fuse requests from
 * overlapping.
 */
using TelriVik;
using TelriVik.Core;
using TelriVik.Data;
using Enums;
using TelriVik.GameServices;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GemRevealUI : MonoBehaviour
{
    /// <summary>
    /// Set while a reveal or fuse is outstanding; CallFuse and StartSale return at once while it is
    /// true.
    /// </summary>
    private bool _requestInProgress = false;
    /// <summary>
    /// Number of gems one press reveals, and also the minimum remaining balance that enables the
    /// reveal button.
    /// </summary>
    [SerializeField] private int _revealAmount = 1;
    [SerializeField] TMP_Dropdown revealRaidersDropdown;
    [SerializeField] TMP_Dropdown fuseRaidersDropdown;
    [SerializeField] TMP_Dropdown GemRevealAmountDropDown;
    [SerializeField] TMP_Text gemsLeft;
    [SerializeField] Button revealButton;
    public FuseScrollerController controller;
    [SerializeField] private GameObject _gemRevealRowPrefab;
    [SerializeField] private GameObject _gemRevealItemPrefab;
    [SerializeField] private GameObject _viewContent;

    /// <summary>
    /// Largest number of revealed gems placed in one row before a new row is started.
    /// </summary>
    private const int _rowAmount = 5;
    private Coroutine _revealRoutine;

    void Start()
    {
        revealRaidersDropdown.options.Clear();
        // Each option reads like "(#12) Name - Level 3". The list order matches RaidersInAccount,
        // which CallFuse and the reveal routine rely on when they index by dropdown value.
        List<TMP_Dropdown.OptionData> _dropDownData = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Select(
            loadedRaider => new TMP_Dropdown.OptionData(){text = $"(#{loadedRaider.raiderData.tokenId}) {loadedRaider.raiderData.name} - Level {loadedRaider.raiderData.level}"}
            ).ToList();
        revealRaidersDropdown.AddOptions(_dropDownData);

        fuseRaidersDropdown.options.Clear();
        fuseRaidersDropdown.AddOptions(_dropDownData);

        // Connects the fuse list's button clicks to this screen before the first gem-count
        // download fills that list.
        controller.FuseCall = CallFuse;
        UpdateButtonState();
        GetGemCountInfo();
    }

    private void CallFuse(string internalName, string rarity) {
        // A click is dropped while any request runs. Both result handlers clear the flag, and a
        // success also reloads gem counts so the list shows the new stacks.
        if (_requestInProgress) return;
        _requestInProgress = true;
        int chosenRaiderIndex = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[fuseRaidersDropdown.value].raiderData.tokenId;
        ServiceLocator.Get<BackendService>().UploadFuseRequest(internalName, rarity, chosenRaiderIndex, ProcessFuse, ProcessFailedFuse);
    }

    private void ProcessFailedFuse(string obj)
    {
        _requestInProgress = false;
        Debug.Log(obj);
    }
    private void ProcessFuse(string obj)
    {
        _requestInProgress = false;
        GetGemCountInfo();
    }

    private void HandleGemUpdate(string text) {
        // The response maps keys of the form internalName-rarity to counts, and the fuse
        // controller splits those keys on the hyphen.
        Dictionary<string, int> itemDictionary = JsonConvert.DeserializeObject<Dictionary<string, int>>(text);
        controller.SetItemData(itemDictionary);
    }

    private static void HandleGemUpdateFailure(string text) {
    }

    private void GetGemCountInfo() {
        var backendService = ServiceLocator.Get<BackendService>();
        backendService.DownloadGemCountInfo(HandleGemUpdate, HandleGemUpdateFailure);
    }

    public void Exit() {
        GameManager.ScenesTransition.ChangeToScene(ESceneID.MainMenu);
    }

    private static double GetGemsRemaining() {
        var instance = GameManager.StashCurrency;
        // The balance is stored as an integer string, parsed as a BigInteger and then converted to
        // double; a missing entry counts as zero.
        if (instance.Balance.BalanceCurrency.TryGetValue("UNREVEALED_GEM", out var bal)) {
            return (double)BigInteger.Parse(bal);
        }
        return 0;
    }

    private void UpdateButtonState() {
        var count = GetGemsRemaining();
        gemsLeft.text = $"Gems Remaining: {count}";
        // With 3 gems left and a reveal amount of 5, the button is disabled; with 5 or more left,
        // it is enabled.
        revealButton.interactable = count >= _revealAmount;
    }

    //############## SALE Stuff

    public void StartSale()
    {
        // Destroys the rows from the previous run so the grid shows only the gems from this run.
        if (_requestInProgress) return;
        var x = _viewContent.transform.childCount;
        for (int i = 0; i < x; i++) {
            Destroy(_viewContent.transform.GetChild(i).gameObject);
        }
        _revealRoutine = StartCoroutine(StartRevealGemsMultiple());
    }

    private IEnumerator StartRevealGemsMultiple() {
        SetButtonText("Revealing...");
        revealButton.interactable = false;
        _requestInProgress = true;
        Debug.Log("Cur val" + revealRaidersDropdown.value);
        int chosenRaiderIndex = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[revealRaidersDropdown.value].raiderData.tokenId;
        
        // Each reveal waits for the previous backend coroutine to finish, so gems are requested
        // one at a time for the same raider.
        for (int i = 0; i < _revealAmount; i++) {
            yield return StartCoroutine(ServiceLocator.Get<BackendService>().RevealGem(chosenRaiderIndex, ProcessReveal, ProcessFailedSale));
        }
        yield return null;
        HandlePostReveal();
    }

    /// <summary>
    /// Re-enables the button and clears the busy flag after a two-second wait.
    /// </summary>
    private IEnumerator ResetButton() {
        yield return new WaitForSeconds(2);
        revealButton.interactable = true;
        _requestInProgress = false;
    }

    private void ProcessFailedSale(string text)
    {
        SetButtonText("Sorry, error");
        // Stops the reveal loop that is already running, so the remaining reveals do not go ahead;
        // the reload after the reveals still runs, so the counts catch up.
        if (_revealRoutine != null) StopCoroutine(_revealRoutine);
        HandlePostReveal();
        StartCoroutine(ResetButton());
    }

    private void SetButtonText(string text) {
        revealButton.GetComponentInChildren<TMP_Text>().text = text;
    }

    private void HandlePostReveal()
    {
        SetButtonText("Reloading...");
        // The balance download is asynchronous; UpdateBalanceUI later refreshes the remaining
        // count and the fuse list.
        ServiceLocator.Get<BackendService>().DownloadBalanceData(UpdateBalanceUI);
        SetButtonText("Reveal");
        _requestInProgress = false;
        revealButton.interactable = true;
    }

    private void UpdateBalanceUI(string balanceData) {
        ServiceLocator.Get<PlayerData>().SetBalanceData(balanceData);
        UpdateButtonState();
        GetGemCountInfo();
    }
    public void OpenWebLink() {
        Application.OpenURL("https://econ.example/mob_mountain");
    }

    /// <summary>
    /// Each revealed gem gets a hidden view at once. It is parented to the row chosen here and
    /// shown only when its icon download completes.
    /// </summary>
    private void ProcessReveal(string text) {
        InventoryItem thisItem = JsonConvert.DeserializeObject<InventoryItem>(text);
        var gemUI = Instantiate(_gemRevealItemPrefab).GetComponent<RevealedGemItemUI>();
        gemUI.gameObject.SetActive(false);
        if (_viewContent.transform.childCount == 0) {
            Instantiate(_gemRevealRowPrefab, _viewContent.transform);
        }
        else if (_viewContent.transform.GetChild(_viewContent.transform.childCount-1).childCount >= _rowAmount) {
            Instantiate(_gemRevealRowPrefab, _viewContent.transform);
        }
        var rowTransform = _viewContent.transform.GetChild(_viewContent.transform.childCount-1).transform;
        thisItem.item.FillEnums();
        thisItem.item.DownloadItemIcon(() => {
            string uiName = $"{thisItem.item.name} ({GemStuff.GemRarityMapping[thisItem.item.eRarity]})";
            Sprite icon = Sprite.Create(thisItem.item.iconTexture, new Rect(0, 0, thisItem.item.iconTexture.width, thisItem.item.iconTexture.height), new UnityEngine.Vector2(0.5f, 0.5f));
            gemUI.transform.SetParent(rowTransform);
            gemUI.SetUIInfo(uiName, icon);
            gemUI.gameObject.SetActive(true);
        });
    }

    public void OnGemRevealAmountUpdate(int index) {
        // The option text must parse as an integer, such as 5. It becomes the reveal amount, and
        // the button state is then rechecked against the balance.
        int value = int.Parse(GemRevealAmountDropDown.options[index].text);
        _revealAmount = value;
        UpdateButtonState();
    }
}
