/*
 * Lets the player pick one of their raiders, choose a gear item and a gem, and send a socket or
 * unsocket request to the backend, with the AURUM balance checked against a fee first. Start wires
 * the scroller callbacks, downloads gem counts and socketing prices, fills the raider dropdown and
 * loads the chosen raider through GetRecipient. Item and gem clicks set the current selection or
 * queue inventory indices for unsocketing, and DetermineButtonEnabled gates the confirm button
 * after each change. On success the handlers clear the selection and refresh gem counts, balance
 * and raider inventory. Filter and sort toggles built in CreateToggles rebuild the shown list from
 * the full inventory through the IFiltering component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Enums;
using Newtonsoft.Json;
using UnityEngine;
using TelriVik.Data;
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.GameServices.Models;
using Sirenix.Utilities;
using TMPro;
using UnityEngine.UI;
using Extensions;
using Image = UnityEngine.UI.Image;
using Server;
using UnityEngine.SceneManagement;

public class SocketingUI : MonoBehaviour
{
    /// <summary>
    /// The chosen gear item; null means nothing is chosen, which keeps the confirm button disabled
    /// in socket mode.
    /// </summary>
    private Item _itemSelected;
    private Item _selectedGem;
    
    [SerializeField] private GameObject _unsocketScrollViewContentParent;
    [SerializeField] private Transform _gemsRetrievedContentParent;
    [SerializeField] private Transform _gemsDestroyedContentParent;
    [SerializeField] private GameObject SocketingGemPanel;
    [SerializeField] private GameObject UnSocketingGemPanel;
    [SerializeField] private PopupCanvasManager gemsRetrievedPopup;
    [SerializeField] private GemRow selectedGemDisplay;
    [SerializeField] private TradeCellView selectedItemDisplay;
    [SerializeField] private UnsocketSlotItem _unsocketItemSlotPrefab;
    [SerializeField] private GemRow _gemRetrievedRowPrefab;

    [SerializeField] private TMP_Text rightPanelHeaderText;
    [SerializeField] private TMP_Text leftPanelHeaderText;
    [SerializeField] private TMP_Text aurumPrices;
    [SerializeField] private TMP_Text aurumBalance;
    [SerializeField] private TMP_Text aurumFee;
    [SerializeField] private TMP_Dropdown raiderWithGearDropdown;
    
    [SerializeField] private SocketingScrollerController itemPanel;
    [SerializeField] private GemScrollerController gemPanel;
    [SerializeField] private Button SocketToggleButton;
    [SerializeField] private Button confirmButton;

    private SocketingInfoPayload _infoPayload;

    private RaiderData _myCurrentRaider = null;
    
    private List<InventoryItem> _gearInventory = new List<InventoryItem>();
    private List<InventoryItem> _filteredInventory = new List<InventoryItem>();
    
    /// <summary>
    /// Index into the raider's full inventory, not into the filtered list; -1 when nothing is
    /// chosen or the clicked entry was not found.
    /// </summary>
    private int _itemSelectedIndex = -1;
    
    /// <summary>
    /// Full-inventory indices queued in unsocket mode; these are uploaded as-is and also feed the
    /// forged-items hash.
    /// </summary>
    private List<int> _itemsToUnsocket = new List<int>();
    Server.ItemHashGenerator _hasher = new ItemHashGenerator();

    /// <summary>
    /// Stays -1 until GetRecipient loads a raider, and both submittal methods return early while it
    /// is -1.
    /// </summary>
    private int _myTokenId = -1;
    /// <summary>
    /// True for socket mode. OnSocketButtonToggle flips it, and it decides both how item clicks
    /// behave and which submittal the confirm button calls.
    /// </summary>
    private bool _isSocket = true;
    
// Filtering
    [SerializeField] private RectTransform _filters;
    [SerializeField] private GameObject SortByTogglesGroupParent;
    [SerializeField] private GameObject statMenuToggleGroupParent;
    [SerializeField] private GameObject statFilterToggleGroupParent;
    [SerializeField] private GameObject statSortToggleGroupParent;
    [SerializeField] private TMP_InputField searchField;
    [SerializeField] private GameObject EquipmentToggleGroupParent;
    [SerializeField] private GameObject toggleGO;

    /// <summary>
    /// Fetched in Awake from this same GameObject, so the IFiltering component must sit next to
    /// this one.
    /// </summary>
    private IFiltering<InventoryItem, int, int> _filterHandler;


    /// <summary>
    /// Runs when itemPanel reports a click; idx is a position in _filteredInventory, which can
    /// differ from the inventory position once a filter or sort is applied.
    /// </summary>
    void ReceiveItemSelection(int idx)
    {
        // Wraps the clicked entry so selectedItemDisplay can render it as a selected cell;
        // DataIndex is always 0 here.
        ScrollerData data = new ScrollerData()
        {
            DataIndex  = 0,
            item = _filteredInventory[idx],
            Selected = true
        };
        
        _itemSelected = data.item.item;
        // Maps the clicked entry back to the raider's inventory with ==, because the backend works
        // with inventory positions. For example, if only weapons are shown and the click is on idx
        // 0, which is inventory[5], the stored index becomes 5.
        _itemSelectedIndex = _myCurrentRaider.inventory.FindIndex(item => item == data.item);
        selectedItemDisplay.SetData(data, _myCurrentRaider);
        
        if (_isSocket)
        {
            selectedItemDisplay.gameObject.SetActive(true);
            selectedItemDisplay.enabled = true;
        }
        else
        {
            // A second click on an already queued item adds neither another index nor another slot
            // row.
            if (!_itemsToUnsocket.Contains(_itemSelectedIndex))
            {
                _itemsToUnsocket.Add(_itemSelectedIndex);
                UnsocketSlotItem item =
                    Instantiate(_unsocketItemSlotPrefab, _unsocketScrollViewContentParent.transform)
                        .GetComponent<UnsocketSlotItem>();
                // The slot gets its inventory index and a callback, so it can take itself out of
                // the queue later.
                item.InitializeSlotItem(_itemSelectedIndex, RemoveUnsocketSlotItem);
                item.ItemNameText.text = _itemSelected.name;
                item.ItemRarityText.text = _itemSelected.rarity;
                Item iconItem = _itemSelected;
                // The icon arrives asynchronously. The slot may already be destroyed by a reset,
                // which makes the Unity null check true, so the callback stops instead of touching
                // a dead object.
                iconItem.DownloadItemIcon(() =>
                {
                    if (item == null) { return; }
                    Texture2D tempItemTex = iconItem.iconTexture;
                    Sprite iconSprite = Sprite.Create(
                        tempItemTex,
                        new Rect(0f, 0f, tempItemTex.width, tempItemTex.height),
                        new Vector2(.5f, .5f), 100.0f
                    );
                    item.ItemImage.sprite = iconSprite;
                });
                
                // Only SOCKET_ONE is read. The sprite key is internalName, an underscore, then the
                // rarity in upper case, e.g. "GEM_RUBY" with "rare" gives "GEM_RUBY_RARE".
                item.GemNameText.text = _itemSelected.gem_sockets.SOCKET_ONE.name;
                item.GemRarityText.text = GemStuff.GemRarityMapping[_itemSelected.gem_sockets.SOCKET_ONE.rarity.ToEnum<ERarity>()];
                item.GemImage.sprite =
                    GameManager.SpriteManager.GetSprite(_itemSelected.gem_sockets.SOCKET_ONE.internalName + "_" +
                                                        _itemSelected.gem_sockets.SOCKET_ONE.rarity.ToUpper());
            }
        }
        DetermineButtonEnabled();
    }

    private void DetermineButtonEnabled()
    {
        // The button is enabled when both an item and a gem are selected, or, in unsocket mode,
        // when at least one item is queued.
        confirmButton.interactable = (_itemSelected != null && _selectedGem != null) || ( !_isSocket && _itemsToUnsocket.Count > 0);
    }
    
    /// <summary>
    /// count is how many of this gem the player holds, as passed by gemPanel; the fee is refreshed
    /// because it depends on the gem's rarity.
    /// </summary>
    void ReceiveGemSelection(Item item, int count)
    {
        selectedGemDisplay.gameObject.SetActive(true);
        _selectedGem = item;
        selectedGemDisplay.SetData(item, count);
        selectedGemDisplay.enabled = true;
        DetermineButtonEnabled();
        
        SetCurrentFee();
    }

    public void Exit()
    {
        GameManager.ScenesTransition.ChangeToScene(ESceneID.MainMenu);
    }
    
    /// <summary>
    /// Loads the raider chosen in the dropdown. Queued slots and selections are cleared first, so
    /// indices taken from another raider's inventory are never submitted. The dropdown value can
    /// index RaidersInAccount directly because Start built the options in that same order.
    /// </summary>
    public void GetRecipient()
    {
        foreach (Transform child in _unsocketScrollViewContentParent.transform)
        {
            Destroy(child.gameObject);
        }
        _itemsToUnsocket.Clear();
        _gearInventory.Clear();
        _itemSelected = null;
        _selectedGem = null;
        selectedItemDisplay.gameObject.SetActive(false);
        selectedGemDisplay.gameObject.SetActive(false);
        _myTokenId = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[raiderWithGearDropdown.value].raiderData.tokenId;
        _myCurrentRaider = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[raiderWithGearDropdown.value].raiderData;

        // Both are new lists, so reordering or clearing them for filtering leaves the raider's own
        // inventory list as it was.
        _gearInventory = new List<InventoryItem>(_myCurrentRaider.inventory);
        _filteredInventory = new List<InventoryItem>(_gearInventory);
        
        // The panel gets the unfiltered list, and the filters are then reset to match it.
        itemPanel.SetItemData(_gearInventory, _isSocket);
        itemPanel.myScroller.ReloadData();
        ResetAllFilters();
        DetermineButtonEnabled();
    }

    /// <summary>
    /// The payload is a JSON object mapping "internalName-rarity" keys to counts. For example,
    /// "GEM_RUBY-rare": 3 gives internalName "GEM_RUBY", rarity "rare", and a display name made by
    /// removing "GEM_" and applying ToTitleCase. Every key needs a hyphen, because split[1] is read
    /// directly.
    /// </summary>
    private void HandleGemUpdate(string text)
    {
        Dictionary<string, int> myGems = JsonConvert.DeserializeObject<Dictionary<string, int>>(text);
        List<Item> theseItems= myGems.Select(e =>
        {
            string[] split = e.Key.Split("-");
            return new Item()
            {
                name = split[0].Replace("GEM_", "").ToTitleCase(),
                internalName = split[0],
                rarity = split[1],
                category = "knickknack",
                eRarity = split[1].ToEnum<ERarity>()
            };
        }).ToList();
        // Sorts on eRarity in descending order, so higher enum values come first. The raw count
        // dictionary is passed along so the panel can show how many of each gem the player holds.
        theseItems.Sort((a, b) => b.eRarity.CompareTo(a.eRarity));
        gemPanel.SetItemData(theseItems, myGems);
        gemPanel.myScroller.ReloadData();
    }

    private static void HandleGemUpdateFailure(string text)
    {
    }


    /// <summary>
    /// The socket/unsocket toggle listener is added once here. The confirm listener is added in
    /// Start and then swapped by ResetSocketingPanels.
    /// </summary>
    void Awake()
    {
        _filterHandler = GetComponent<IFiltering<InventoryItem,int,int>>();
        SocketToggleButton.onClick.AddListener(OnSocketButtonToggle);
    }


    // Start is called before the first frame update
    void Start()
    {
        // Create filter, sort and equipment toggle buttons
        CreateToggles();
        
        selectedGemDisplay.gameObject.SetActive(false);
        selectedItemDisplay.gameObject.SetActive(false);

        raiderWithGearDropdown.options.Clear();
        
        itemPanel.itemClicked = ReceiveItemSelection;
        itemPanel.GetRaiderViaDelegate = GetMyCurrentRaider;
        
        gemPanel.GemClicked = ReceiveGemSelection;
        
        // Both downloads are asynchronous. Until the socketing info arrives, _infoPayload stays
        // null, so the fee shows blank and both submittals return early.
        GrabGemCountInfo();
        
        ServiceLocator.Get<BackendService>().DownloadSocketingInfo(HandleSocketingInfoCallback, HandleSocketingInfoErrorCallback);
            
        // Options follow the order of RaidersInAccount, which lets GetRecipient treat the dropdown
        // value as a list index.
        raiderWithGearDropdown.AddOptions(GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount
            .Select(loadedRaider => new TMP_Dropdown.OptionData
            {
                text = $"(#{loadedRaider.raiderData.tokenId}) {loadedRaider.raiderData.name} - Level {loadedRaider.raiderData.level}"
            }).ToList());
        
        
            raiderWithGearDropdown.value = 0;
            // Another screen can request a raider to preselect. The request is set back to -1
            // after use, so it only applies on one visit.
            if (GameManager.TradeManager.raiderIdToLoadOnStart != -1)
            {
                int value = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.FindIndex(raider =>
                {
                    return raider.raiderData.tokenId == GameManager.TradeManager.raiderIdToLoadOnStart;
                });

                GameManager.TradeManager.raiderIdToLoadOnStart = -1;
                raiderWithGearDropdown.SetValueWithoutNotify(value);
                raiderWithGearDropdown.value = value;
            }
            GetAurumValue();
            // With no raiders in the account there is nothing to index, so the screen returns to
            // the main menu.
            if (raiderWithGearDropdown.options.Count >= 1)
            {
                GetRecipient();
            }
            else
            {
                Exit();
            }
            
            // Starts with the socket handler, matching the initial value of _isSocket.
            confirmButton.onClick.AddListener(AttemptSocketingSubmittal);
    }

    private void GrabGemCountInfo()
    {
        ServiceLocator.Get<BackendService>().DownloadGemCountInfo(HandleGemUpdate, HandleGemUpdateFailure);
    }

    /// <summary>
    /// Stores the payload that CurrentFee reads, then lists the socket price for Common, Uncommon,
    /// Rare and Epic in that order.
    /// </summary>
    private void HandleSocketingInfoCallback(string obj)
    {
        SocketingInfoPayload thisItem = JsonConvert.DeserializeObject<SocketingInfoPayload>(obj);
        _infoPayload = thisItem;
        List<ERarity> orderedRarityList = new List<ERarity>();
        orderedRarityList.Add(ERarity.Common);
        orderedRarityList.Add(ERarity.Uncommon);
        orderedRarityList.Add(ERarity.Rare);
        orderedRarityList.Add(ERarity.Epic);
        
        List<string> lines = new List<string>(){"Aurum Price to Socket"};

        orderedRarityList.ForEach(someRarity =>
        {
            // Looks up keys by lowercased enum names such as "common" and "epic", so socketPrice
            // must contain all four. Prices of 0 are left out of the text.
            int aurumPrice = thisItem.socketPrice[someRarity.ToString().ToLower()];
            if (aurumPrice != 0)
            {
                lines.Add($"{GemStuff.GemRarityMapping[someRarity]}: {aurumPrice}");
            }
        });
        aurumPrices.text = string.Join("\n",lines);
        // A gem may already be selected before this download finishes, so the fee label is
        // refreshed here.
        SetCurrentFee();

    }

    private RaiderData GetMyCurrentRaider()
    {
        return _myCurrentRaider;
    }

    private void HandleSocketingInfoErrorCallback(string obj)
    {
        Debug.Log("Problem with socketing info!");
    }

    /// <summary>
    /// The balance is a string in units of 10^-18 AURUM. It is parsed as a BigInteger, cast to
    /// double and divided by 10^18, so "2500000000000000000" becomes 2.5. A missing AURUM entry
    /// counts as 0. Either way the balance label is updated as a side effect.
    /// </summary>
    private double GetAurumValue()
    {
        if (GameManager.StashCurrency.Balance.BalanceCurrency.TryGetValue("AURUM", out string value))
        {
            double finalAurumValue = (double)System.Numerics.BigInteger.Parse(value) / Math.Pow(10, 18);
        
            aurumBalance.text = $"Balance: {finalAurumValue}";
            return finalAurumValue;
        }
        aurumBalance.text = "Balance: 0";
        return 0;
    }

    /// <summary>
    /// Requires socketing info, a selected item and a loaded raider. The button is disabled before
    /// the balance check, and when funds fall short it stays disabled and shows the shortfall text.
    /// </summary>
    public void AttemptUnsocketingSubmittal()
    {
        if (_infoPayload == null){return;}

        if (_itemSelected == null)
        {
            return;
        }

        if (_myTokenId == -1) {return;}
        
        SetButtonText("UnSocketing...");
        confirmButton.interactable = false;
        double thisUserCurrency = GetAurumValue();
        if (thisUserCurrency < CurrentFee())
        {
            SetButtonText("Not Enough AURUM");
            return;
        }

        // Sends two hashes: GenerateHash(false) covers the whole inventory and GenerateHash(true)
        // covers the queued items.
        ServiceLocator.Get<BackendService>().UploadUnsocketRequest(_myTokenId,
            _itemsToUnsocket,
            GenerateHash(false),
            GenerateHash(true),
            HandleFinishUnsocketing,
            ProcessFailedSocketing);
    }

    /// <summary>
    /// Requires socketing info, an item, a gem and a loaded raider, and then the same balance check
    /// against the fee as unsocketing.
    /// </summary>
    public void AttemptSocketingSubmittal()
    {
        if (_infoPayload == null){return;}

        if (_itemSelected == null)
        {
            return;
        }

        if (_selectedGem == null)
        {
            return;
        }

        if (_myTokenId == -1) {return;}
        
        SetButtonText("Socketing...");
        confirmButton.interactable = false;
        double thisUserCurrency = GetAurumValue();
        if (thisUserCurrency < CurrentFee())
        {
            SetButtonText("Not Enough AURUM");
            return;
        }
        
        // Sends the full-inventory index rather than the filtered position, along with the gem's
        // identity, the fixed slot name "SOCKET_ONE" and the item's internalName.
        ServiceLocator.Get<BackendService>().UploadSocketRequest(_myTokenId,
            _itemSelectedIndex,
            _selectedGem.internalName,
            _selectedGem.rarity,
            "SOCKET_ONE",
            _itemSelected.internalName,
            HandleFinishedSocketing,
            ProcessFailedSocketing);

    }

    private void SetCurrentFee()
    {
        // The fee depends on both the price table and the gem's rarity, so the label stays blank
        // until both are known.
        if (_infoPayload == null || _selectedGem == null)
        {
            aurumFee.text = "";
            return;
        }

        aurumFee.text = $"Fee: {CurrentFee()}";
    }

    /// <summary>
    /// Returns -1 when the fee cannot be known yet. Otherwise the price is keyed by the lowercased
    /// gem rarity, e.g. ERarity.Rare reads socketPrice["rare"].
    /// </summary>
    private int CurrentFee()
    {
        if (_infoPayload == null || _selectedGem == null)
        {
            return -1;
        }
        return _infoPayload.socketPrice[_selectedGem.eRarity.ToString().ToLower()];
        
        
    }

    /// <summary>
    /// Coroutine: after two seconds it re-enables the confirm button and restores the label for the
    /// current mode.
    /// </summary>
    private IEnumerator ResetButton()
    {
        yield return new WaitForSeconds(2f);
        confirmButton.interactable = true;
        string text = _isSocket ? "Socket Gem" : "Unsocket Gem";
        SetButtonText(text);
    }

    /// <summary>
    /// Failure callback shared by the socket and unsocket requests; the server text is not shown.
    /// </summary>
    private void ProcessFailedSocketing(string text)
    {
        SetButtonText("Sorry, error");
        StartCoroutine(ResetButton());
    }

    private void SetButtonText(string text)
    {
        // Writes to the first TMP_Text found under the confirm button.
        confirmButton.GetComponentInChildren<TMP_Text>().text = text;
    }
    
    /// <summary>
    /// ResetSocketingPanels reloads the cached raider data through GetRecipient. The
    /// DownloadRaiderData call at the end then replaces it with fresh data through
    /// UpdateRaiderInfo.
    /// </summary>
    private void HandleFinishedSocketing(string text)
    {
        ResetSocketingPanels();
        SetButtonText("Socketed!");
        
        SetCurrentFee();
        selectedGemDisplay.gameObject.SetActive(false);
        selectedItemDisplay.gameObject.SetActive(false);
        GrabGemCountInfo();
        foreach (Transform child in _unsocketScrollViewContentParent.transform)
        {
            Destroy(child.gameObject);
        }
        
        // The balance refresh is asynchronous. It stores the new balance in
        // GameManager.StashCurrency before relabelling, so the shared balance is updated too.
        ServiceLocator.Get<BackendService>().DownloadBalanceData((b) =>
        {
            GameManager.StashCurrency.Balance = JsonConvert.DeserializeObject<Balance>(b);
            GetAurumValue();
        });
        SetButtonText("Socket Gem");
        DetermineButtonEnabled();
        
        ServiceLocator.Get<BackendService>().DownloadRaiderData(_myTokenId.ToString(), UpdateRaiderInfo);
    }


    private void HandleFinishUnsocketing(string text)
    {
        // Counts results per gem, putting successes in one dictionary and the rest in the other.
        // For example, two successful results for the same rare gem and one failure of that gem
        // give retrieved = 2 and destroyed = 1.
        RetrievedGemData thisItem = JsonConvert.DeserializeObject<RetrievedGemData>(text);
        Dictionary<string, int> retrievedItems = new Dictionary<string, int>();
        Dictionary<string, int> destroyedItems = new Dictionary<string, int>();
        for (int i = 0; i < thisItem.unsocketResults.Count; i++)
        {
            // The key joins name, internalName and rarity with "!", so Split("!") gets all three
            // back. This only holds while none of those values contains "!".
            string itemKey =
                $"{thisItem.unsocketResults[i].item.name}!{thisItem.unsocketResults[i].item.internalName}!{thisItem.unsocketResults[i].item.rarity}";
            var dictionaryToUse = thisItem.unsocketResults[i].success ? retrievedItems : destroyedItems;
            
            if (!dictionaryToUse.ContainsKey(itemKey))
            {
                dictionaryToUse.Add(itemKey, 0);
            }

            dictionaryToUse[itemKey]++;
        }

        // Retrieved rows are added on top of whatever is already there. ClearAllRetrievedGemsList
        // is what empties that list, whereas the destroyed list is cleared just below before it is
        // refilled.
        foreach (KeyValuePair<string,int> pair in retrievedItems)
        {
            string[] itemData = pair.Key.Split("!");
            ERarity gemRarity = itemData[2].ToEnum<ERarity>();
            GemRow thisGem = Instantiate(_gemRetrievedRowPrefab, _gemsRetrievedContentParent)
                .GetComponent<GemRow>();
            thisGem.itemName.text = itemData[0];
            thisGem.rarity.text = GemStuff.GemRarityMapping[gemRarity];
            thisGem.iconImage.sprite =
                GameManager.SpriteManager.GetSprite(itemData[1] + "_" + itemData[2].ToUpper());
            thisGem.gemCount.text = pair.Value.ToString();
        }
        
        foreach (Transform child in _gemsDestroyedContentParent)
        {
            Destroy(child.gameObject);
        }
        foreach (KeyValuePair<string,int> pair in destroyedItems)
        {
            string[] itemData = pair.Key.Split("!");
            ERarity gemRarity = itemData[2].ToEnum<ERarity>();
            GemRow thisGem = Instantiate(_gemRetrievedRowPrefab, _gemsDestroyedContentParent)
                .GetComponent<GemRow>();
            thisGem.itemName.text = itemData[0];
            thisGem.rarity.text = GemStuff.GemRarityMapping[gemRarity];
            thisGem.iconImage.sprite =
                GameManager.SpriteManager.GetSprite(itemData[1] + "_" + itemData[2].ToUpper());
            thisGem.gemCount.text = pair.Value.ToString();
        }
        gemsRetrievedPopup.TogglePopup();
        
        // Clears the same state as the socket path, but inline instead of through
        // ResetSocketingPanels, so the mode, panels and listener stay as they are.
        _itemsToUnsocket.Clear();
        SetButtonText("UnSocketed!");
        _itemSelected = null;
        _itemSelectedIndex = -1;
        _selectedGem = null;
        SetCurrentFee();
        selectedGemDisplay.gameObject.SetActive(false);
        selectedItemDisplay.gameObject.SetActive(false);
        GrabGemCountInfo();
        foreach (Transform child in _unsocketScrollViewContentParent.transform)
        {
            Destroy(child.gameObject);
        }
        ServiceLocator.Get<BackendService>().DownloadBalanceData((b) =>
        {
            GameManager.StashCurrency.Balance = JsonConvert.DeserializeObject<Balance>(b);
            GetAurumValue();
        });
        
        string buttonText = _isSocket ? "Socket Gem" : "Unsocket Gem";
        SetButtonText(buttonText);
        DetermineButtonEnabled();
        
        ServiceLocator.Get<BackendService>().DownloadRaiderData(_myTokenId.ToString(), UpdateRaiderInfo);
    }

    /// <summary>
    /// Wraps the downloaded raider with the active raider's guildRaider and a name from
    /// GetNameForInit, and calls FillEnums on every item before the lists are built from them.
    /// </summary>
    private void UpdateRaiderInfo(string raiderData)
    {
        LoadedRaider thisRaider =
            new LoadedRaider(JsonConvert.DeserializeObject<RaiderData>(raiderData),
                GameManager.PlayerRaiders.ActiveRaider.guildRaider,
                LoadedRaider.GetNameForInit());
        foreach (InventoryItem thisItem in thisRaider.raiderData.inventory)
        {
            thisItem.item.FillEnums();
        }
        // Unlike GetRecipient, this uses the downloaded inventory list itself and does not copy
        // it; the filtered list is still a separate copy.
        _gearInventory = thisRaider.raiderData.inventory;
        _filteredInventory = new List<InventoryItem>(_gearInventory);
        itemPanel.SetItemData(_gearInventory, _isSocket);
        itemPanel.myScroller.ReloadData(); 
        
        // Pushes the refreshed raider into the shared raider data, then resets the filters to
        // match the unfiltered panel.
        GameManager.PlayerRaiders.UpdateRaiderInventory(thisRaider);
        ResetAllFilters();
    }
    
    
    
    // filtering/Sorting by Traits
    private void CreateToggles()
    {
        // Instantiate stats menu toggles
        Enums.EItemStats[] allItemStats = typeof(EItemStats).GetEnumValues() as EItemStats[];
        
        // The None stat gets no toggle. Stat filter toggles are created without a ToggleGroup, so
        // several can be on at the same time.
        for(int i = 0; i < allItemStats.Length; i++)
        {
            if (allItemStats[i] == EItemStats.None) { continue; }
                
            string toggleString = allItemStats[i].ToString();
            CreateIndividualToggle(toggleString, (int)allItemStats[i], statFilterToggleGroupParent.transform, SetStatFilter);
        }

        // Instantiate sortby menu toggles
        Enums.ESortByFilter[] enumeratedValues = typeof(ESortByFilter).GetEnumValues() as ESortByFilter[];

        for (int i = 0; i < enumeratedValues.Length; i++)
        {
            // Values below AscValue are general sorts. NoSort is skipped, and only the four values
            // with a label get a toggle. Values from AscValue upward become per-stat sort toggles
            // labelled "↓".
            if (enumeratedValues[i] < ESortByFilter.AscValue)
            {
                if (enumeratedValues[i] == ESortByFilter.NoSort) { continue; }
                
                string toggleString = "";
            
                switch (enumeratedValues[i]) {
                    case ESortByFilter.AscILvl: 
                        toggleString = "Level ↑";
                        break;
                    case ESortByFilter.DescILvl:
                        toggleString = "Level ↓";
                        break;
                    case ESortByFilter.AscRarity:
                        toggleString = "Rarity ↑";
                        break;
                    case ESortByFilter.DescRarity:
                        toggleString = "Rarity ↓";
                        break;
                }

                if (toggleString != "")
                {
                    CreateIndividualToggle(toggleString, (int)enumeratedValues[i], SortByTogglesGroupParent.transform, SetSortByFilter, true);
                }
            }
            // Instantiate sortby Stat type menu toggles
            else
            {
                string toggleString = "↓";
               
                CreateIndividualToggle(toggleString, (int)enumeratedValues[i], statSortToggleGroupParent.transform, SetStatSortOrder, true);
            }
        }

        // Instantiate equipment type menu
        ESlot[] allEquipmentTypes = typeof(ESlot).GetEnumValues() as ESlot[];

        // Only Helmet, Dress (shown as "Armor") and Main_Hand (shown as "Weapon") get equipment
        // toggles; every other slot is left out.
        for (int i = 0; i < allEquipmentTypes.Length; i++)
        {
            string toggleString = "";
            
            switch (allEquipmentTypes[i])
            {
                case ESlot.Helmet:
                    toggleString = allEquipmentTypes[i].ToString();
                    break;
                case ESlot.Dress:
                    toggleString = "Armor";
                    break;
                case ESlot.Main_Hand:
                    toggleString = "Weapon";
                    break;
            }
            
            if (!string.IsNullOrEmpty(toggleString))
            {
                CreateIndividualToggle(toggleString, (int)allEquipmentTypes[i], EquipmentToggleGroupParent.transform, SetEquipmentTypeFilter,true);
            }
        } 
    }
    
    // Creates the toggles for the filter menus
    private void CreateIndividualToggle(string name, int val, Transform parent, Action<bool, int> listenerCallBack, bool isToggleGroup = false)
    {
        // The listener ignores the event argument and reads toggle.isOn, passing along the val
        // captured for this toggle. Toggles in a group share the parent's ToggleGroup, so only one
        // in the group can be on at a time.
        GameObject newObject = Instantiate(toggleGO, parent);
        newObject.GetComponentInChildren<TextMeshProUGUI>().text = name;
        newObject.name = name;
        Toggle toggle = newObject.GetComponent<Toggle>();
        newObject.GetComponent<Toggle>().onValueChanged.AddListener((a) => { listenerCallBack.Invoke(toggle.isOn, val);});
        if (isToggleGroup)
        {
            toggle.group = parent.GetComponent<ToggleGroup>();
        }
    }

    /// <summary>
    /// Each filter or sort runs against the full _gearInventory, not the current result, so only
    /// the latest action decides what is shown. The result replaces both _filteredInventory and the
    /// panel's data.
    /// </summary>
    private void SetSortByFilter(Func<List<InventoryItem>> filterCallback)
    {
        _filteredInventory.Clear();
        _filteredInventory = filterCallback.Invoke();
        itemPanel.SetItemData(_filteredInventory, _isSocket);
        itemPanel.myScroller.ReloadData();
    }

    public void SetSortByFilter(bool isSet, int filter)
    {
        // The general sort and the per-stat sort exclude each other, so the stat sort toggles are
        // switched off without firing their listeners. An unchecked toggle passes 0 instead of its
        // own value.
        foreach (Toggle t in statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {   t.SetIsOnWithoutNotify(false); } // reset stat sort toggles
        filter = (isSet ? filter : 0);
        SetSortByFilter(() => _filterHandler.OrderByValue(_gearInventory, filter));
    }

    public void SetEquipmentTypeFilter(bool isSet, int filter)
    {
        // An unchecked equipment toggle passes 0 instead of its slot value.
        filter = (isSet ? filter : 0);
        SetSortByFilter(() => _filterHandler.FilterByType(_gearInventory, filter));
    }
    
    public void OnPressSortByFilterDisplay()
    {
        SortByTogglesGroupParent.SetActive(!SortByTogglesGroupParent.activeInHierarchy);
    }
    
    public void OnPressEquipmentFilterDisplay()
    {
        EquipmentToggleGroupParent.SetActive(!EquipmentToggleGroupParent.activeInHierarchy);
    }
    
    public void OnPressStatFilterDisplay()
    {
        statMenuToggleGroupParent.SetActive(!statMenuToggleGroupParent.activeInHierarchy);
    }


    /// <summary>
    /// Runs a text filter over the full inventory, replacing any earlier filter or sort result.
    /// </summary>
    public void OnSearchBarInput(string searchString)
    {
        SetSortByFilter(() => _filterHandler.FilterByString(_gearInventory, searchString));
    }

    public void SetStatFilter(bool isSet, int filter)
    {
        // Passes the toggle state together with the stat value, unlike the other toggles, which
        // turn an unchecked toggle into 0.
        SetSortByFilter(() => _filterHandler.FilterWithTypeOf(_gearInventory, filter, isSet));
    }

    public void SetStatSortOrder(bool isSet, int filter)
    {
        // Switches off the general sort toggles so they do not appear active alongside a per-stat
        // sort.
        foreach (Toggle t in SortByTogglesGroupParent.GetComponentsInChildren<Toggle>())
        { t.SetIsOnWithoutNotify(false); } // reset sortBy toggles
        filter = (isSet ? filter : 0);
        SetSortByFilter(() => _filterHandler.OrderByValue(_gearInventory, filter));
    }
    
    public void CloseStatToggleGroupDisplay()
    {
        statMenuToggleGroupParent.SetActive(false);
    }
    
    public void CloseEquipmentToggleGroupDisplay()
    {
        EquipmentToggleGroupParent.SetActive(false);
    }

    public void OnSocketButtonToggle()
    {
        // Flips the mode, rebuilds the panels for it, and then re-checks the confirm button.
        _isSocket = !_isSocket;
        ResetSocketingPanels();
        DetermineButtonEnabled();
    }

    /// <summary>
    /// Clears queued slots and selections, swaps the confirm listener so only the current mode's
    /// submittal runs, reloads the raider through GetRecipient, and then shows the panel and
    /// headers for the mode.
    /// </summary>
    private void ResetSocketingPanels()
    {
        foreach (Transform child in _unsocketScrollViewContentParent.transform)
        {
            Destroy(child.gameObject);
        }

        _itemsToUnsocket.Clear();
        
        _itemSelected = null;
        _selectedGem = null;
            SocketingGemPanel.SetActive(false);
            UnSocketingGemPanel.SetActive(false);
            confirmButton.interactable = false;
            SocketToggleButton.GetComponentInChildren<TMP_Text>().text = _isSocket ? "Switch to Unsocket" : "Switch to Socket";
            confirmButton.GetComponentInChildren<TMP_Text>().text = _isSocket ? "Socket Gem" : "Unsocket Gem";
            // Removing all listeners first keeps both submittal handlers from being attached at
            // the same time.
            confirmButton.onClick.RemoveAllListeners();
            if (_isSocket)
            {
                confirmButton.onClick.AddListener(AttemptSocketingSubmittal);
            }
            else
            {
                confirmButton.onClick.AddListener(AttemptUnsocketingSubmittal);
            }

            GetRecipient();
            
            
            if (_isSocket)
            {
                SocketingGemPanel.SetActive(true);
                rightPanelHeaderText.text = "Choose Gem To Socket With";
                leftPanelHeaderText.text = "Choose Item to Socket";
            }
            else
            {
                UnSocketingGemPanel.SetActive(true);
                rightPanelHeaderText.text = "Unsocket info";
                leftPanelHeaderText.text = "Choose Item to Unsocket";
            }
    }
    
    public void ResetAllFilters()
    {
        // Every toggle is reset with SetIsOnWithoutNotify, so clearing the UI does not trigger
        // another round of filtering.
        _filterHandler.ResetAllFilters();
        // for each toggle, set it to false
        searchField.SetTextWithoutNotify("");
            
        foreach (Toggle t in SortByTogglesGroupParent.GetComponentsInChildren<Toggle>())
        { t.SetIsOnWithoutNotify(false); } // reset sortBy toggles
        foreach (Toggle t in statFilterToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        { t.SetIsOnWithoutNotify(false); } // reset stat filter toggles
        foreach (Toggle t in statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        { t.SetIsOnWithoutNotify(false); } // reset stat sort toggles
        foreach (Toggle t in EquipmentToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        { t.SetIsOnWithoutNotify(false); } // reset equipment group
    }
    
    
    /// <summary>
    /// Turns the hasher's bytes into lowercase hex, two characters per byte, so byte 0x0A becomes
    /// "0a". true hashes the inventory together with the queued indices; false hashes only the
    /// inventory.
    /// </summary>
    private string GenerateHash(bool forgedItemsCheck)
    {
        MD5 md5Hash = MD5.Create();

        byte[] data = forgedItemsCheck
            ? _hasher.GenerateItemsHash(_gearInventory, _itemsToUnsocket, md5Hash)
            : _hasher.GenerateInventoryHash(_gearInventory, md5Hash);

        StringBuilder sBuilder = new StringBuilder();

        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }
        return sBuilder.ToString();
    }

    /// <summary>
    /// Called by an unsocket slot. List.Remove drops the first matching index and does nothing if
    /// the index is absent.
    /// </summary>
    private void RemoveUnsocketSlotItem(int index)
    {
        _itemsToUnsocket.Remove(index);
    }

    /// <summary>
    /// Empties the retrieved-gems list, which HandleFinishUnsocketing only ever adds to.
    /// </summary>
    public void ClearAllRetrievedGemsList()
    {
        foreach (Transform child in _gemsRetrievedContentParent)
        {
            Destroy(child.gameObject);
        }
    }
    
}
