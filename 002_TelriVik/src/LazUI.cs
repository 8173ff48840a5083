/*
 * Lets the player pick items from the active raider's inventory, price them through the backend
 * and sell them, using two recycled scroll grids: a main grid of seven-card rows and a sales grid
 * of three-card rows. Start hooks the scroll callbacks and asks the backend for pricing info,
 * whose reply sets the minimum item level, filters the inventory into the displayed list and
 * schedules the first grid fill. Selection is held as indices into the full inventory, so both
 * grids and the price request all resolve items through that list. A sale sends those indices with
 * two MD5 hashes, then re-downloads the raider and rebuilds both grids. Filter and sort toggles,
 * generated from enums, swap the displayed list through a filtering component on the same
 * GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using System.Security.Cryptography;
using System.Text;
using Cysharp.Threading.Tasks;
using Managers;
using Server;
using Mopsicus.InfiniteScroll;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages all of the Laz logic and UI.
/// </summary>
public class LazUI : MonoBehaviour, ITooltipFacilitator
{
    [Header("Inventory Panel")]
    [SerializeField] private ItemInfoShower itemInfoShower;
    [SerializeField] RectTransform inventoryParent;
    public GameObject ItemPrefab;
    /// <summary>
    /// LoadCardRow reads this many children from every row and RowCount divides by it, so each
    /// main-grid row prefab needs at least seven card children.
    /// </summary>
    private readonly int _numOfCardsPerRow = 7;
    private readonly int _numOfCardsPerRowOnSalesTab = 3;

    /// <summary>
    /// Cards waiting for their textures; DownloadQueue drains it one card at a time, and LoadCard
    /// starts a new drain only when the queue is empty.
    /// </summary>
    private Queue<MenuItem> _downloadQueue = new Queue<MenuItem>();
    /// <summary>
    /// The raider's full inventory; itemInventoryIndex and every entry of the sell selection are
    /// positions in this list, not in the displayed list.
    /// </summary>
    public List<InventoryItem> _inventory;
    /// <summary>
    /// Items shown in the main grid: the full inventory after FilterInventory, then possibly
    /// reordered or narrowed by the active filter callback.
    /// </summary>
    public List<InventoryItem> _equipment;
    /// <summary>
    /// Stays 0, so no level cut applies, until SetMinimum reads the pricing reply.
    /// </summary>
    private int _minimumItemLevel = 0;

    [SerializeField] public TMP_Text _noItemsForSaleMessage;

    private Server.ItemHashGenerator _hasher = new ();

    #region Sales Panel

    [Header("Sales Panel")]
    [SerializeField] private List<int> _selectedItemsToSell = new List<int>();
    [SerializeField] private RectTransform salesInventoryParent;
    [SerializeField] private Button sellButton;
    [SerializeField] public TMP_Text _ilvlRange;
    [SerializeField] public TMP_Text _aurumText;
    /// <summary>
    /// Set by StartSale and cleared by HandleSale or ResetButton; while true, clicks on cards
    /// change nothing.
    /// </summary>
    bool saleInProgress = false;
    #endregion

    #region Start, Awake and Enable

    private LoggerService _logger;

    /// <summary>
    /// OnEnable runs before Start, so the logger is available before any card loads; Start fetches
    /// it again.
    /// </summary>
    public void OnEnable()
    {
        _logger = ServiceLocator.Get<LoggerService>();
    }

    #endregion


    #region PooledObjectControl

    [Header("Pooling")]
    private GameObjectPooler _menuItemPooler;

    #endregion

    #region Filtering
    [SerializeField] private GameObject SortByTogglesGroupParent;
    [SerializeField] private GameObject statMenuToggleGroupParent;
    [SerializeField] private GameObject statFilterToggleGroupParent;
    [SerializeField] private GameObject statSortToggleGroupParent;
    [SerializeField] private TMP_InputField searchField;
    [SerializeField] private GameObject EquipmentToggleGroupParent;
    [SerializeField] private GameObject toggleGO;
    /// <summary>
    /// Taken from a component on the same GameObject in Start; every filter and sort callback goes
    /// through it.
    /// </summary>
    private IFiltering<InventoryItem, int, int> _filterHandler;
    #endregion

    #region List Of Item UI Elements

    public InfiniteScroll infiniteScroll;
    public InfiniteScroll salesScroll;

    #endregion


    private void Start()
    {
        // Cleared so the list only holds cards loaded from this point on.
        menuItemList.Clear(); //should already be cleared but just in case

        _filterHandler = GetComponent<IFiltering<InventoryItem, int, int>>();
        
        // SetMinimum runs on the reply and loads the inventory, so the grid is not filled until
        // the backend answers.
        StartCoroutine(ServiceLocator.Get<BackendService>().GetPricingInfo(SetMinimum));

        UpdateAurumBalance();
        
        _menuItemPooler = gameObject.AddComponent<GameObjectPooler>();
        _menuItemPooler.parent = inventoryParent;
        _menuItemPooler.prefab = ItemPrefab;

        _logger = ServiceLocator.Get<LoggerService>();
        
        _downloadQueue = new Queue<MenuItem>();
        
        // The main grid has pull-to-refresh; the sales grid only fills rows and reports heights.
        infiniteScroll.OnFill += LoadCardRow;
        infiniteScroll.OnHeight += OnHeightItem;
        infiniteScroll.OnPull += OnRefreshInventory;

        salesScroll.OnFill += LoadSaleCardRow;
        salesScroll.OnHeight += OnHeightSalesItem;

        CreateToggles();
    }

    /// <summary>
    /// Builds the stat filter, sort-by, stat sort and equipment slot toggles from enum values,
    /// passing each toggle its enum value as an int for the callbacks.
    /// </summary>
    private void CreateToggles()
    {
        Enums.EItemStats[] statFilters = Enum.GetValues(typeof(Enums.EItemStats)) as Enums.EItemStats[];
        for (int i = 0; i < statFilters.Length; i++)
        {
            // The zero value of the stat enum gets no toggle.
            if (statFilters[i] != 0)
            {
                string name = statFilters[i].ToString();
                CreateIndividualToggle(name, (int)statFilters[i], statFilterToggleGroupParent.transform, SetStatFilter);
            }
        }

        Enums.ESortByFilter[] filters = Enum.GetValues(typeof(Enums.ESortByFilter)) as Enums.ESortByFilter[];

        for (int i = 0; i < filters.Length; i++)
        {
            // Values below Asc become labelled sort-by toggles; Asc and every value above it go to
            // the stat sort group instead.
            if (filters[i] < Enums.ESortByFilter.Asc) //sort allows 1 filter only
            {
                if (filters[i] == 0)
                {
                    continue;
                }

                string name = "";

                switch (filters[i])
                {
                    case Enums.ESortByFilter.AscILvl:
                        name = "Level ↑";
                        break;

                    case Enums.ESortByFilter.DescILvl:
                        name = "Level ↓";
                        break;

                    case Enums.ESortByFilter.AscRarity:
                        name = "Rarity ↑";
                        break;

                    case Enums.ESortByFilter.DescRarity:
                        name = "Rarity ↓";
                        break;

                    case Enums.ESortByFilter.WithGem:
                        name = "Gem";
                        break;

                    case Enums.ESortByFilter.WithoutGem:
                        name = "No Gem";
                        break;

                }

                // A value below Asc with no case in the switch keeps an empty name and gets no
                // toggle.
                if (name != "")
                {
                    CreateIndividualToggle(name, (int)filters[i], SortByTogglesGroupParent.transform, SetSortByFilter, true);
                }
                continue;
            }

            string statLabel = "↓"; // no need for booleans of ↑ sine it's the opposite of ↓
            // Every value from Asc upward gets the same "↓" label and calls SetStatSortOrder with
            // its own value.
            CreateIndividualToggle(statLabel, (int) filters[i], statSortToggleGroupParent.transform, SetStatSortOrder , true);
        }

        ESlot[] slots = Enum.GetValues(typeof(ESlot)) as ESlot[];
        for (int i = 0; i < slots.Length; i++)
        {
            string name = "";
            switch (slots[i])
            {
                case ESlot.Helmet:
                case ESlot.Boots:
                    name = slots[i].ToString();
                    break;

                case ESlot.Dress:
                    name = "Armor";
                    break;

                case ESlot.Main_Hand:
                    name = "Weapon";
                    break;

                case ESlot.Finger:
                    name = "Ring";
                    break;

                case ESlot.Neck:
                    name = "Necklace";
                    break;

                // Back, and any slot with no case here, keeps an empty name and is skipped below.
                case ESlot.Back:
                    break;
            }

            if (!string.IsNullOrEmpty(name))
            {
                CreateIndividualToggle(name, (int)slots[i], EquipmentToggleGroupParent.transform, SetEquipmentTypeFilter, true);
            }
        }
    }

    /// <summary>
    /// Instantiates the toggle prefab under the parent, labels it and names it, and calls the
    /// callback with the toggle's state and the given value whenever it changes.
    /// </summary>
    private void CreateIndividualToggle(string name, int val, Transform parent, Action<bool,int> listenerCallBack, bool isToggleGroup = false)
    {
        
        GameObject toggleInstance = Instantiate(toggleGO, parent);
        toggleInstance.GetComponentInChildren<TextMeshProUGUI>().text = name;
        toggleInstance.name = name;

        Toggle toggle = toggleInstance.GetComponent<Toggle>();
        // The listener reads toggle.isOn instead of the event argument; both hold the new state
        // when the event fires.
        toggleInstance.GetComponent<Toggle>().onValueChanged.AddListener((a) => { listenerCallBack(toggle.isOn, val); });

        if (isToggleGroup)
        {
            // The parent needs a ToggleGroup component for the grouping to take effect.
            toggle.group = parent.GetComponent<ToggleGroup>();
        }
    }

    /// <summary>
    /// Turns a row index into the first item index of that row: row 2 covers displayed items 14 to
    /// 20.
    /// </summary>
    private void LoadCardRow(int index, GameObject row)
    {
        row.name = index.ToString();

        index *= _numOfCardsPerRow;

        //we have to assume that the height will stay the same
        for (int i = 0; i < _numOfCardsPerRow; i++)
        {
            LoadCard(index + i, row.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Same mapping with three cards per row: row 2 covers selected entries 6 to 8.
    /// </summary>
    private void LoadSaleCardRow(int index, GameObject row)
    {
        row.name = index.ToString();

        index *= _numOfCardsPerRowOnSalesTab;

        //we have to assume that the height will stay the same
        for (int i = 0; i < _numOfCardsPerRowOnSalesTab; i++)
        {
            LoadSaleCard(index + i, row.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Fills one sales card by mapping its position in the selection to an index in the full
    /// inventory; positions past the selection hide the card.
    /// </summary>
    private void LoadSaleCard(int index, GameObject card)
    {
        //if we're exceeding the list, disable extra cards
        if (index >= _selectedItemsToSell.Count)
        {
            card.SetActive(false);

            return;
        }

        //ensure card is active
        card.SetActive(true);

        //get references
        MenuItem menuItem = card.GetComponent<MenuItem>();
        // Two lookups: selection position to inventory index, then inventory index to item.
        InventoryItem invItem = _inventory[_selectedItemsToSell[index]];

        card.name = index + " : " + invItem.item.name;
        _logger.LogInfo($"Loading card {card.name}");   //dont save the index as part of this cards state, it will be passed into this context

        menuItem.UnsetItemButton();

        menuItem.ItemInventory = invItem;
        menuItem.InventoryManager = this;
        menuItem.ItemInventory.item.FillEnums();
        menuItem.isForgingItem = true;
        // Recomputed as the first inventory entry holding the same item object, which is the key
        // ItemGridClick compares against.
        menuItem.itemInventoryIndex = _inventory.FindIndex(y => y.item == menuItem.ItemInventory.item);

        // Rows are recycled, so old listeners are removed before adding one, or one click would
        // fire for every earlier load.
        card.GetComponent<Button>().onClick.RemoveAllListeners();
        card.GetComponent<Button>().onClick.AddListener(() => { menuItem.DynamicButtonClickHandler(); });
        // A sales card always holds a selected index, so clicking it through ItemGridClick removes
        // that item from the sale.
        menuItem.DynamicClickHandler = () => { ItemGridClick(menuItem); };
        menuItem.SetItemButton(false);

    }


    /// <summary>
    /// Fills one main-grid card from the displayed list, queues its texture download and marks it
    /// selected when its inventory index is in the sell selection; the last row's unused cards are
    /// hidden.
    /// </summary>
    private void LoadCard(int index, GameObject card)
    {
        //if we're exceeding the list, disable extra cards

        List<InventoryItem> itemList = _equipment;

        if (index >= itemList.Count)
        {
            card.SetActive(false);

            return;
        }

        //ensure card is active
        card.SetActive(true);

        //get references
        MenuItem menuItem = card.GetComponent<MenuItem>();
        InventoryItem invItem = itemList[index];

        card.name = index + " : " + invItem.item.name;
        _logger.LogInfo($"Loading card {card.name}");   //dont save the index as part of this cards state, it will be passed into this context

        menuItem.UnsetItemButton();

        menuItem.ItemInventory = invItem;
        menuItem.InventoryManager = this;
        menuItem.ItemInventory.item.FillEnums();
        menuItem.isForgingItem = true;
        // Stored as the position in the full inventory, not in the displayed list, because the
        // selection is kept in those terms.
        menuItem.itemInventoryIndex = _inventory.FindIndex(y => y.item == menuItem.ItemInventory.item);
        menuItem.DynamicClickHandler = () => { ItemGridClick(menuItem); };
        // ItemGridClick searches this list to reset the grid card's sprite when an item is removed
        // from the sale through its sales card.
        menuItemList.Add(menuItem);

        // An empty queue means no drain is running, so a new DownloadQueue coroutine is started;
        // otherwise the running one picks this card up.
        if (_downloadQueue.Count < 1) //will only download sequentially for optimization
        {
            StopCoroutine(DownloadQueue(_downloadQueue));
            _downloadQueue.Enqueue(menuItem);
            StartCoroutine(DownloadQueue(_downloadQueue));
        }
        else
        {
            _downloadQueue.Enqueue(menuItem);    
        }
        

        if (_selectedItemsToSell.Any(a => a == menuItem.itemInventoryIndex))
        {
            menuItem.GetComponent<Image>().sprite = menuItem.EquippedSprite;
        }
    }

    /// <summary>
    /// The infinite scroll asks for each row's height; every main-grid row is 80 and every sales
    /// row is 65.
    /// </summary>
    private static int OnHeightItem(int index)
    {
        return 80;
    }

    private static int OnHeightSalesItem(int index)
    {
        return 65;
    }

    /// <summary>
    /// Downloads the raider again, replaces the full and displayed lists with unfiltered data and
    /// tells the scroll how many rows were added.
    /// </summary>
    private void OnRefreshInventory(InfiniteScroll.Direction direction) //called by OnPull when user pulls inventory down to refresh data
    {
        _logger.LogInfo("Refreshing Inventory...");

        // Rows as InitInfinite counts them. For example, 20 items at 7 per row gives 2 + 1 = 3.
        int oldCount = RowCount();

        // The callback runs when the download returns; until then the grid keeps showing the old
        // rows.
        ServiceLocator.Get<BackendService>().DownloadRaiderData(
            GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(),(r) =>
            {
                LoadedRaider newRaider = new LoadedRaider(JsonUtility.FromJson<RaiderData>(r), GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit());
                GameManager.PlayerRaiders.UpdateRaiderInventory(newRaider);
                _inventory = newRaider.raiderData.inventory;
                _equipment = FilterInventory(_inventory);

                int newCount = RowCount();

                _logger.LogSuccess($"Refreshing Inventory - Old Count: {oldCount} ; New Count {newCount}");

                // The list becomes newCount rows long, the rows past the old count being new.
                infiniteScroll.ApplyDataTo(newCount, newCount - oldCount, direction);

            });
    }
    
    /// <summary>
    /// Hashes either the selected items or the whole inventory with MD5 and writes the 16 bytes as
    /// 32 lowercase hex characters.
    /// </summary>
    private string GenerateHash(bool soldItemsCheck)
    {
        MD5 md5 = MD5.Create();
        byte[] data = soldItemsCheck ? _hasher.GenerateItemsHash(_inventory, _selectedItemsToSell, md5) : _hasher.GenerateInventoryHash(_inventory, md5);

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" pads each byte to two digits, so 10 becomes "0a" and the string length is
            // fixed.
            sBuilder.Append(data[i].ToString("x2"));
        }
        return sBuilder.ToString(); // Return the hexadecimal string.
    }

    /// <summary>
    /// Does and handles updating player data by web request
    /// </summary>
    private static void UpdateRaiderInfo(string raiderData)
    {
        LoadedRaider newRaider = new LoadedRaider(JsonUtility.FromJson<RaiderData>(raiderData), GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit());
        GameManager.PlayerRaiders.UpdateRaiderInventory(newRaider);

        
        ServiceLocator.Get<LoadingScreen>().HideLoadingScreen();
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.MainMenu);
    }

    /// <summary>
    /// Shows the basic loading screen before the download; UpdateRaiderInfo hides it and leaves the
    /// scene once the data arrives.
    /// </summary>
    public void ExitLaz()
    {
        _noItemsForSaleMessage.gameObject.SetActive(false);
        ServiceLocator.Get<LoadingScreen>().SelectLoadingScreen(Enums.ELoadingScreens.Basic);
        ServiceLocator.Get<LoadingScreen>().ShowLoadingScreen();
        
        ServiceLocator.Get<BackendService>().DownloadRaiderData(
            GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(),(UpdateRaiderInfo));
    }

    /// <summary>
    /// The balance is held as a string of base units; dividing by 10^18 gives whole units, so
    /// "2500000000000000000" returns 2.5. A missing AURUM entry returns 0.
    /// </summary>
    private double GetAurumValue()
    {
        
        if (GameManager.StashCurrency.Balance.BalanceCurrency.TryGetValue("AURUM", out string nativeBalanceString))
        {
            // Parse throws on a string that is not an integer; the cast to double can lose
            // precision on very large balances.
            double nativeTokenBalance = (double)BigInteger.Parse(nativeBalanceString) / (Math.Pow(10, 18));
            return nativeTokenBalance;
        }

        return 0;
    }

    private void UpdateAurumBalance()
    {
        if (GetAurumValue() > 0)
        {
            // Two decimals in the invariant culture, so 2.5 shows as "2.50" whatever the device
            // locale.
            _aurumText.text = GetAurumValue().ToString("F2", CultureInfo.InvariantCulture);
        }
        else
        {
            _aurumText.text = "0.00";
        }
    }

    /// <summary>
    /// Handles the pricing reply: stores the minimum level, shows the allowed range, loads and
    /// filters the inventory and schedules the grid fill.
    /// </summary>
    private void SetMinimum(string text)
    {
        LazInfo lazInfo = UnityEngine.JsonUtility.FromJson<LazInfo>(text);
        
        _minimumItemLevel = lazInfo.min_ilvl;
        // The range spans seven levels from the minimum: 10 shows "10 - 16".
        _ilvlRange.text = lazInfo.min_ilvl + " - " + (lazInfo.min_ilvl + 6);
        
        _inventory = GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory;
        _equipment = FilterInventory(_inventory);
        
        // The message shows only when nothing passes the filter; the grid is still initialised.
        if (_equipment.Count() == 0)
        {
            _noItemsForSaleMessage.gameObject.SetActive(true);
        }
        else
        {
            _noItemsForSaleMessage.gameObject.SetActive(false);
        }
        
        LoadItems();
    }

    private void LoadItems()
    {
        // InitInfinite runs half a second later instead of at once.
        Invoke(nameof(InitInfinite), 0.5f);
    }

    public void InitInfinite()
    {
        // RowCount uses integer division before CeilToInt, then adds one: 14 items give 2 + 1 = 3
        // rows, the last all hidden; fewer than seven items give 1 row, and none give 1 row of
        // hidden cards.
        infiniteScroll.InitData(RowCount());
    }

    //      ( number of items / / itemsPerRow)
    private int RowCount() => _equipment.Count < _numOfCardsPerRow ? 1 : Mathf.CeilToInt((float)(_equipment.Count / _numOfCardsPerRow)) + 1;

    /// <summary>
    /// Sizes the sales grid the same way with three per row: 5 selected give 1 + 1 = 2 rows, 6 give
    /// 3, and an empty selection gives 1 row of hidden cards.
    /// </summary>
    private void LoadSelectedItems()
    {
        //      ( number of items / / itemsPerRow)
        salesScroll.InitData(_selectedItemsToSell.Count < _numOfCardsPerRowOnSalesTab ? 1 : Mathf.CeilToInt((float)(_selectedItemsToSell.Count / _numOfCardsPerRowOnSalesTab)) + 1);
    }
    
    /// <summary>
    /// Clears the card list so it refills as rows load again, then schedules the grid fill.
    /// </summary>
    private void UpdateCreatedItems()
    {
        Debug.Log("COUNT IS " + menuItemList.Count);
        menuItemList.Clear();
        LoadItems();
    }
    
    /// <summary>
    /// Starts one card's texture download, waits for its callback, then waits for the end of the
    /// frame before the next; the loop ends when the queue is empty. If a callback never runs, the
    /// loop stays on that card.
    /// </summary>
    private static IEnumerator DownloadQueue(Queue<MenuItem> queue)
    {
        while(queue.Count > 0)
        {
            bool isDone = false;
            var item = queue.Dequeue();
            item.ItemInventory.DownloadItemTextures(() =>
            {
                isDone = true;
                // The card's button is set only after its textures have arrived.
                item.SetItemButton(false);
            }, true);

            yield return new WaitUntil(() => isDone);

            yield return new WaitForEndOfFrame();
        }
    }
    
    public List<MenuItem> menuItemList = new List<MenuItem>(); // for ease of access since we're only referencing the menu item
    /// <summary>
    /// Used by both grids: adds the card's inventory index to the sale or removes it, updates
    /// sprites, then redraws the sales grid and requests a new price.
    /// </summary>
    private void ItemGridClick(MenuItem menuItem)
    {
        if (saleInProgress)
        {
            SetButtonText("Keep waiting..");
            return;
        }

        //if clicked was past equipped

        if (_selectedItemsToSell.Any(index => index == menuItem.itemInventoryIndex))
        {
            // The clicked card may be a sales card, so the main-grid card with the same inventory
            // index is found to reset its sprite as well.
            MenuItem menuItemSeller = menuItemList.Find(mItem => mItem.itemInventoryIndex == menuItem.itemInventoryIndex); // for ease of access since we're only referencing the menu item

            if (menuItemSeller != null)
            {
                menuItemSeller.GetComponent<Image>().sprite = menuItemSeller.UnequippedSprite;
            }
            menuItem.GetComponent<Image>().sprite = menuItem.UnequippedSprite; // set unsel for current item

            // List<int>.Remove removes the first matching value, not the element at that position.
            _selectedItemsToSell.Remove(menuItem.itemInventoryIndex);
        }

        //else if not past equipped -----
        else
        {
            _selectedItemsToSell.Add(menuItem.itemInventoryIndex);

            menuItem.GetComponent<Image>().sprite = menuItem.EquippedSprite;
        }

        LoadSelectedItems();
        // The price is fetched again even when the selection becomes empty.
        SetPriceInfo(_selectedItemsToSell);
    }

    /// <summary>
    /// Handles getting the prices from returned JSON file
    /// </summary>
    /// <param name="text"></param>
    private void GetPrice(string text)
    {
        LazPriceInfo lazPriceInfo = JsonUtility.FromJson<LazPriceInfo>(text);

        SetButtonText("Sell for " + lazPriceInfo.price);

        //allow to sell
        sellButton.interactable = true;
    }

    /// <summary>
    /// Turns the selected indices into inventory items, disables the sell button and asks the
    /// backend to price them, with GetPrice as the callback.
    /// </summary>
    private void SetPriceInfo(List<int> itemsToSell)
    {
        // Compile inventory items of the items to sell

        List<InventoryItem> inventoryItems = new();

        for (int i = 0; i < itemsToSell.Count; i++)
        {
            inventoryItems.Add( _inventory[ itemsToSell[i]] );
        }
        
        sellButton.interactable = false;
        SetButtonText("Loading price..");

        StartCoroutine(ServiceLocator.Get<BackendService>().GetPricingInfo(inventoryItems, GameManager.PlayerRaiders.ActiveRaider, GetPrice));
    }

    /// <summary>
    /// Refuses an empty selection; otherwise locks the button and clicks and sends the raider's
    /// token id, the selected indices, the whole-inventory hash and the selected-items hash.
    /// </summary>
    public void StartSale()
    {
        if (_selectedItemsToSell.Count <= 0)
        {
            SetButtonText("No Item!");
            return;
        }
        
        SetButtonText("Selling...");
        sellButton.interactable = false;
        saleInProgress = true;
        StartCoroutine(ServiceLocator.Get<BackendService>().SellItem(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId, 
            _selectedItemsToSell, GenerateHash(false), GenerateHash(true), ProcessSale, ProcessFailedSale));
    }

    /// <summary>
    /// After two seconds the button and card clicks work again; the label keeps its error text
    /// until the next price request.
    /// </summary>
    private IEnumerator ResetButton()
    {
        yield return new WaitForSeconds(2f);
        sellButton.interactable = true;
        saleInProgress = false;
    }

    private void ProcessFailedSale(string text)
    {
        SetButtonText("Sorry, error");
        StartCoroutine(ResetButton());
    }

    private void SetButtonText(string text)
    {
        sellButton.GetComponentInChildren<TMP_Text>().text = text;
    }

    /// <summary>
    /// Runs after a successful sale: clears the selection, stores the new raider data, fills each
    /// item's enums, refreshes the balance and rebuilds the main grid.
    /// </summary>
    private void HandleSale(string text)
    {
        _selectedItemsToSell.Clear();
        LoadSelectedItems();
        SetButtonText("Reloading...");
        
        // Built from the raider data downloaded after the sale, not from the sale reply itself.
        LoadedRaider newRaider = new LoadedRaider(JsonUtility.FromJson<RaiderData>(text), GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit());
        GameManager.PlayerRaiders.UpdateRaiderInventory(newRaider);

        List<InventoryItem> updatedInventory = new();

        foreach (var item in newRaider.raiderData.inventory)
        {
            item.item.FillEnums();
            updatedInventory.Add(item);
        }

        // The balance updates whenever its download returns, independent of the grid rebuild
        // below.
        ServiceLocator.Get<BackendService>().DownloadBalanceData(UpdateBalanceUI);
        UpdateInventory(updatedInventory);

        SetButtonText("Choose Item");

        saleInProgress = false;
    }

    private void UpdateBalanceUI(string balanceData)
    {
        ServiceLocator.Get<PlayerData>().SetBalanceData(balanceData);
        UpdateAurumBalance();
    }

    /// <summary>
    /// Handles updating the display items after a successful sale.
    /// </summary>
    private void ProcessSale(string jsonString)
    {
        ServiceLocator.Get<BackendService>().DownloadRaiderData(
            GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(),(HandleSale));
    }

    /// <summary>
    /// Returns a new list in the original order, keeping only items with a gear type that are not
    /// traded, not runes, not equipped and at or above the minimum level.
    /// </summary>
    private List<InventoryItem> FilterInventory(IReadOnlyList<InventoryItem> someInv)
    {
        List<InventoryItem> newList = new();
        for (var i = 0; i < someInv.Count; i++)
        {
            InventoryItem item = someInv[i];

            if (string.IsNullOrWhiteSpace(item.item.gearType)) continue;
            if (item.item.traded) continue;
            // The check looks for the lowercase name of the Rune gear type inside the gear type
            // string.
            if (item.item.gearType.Contains(Enums.EGearType.Rune.ToString().ToLower())) continue;
            if (item.equipped) continue;
            if (item.item.level < _minimumItemLevel) continue;
            
            newList.Add(item);
        }

        return newList;
    }

    /// <summary>
    /// Replaces both lists and schedules a full grid rebuild.
    /// </summary>
    private void UpdateInventory(List<InventoryItem> updatedInventory)
    {
        _inventory = updatedInventory;
        _equipment = FilterInventory(_inventory);

        UpdateCreatedItems();
    }

    public void OpenWindowItemInfo(InventoryItem currentlyViewedItem, Vector2 position = new())
    {
        // Pivot (1, 0.5) puts the panel's right edge at the given position, so it opens to the
        // left of it, centred vertically.
        itemInfoShower.GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f); //could be set in prefab honestly
        itemInfoShower.transform.position = position;

        itemInfoShower.UpdateItemInfo(currentlyViewedItem.item);
        
    }

    public ItemInfoShower getItemInfoShower()
    {
        return itemInfoShower;
    }

    /// <summary>
    /// Every filter or sort starts again from the raider's current inventory: the displayed list is
    /// reset, rows are recycled, then the callback builds the new list from that reset list.
    /// </summary>
    private void SetSortByFilter(Func<List<InventoryItem>> filterCallback)
    {
        menuItemList.Clear(); // for ease of access since we're only referencing the menu item

        _inventory = GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory;
        _equipment = FilterInventory(_inventory);

        if (infiniteScroll.gameObject.GetComponent<ScrollRect>().content != inventoryParent)
        {
            // Points the scroll back at the main grid's content before recycling the rows.
            infiniteScroll.gameObject.GetComponent<ScrollRect>().content = inventoryParent; //reassign reference to self from the recycle function
        }

        infiniteScroll.RecycleAll();

        // The callback reads the displayed list at call time, so it sees the freshly reset list,
        // not an earlier filtered one.
        _equipment = filterCallback.Invoke();

        // Cancelling first means rapid changes lead to a single grid fill, one second after the
        // last.
        CancelInvoke(nameof(InitInfinite));
        Invoke(nameof(InitInfinite), 1);
    }

    /// <summary>
    /// Called by the sort-by toggles: clears the stat sort toggles, inactive ones included, without
    /// firing their events, so only one ordering is active; switching off sends 0.
    /// </summary>
    public void SetSortByFilter(bool isSet , int filter)//isSet actually is isOn
    {
        var toggleGroup = statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true);//don't want to use Groups cause they're handled manually to allow for off toggles, but only having one set to on
        foreach(Toggle toggle in toggleGroup)
        {
            toggle.SetIsOnWithoutNotify(false);

        }

        filter = isSet ? filter : 0;

        SetSortByFilter(() => _filterHandler.OrderByValue(_equipment, filter));
    }

    /// <summary>
    /// Switching a slot toggle off sends 0 to the filter handler.
    /// </summary>
    public void SetEquipmentTypeFilter(bool isSet, int filter)//isSet actually is isOn
    {
        filter = isSet ? filter : 0;

        SetSortByFilter(() => _filterHandler.FilterByType(_equipment, filter));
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

    public void OnSearchBarInput(String searchString)
    {
        //filter all items to names with given string
        SetSortByFilter(() => _filterHandler.FilterByString(_equipment, searchString));
    }

    /// <summary>
    /// Passes the on or off state straight to the handler instead of turning it into 0.
    /// </summary>
    public void SetStatFilter(bool isSet, int filter)
    {
        SetSortByFilter(() => _filterHandler.FilterWithTypeOf(_equipment, filter , isSet));
    }

    /// <summary>
    /// Counterpart of the public SetSortByFilter: clears the sort-by toggles without notification,
    /// so a stat ordering replaces the chosen sort-by.
    /// </summary>
    public void SetStatSortOrder(bool isSet, int filter)
    {


        var toggleGroup = SortByTogglesGroupParent.GetComponentsInChildren<Toggle>();//don't want to use Groups cause they're handled manually to allow for off toggles, but only having one set to on
        foreach (Toggle toggle in toggleGroup)
        {
            toggle.SetIsOnWithoutNotify(false);

        }

        filter = isSet ? filter : 0;

        SetSortByFilter(() => _filterHandler.OrderByValue(_equipment, filter));
    }

    public void CloseStatToggleGroupDisplay()
    {
        statMenuToggleGroupParent.SetActive(false);
    }

    public void CloseEquipmentToggleGroupDisplay()
    {
        EquipmentToggleGroupParent.SetActive(false);
    }

    /// <summary>
    /// Resets the handler, the search text and every toggle without firing their callbacks, so the
    /// grid is not redrawn here.
    /// </summary>
    public void ResetAllFilters()
    {
        _filterHandler.ResetAllFilters();
        searchField.SetTextWithoutNotify("");

        // Called without includeInactive, so sort-by toggles under an inactive object are not
        // found.
        var sortByToggles = SortByTogglesGroupParent.GetComponentsInChildren<Toggle>(); 
        foreach (Toggle toggle in sortByToggles)
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        var statFilterToggles = statFilterToggleGroupParent.GetComponentsInChildren<Toggle>(true);
        foreach (Toggle toggle in statFilterToggles)
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        var statSortToggles = statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true);
        foreach (Toggle toggle in statSortToggles)
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        var equiptmentToggles = EquipmentToggleGroupParent.GetComponentsInChildren<Toggle>(true);
        foreach (Toggle toggle in equiptmentToggles)
        {
            toggle.SetIsOnWithoutNotify(false);
        }
    }
}
