/*
 * Drives an inventory screen that shows the active raider's items as four-card rows in an infinite
 * scroll, with filter, sort, search and potion views. Most view changes follow one path: the
 * scroll is recycled, ResetInventory rebuilds _inventory from the raider's data, a filter produces
 * _filteredEquipment, and after the end of the frame InitInfinite sizes the scroll from RowCount.
 * The scroll then calls LoadCardRow for each visible row, and each card joins a texture download
 * queue that DownloadQueuedMenuItems drains one card at a time. Equipped state is kept per slot in
 * EquippedItems and _equippedItemButtons, which EquipItem and UnequipItem update together. Pulling
 * the list downloads the raider data again and resizes the scroll without rebuilding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Mopsicus.InfiniteScroll;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class InventoryMenuManager : MonoBehaviour ,ITooltipFacilitator
{
    //Manager
    public InventoryManager MainMenuManager;
    public ItemInfoShower ItemInfoShower;
    private LoggerService _logger;

    public InfiniteScroll infiniteScroll;
    /// <summary>
    /// The filter tab currently drawn as selected; SendFilterButtonInFront reads it to restore the
    /// old tab's sprites and then replaces it with the new tab.
    /// </summary>
    [SerializeField] private Transform _lastButtonFilter;
    public GameObject ItemPrefab;
    public GameObject PotionPrefab;
    public bool filter = false;
    /// <summary>
    /// Looked up on this same GameObject in Awake; every toggle, search and tab handler builds its
    /// list through it, while FilterEquipment uses the static helpers in this class instead.
    /// </summary>
    private IFiltering<InventoryItem, int, int> _filterHandler;
    //MenuUI
    [Header("UI")] 
    public RectTransform inventoryParent;
    public RectTransform potionParent;
    public Image equipFilter;
    public Sprite SelectedFilter;
    public Sprite unselectedFilter;
    public GameObject FilterParent;
    public List<Sprite> selectedIcon = new();
    public List<Sprite> unselectedIcon = new();
    [SerializeField] private Button StatsDisplayButton;
    [SerializeField] private Button EquipmentFilterDisplayButton;

    [SerializeField] private GameObject SortByTogglesGroupParent;
    [SerializeField] private GameObject statMenuToggleGroupParent;
    [SerializeField] private GameObject statFilterToggleGroupParent;
    [SerializeField] private GameObject statSortToggleGroupParent;
    [SerializeField] private TMP_InputField searchField;
    [SerializeField] private GameObject EquipmentToggleGroupParent;
    [SerializeField] private GameObject mainFiltersParent;
    [SerializeField] private GameObject toggleGO;

    //Scrolling
    [Header("List Scrolling")] 
    public Scrollbar _inventoryScrollbar;
    public Button scrollDownButton;
    public Button scrollUpButton;
    
    [SerializeField] private Transform _itemInfoSelectItem;
    [SerializeField] private Transform _itemInfoEquipedItem;
    
    /// <summary>
    /// Each entry must share its index with selectedIcon and unselectedIcon, because
    /// SendFilterButtonInFront picks a tab's icon by its position in this list.
    /// </summary>
    public List<Transform> filtersTransforms = new();

    //Item Lists
    [Header("Item lists")] 
    private List<InventoryItem> _inventory;
    /// <summary>
    /// Despite the name, this holds whatever the current view shows, such as runes or search
    /// results. Card index n in the scroll reads element n, so LoadCard and RowCount depend on it.
    /// </summary>
    private List<InventoryItem> _filteredEquipment;
    private List<Potion> _potions;
    /// <summary>
    /// Cards waiting for their textures. Element 0 is the one being downloaded, and
    /// DownloadQueuedMenuItems removes it only after its callback has run.
    /// </summary>
    private List<MenuItem> _downloadQueue;

    //Menu Item Lists
    [Header("Menu Item Lists")] 
    private Dictionary<ESlot, MenuItem> _equippedItemButtons;

    /// <summary>
    /// The equipped item for each slot, rebuilt by ResetInventory. UnequipItem leaves the key with
    /// a null value rather than removing it, which is why readers test for both.
    /// </summary>
    private Dictionary<ESlot, InventoryItem> EquippedItems { get; set; }

    //Filters
    [Header("Filters")] 
    private Enums.EInventoryFilter _filter;

    //Pooling
    [Header("Pooling")]
    private GameObjectPooler _menuItemPooler;

    #region Unity Functions
    void Awake()
    {
        // The filtering component must already be on this GameObject; every later filter call goes
        // through it.
        _filterHandler = GetComponent<IFiltering<InventoryItem, int, int>>();
        _menuItemPooler = gameObject.AddComponent<GameObjectPooler>();
        _menuItemPooler.parent = inventoryParent;
        _menuItemPooler.prefab = ItemPrefab;
        
        _logger = ServiceLocator.Get<LoggerService>();

        _equippedItemButtons = new Dictionary<ESlot, MenuItem>();
        EquippedItems = new Dictionary<ESlot, InventoryItem>();
        _inventory = new List<InventoryItem>();
        _filteredEquipment = new List<InventoryItem>();
        _potions = new List<Potion>();
        _downloadQueue = new List<MenuItem>();

        // Rows are filled, sized and refreshed by these callbacks, so they must be hooked up
        // before OnEnable first calls InitData.
        infiniteScroll.OnFill += LoadCardRow;
        infiniteScroll.OnHeight += OnHeightItem;
        infiniteScroll.OnPull += OnRefreshInventory;

        // Toggles are created once per component lifetime; running this again would add a second
        // set to every group.
        CreateToggles();
    }

    void OnEnable()
    {
        // Marks the equipment tab as selected each time the screen opens.
        SendFilterButtonInFront(equipFilter.transform);
        MainMenuManager.UpdateSprites();
        _inventoryScrollbar.value = 0f;
        // Clears the list to empty first, so no stale cards show while the fresh raider data
        // downloads.
        UpdateInventoryUISorting(true);
        
        // After the download, the raider data is replaced and the list is rebuilt without runes.
        // The filter step is skipped if the screen was closed in the meantime, but the raider data
        // is still updated.
        ServiceLocator.Get<BackendService>().DownloadRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), s =>
        {
            UpdateRaiderInfo(s);

            if(gameObject.activeInHierarchy)
                SetSortByFilter(()=> {return _filterHandler.FilterExcludeType(_inventory, (int)Enums.EGearType.Rune, true);});
            
            _inventoryScrollbar.value = 0f;
        });
    }

    void OnDisable()
    {
        // Coroutines end when the object is disabled, and StopAllCoroutines also stops any texture
        // download chain still running.
        _filter = Enums.EInventoryFilter.Equipment;
        StopAllCoroutines();
    }
    #endregion

    #region Buttons

    /// <summary>
    /// Adds 1000 to the scroll's vertical velocity in the chosen direction, but only while the
    /// speed in that direction is below 4000. A press at 3500 therefore gives 4500, and the next
    /// press adds nothing.
    /// </summary>
    public void ScrollButtonHandler(bool isDown)
    {
        if (isDown)
        {
            infiniteScroll._scroll.velocity += infiniteScroll._scroll.velocity.y < 4000f ? Vector2.up * 1000 : Vector2.zero;
        }
        else
        {
            infiniteScroll._scroll.velocity += infiniteScroll._scroll.velocity.y > -4000f ? Vector2.down * 1000 : Vector2.zero;
        }

        // A scrollbar value of 1 disables the up button and 0 disables the down button; any value
        // in between enables both.
        if(_inventoryScrollbar.value == 1)
            scrollUpButton.interactable = false;
        else scrollUpButton.interactable = true;
        if(_inventoryScrollbar.value == 0)
            scrollDownButton.interactable = false;
        else scrollDownButton.interactable = true;
    }
    
    #endregion
    
    #region Item Lists and Menu Items

    /// <summary>
    /// Each row holds four cards: row 2 maps to item indexes 8 to 11. The row prefab must have at
    /// least four children, in card order.
    /// </summary>
    private void LoadCardRow(int index, GameObject row)
    {
        row.name = index.ToString();
        index *= 4;
        for (int i = 0; i < 4; i++)
        {
            LoadCard(index + i, row.transform.GetChild(i).gameObject);
        }
    }

    private void LoadCard(int index, GameObject card)
    {
        List<InventoryItem> items = _filteredEquipment;
        
        // Positions past the end of the list hide the card. This is how a short last row, or an
        // empty list that still has one row, shows blank spaces.
        if (index >= items.Count)
        {
            card.SetActive(false);
            return;
        }

        card.SetActive(true);
        MenuItem menu = card.GetComponent<MenuItem>();
        InventoryItem item = items[index];
        
        card.name = index+" : "+item.item.name;
        
        _logger.LogInfo("Loading card " + card.name);
        
        // The card is reused by the scroll, so the previous item's textures are cleared before the
        // new item's textures arrive.
        menu.UnsetItemButton(); //To make sure the button textures are unset during loading
        menu.ItemInventory = item;
        menu.InventoryManager = this;
        menu.ItemInventory.item.FillEnums();

        // An empty queue means no download chain is running, so this card starts a new one.
        // Otherwise the running chain will reach the card in its turn.
        if (_downloadQueue.Count < 1)
        {
            StopCoroutine(DownloadQueuedMenuItems());
            _downloadQueue.Add(menu);
            StartCoroutine(DownloadQueuedMenuItems());
        }
        else
        {
            _downloadQueue.Add(menu);
        }
        
        
        // Records the card that shows the equipped item for its slot, so UnequipItem and EquipItem
        // can update that card later.
        if (menu.ItemInventory.equipped)
        {
            _equippedItemButtons[menu.ItemInventory.item.eSlot] = menu;
        }
    }
    
    /// <summary>
    /// Downloads textures for the head of the queue, waits for the callback, removes the head, then
    /// starts itself again for the next card. When the queue is empty it stops and logs success.
    /// Only one chain should run at a time, because each step removes element 0.
    /// </summary>
    private IEnumerator DownloadQueuedMenuItems()
    {
        if (_downloadQueue.Count > 0)
        {
            var isDone = false;
            _downloadQueue[0].ItemInventory.DownloadItemTextures(() =>
            {
                try
                {
                    isDone = true;
                    // The queue is checked again because ResetInventory may have cleared it during
                    // the download. The button shows the textures only if an icon arrived;
                    // otherwise it stays unset.
                    if (_downloadQueue.Count > 0 && _downloadQueue[0].itemInventory.item.iconTexture != null)
                    {
                        _downloadQueue[0]?.SetItemButton();
                    }
                    else if(_downloadQueue.Count > 0)
                    {
                        _downloadQueue[0]?.UnsetItemButton();
                    }
                }
                catch (Exception e)
                {
                    // isDone is set in the catch as well, so a failing button update cannot leave
                    // the coroutine waiting forever.
                    isDone = true;
                    _logger.LogWarning(e.ToString());
                }
            });
            yield return new WaitUntil(()=>isDone);
            _downloadQueue.RemoveAt(0);
            StartCoroutine(DownloadQueuedMenuItems());
        }
        else
        {
            _logger.LogSuccess("Inventory texture batch downloaded!", this);
        }
    }
    
    #endregion

    #region Inventory Handling
    
    /// <summary>
    /// Throws away all list, pool and equipped state and rebuilds it from
    /// MainMenuManager.currentRaider. With forceEmpty, the item list starts empty instead.
    /// StopAllCoroutines runs first, so no download callback changes the queue after it is cleared.
    /// </summary>
    private void ResetInventory(bool forceEmpty = false)
    {
        _logger.LogInfo("Resetting inventory...", this);
        
        StopAllCoroutines();
        _menuItemPooler.Pool.Clear();
        
        _equippedItemButtons.Clear();
        EquippedItems.Clear();
        _inventory.Clear();
        _filteredEquipment.Clear();
        _potions.Clear();
        _downloadQueue.Clear();

        _inventory = forceEmpty
            ? new List<InventoryItem>()
            : new List<InventoryItem>(MainMenuManager.currentRaider.raiderData.inventory);
        _logger.LogDetailedInfo("Inventory content: ", GameManager.PlayerRaiders.ActiveRaider.raiderData.ToStringInventoryList(), this);


        // After reversing, the last item in the raider's list is shown first. EquippedItems and
        // the rune-free list are then built from this reversed order.
        _inventory.Reverse(); //To show most recent items first
        // GetAllEquippedItems uses Dictionary.Add, so two equipped items sharing a slot cause an
        // ArgumentException here.
        EquippedItems = GetAllEquippedItems(_inventory);
        _filteredEquipment = GetAllItemsExceptGearType(_inventory, Enums.EGearType.Rune);

        _logger.LogSuccess("Inventory reset! inventory items: " + _inventory.Count + "; equipment: " + _filteredEquipment.Count, this);
    }

    /// <summary>
    /// The panel is anchored at its right middle and placed at the selected-item marker. An
    /// equipped item is compared with itself. An unequipped item is compared with the item equipped
    /// in the same slot, or shown alone if that slot is empty or holds null.
    /// </summary>
    public void OpenWindowItemInfo(InventoryItem currentlyViewedItem, Vector2 position)
    {
        ItemInfoShower.GetComponent<RectTransform>().pivot = new Vector2(1, .5f);
        ItemInfoShower.transform.position = _itemInfoSelectItem.position; 
        if (currentlyViewedItem.equipped == true)
        {
            ItemInfoShower.UpdateItemInfo(currentlyViewedItem.item,currentlyViewedItem.item);
        }
        else
        {
            if (!EquippedItems.ContainsKey(currentlyViewedItem.item.eSlot))
            {
                ItemInfoShower.UpdateItemInfo(currentlyViewedItem.item);
            }
            else
            {
                if (EquippedItems[currentlyViewedItem.item.eSlot] != null)
                {
                    ItemInfoShower.UpdateItemInfo(currentlyViewedItem.item, EquippedItems[currentlyViewedItem.item.eSlot]?.item);
                }
                else
                {
                    ItemInfoShower.UpdateItemInfo(currentlyViewedItem.item);
                }
            }
            
        }
    }


    /// <summary>
    /// With no panel transform given, the equipped-item marker and a right-middle pivot are used.
    /// With a transform but no pivot, the default pivot is (0, 0).
    /// </summary>
    public void OpenEquippedItemInfo(Item equipedItem, Transform panelPos = null, Vector2 rectPivot = default)
    {
        if (panelPos != null)
        {
            ItemInfoShower.GetComponent<RectTransform>().pivot = rectPivot;
            ItemInfoShower.transform.position = panelPos.position; 
        }
        else
        {
            ItemInfoShower.GetComponent<RectTransform>().pivot = new Vector2(1, .5f);
            ItemInfoShower.transform.position = _itemInfoEquipedItem.position;
        }
        ItemInfoShower.UpdateEquippedInfo(equipedItem);
    }

    /// <summary>
    /// Switches the scroll to the potion container and rebuilds it from the stash balance. Only the
    /// four potion keys accepted by CheckBalancePotions get a button, and each button's amount
    /// appears once its icon has downloaded.
    /// </summary>
    private void LoadPotions()
    {
        _logger.LogInfo("Loading Potions..");
        
        // Children are destroyed from the last to the first. Destroy only takes effect at the end
        // of the frame, so childCount does not change during the loop.
        for (int i = potionParent.childCount - 1; i > -1; i--)
        {
            Destroy(potionParent.GetChild(i).gameObject);
        }
        infiniteScroll.gameObject.GetComponent<ScrollRect>().content = potionParent;
        potionParent.gameObject.SetActive(true);
        
        foreach (var item in GameManager.StashCurrency.Balance.BalanceCurrency)
        {
            if (CheckBalancePotions(item.Key))
            {
                var newPotionButton = Instantiate(PotionPrefab, potionParent).GetComponent<PotionMenuUI>();
                // The icon URL is the currency assets path plus the lowercase key and ".png". The
                // amount callback captures this loop's item and button.
                newPotionButton.transform.GetChild(0).GetComponent<LoadSpriteFromURL>().DownloadSprite(TelriVik.GameConstants.AssetsConstants.Currencies + item.Key.ToLower() + ".png", () => { newPotionButton.textAmount.SetText(item.Value); });
            }
        }
    }

    private static bool CheckBalancePotions(string itemKey)
    {
        // Only exact, case-sensitive matches count; any other currency in the balance is skipped.
        if (itemKey == "MINOR_HEALTH_POTION" || itemKey == "BASIC_HEALTH_POTION" || itemKey == "MINOR_DAMAGE_POTION" || itemKey == "BASIC_DAMAGE_POTION")
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// The tab path that uses this class's own helpers. The scroll is returned from the potion
    /// container to the inventory, all rows are recycled, the data is rebuilt, and FilterEquipment
    /// then chooses the list.
    /// </summary>
    public void SetFilter(int filter, bool forceEmpty = false)
    {
        _filter = (Enums.EInventoryFilter) filter;
        _logger.LogInfo("Setting filter to: " +_filter);
        
        infiniteScroll.gameObject.GetComponent<ScrollRect>().content = inventoryParent;
        potionParent.gameObject.SetActive(false);
        
        infiniteScroll.RecycleAll();
        ResetInventory(forceEmpty);
        StartCoroutine(FilterEquipment());
    }

    /// <summary>
    /// Used by every filter-handler view. The callback runs only after ResetInventory has rebuilt
    /// _inventory, so it always filters fresh data.
    /// </summary>
    public void SetSortByFilter(Func<List<InventoryItem>> FilteredItemsCallback, bool forceEmpty = false)
    {
        UpdateInventoryUISorting(forceEmpty);
        StartCoroutine(FilterItems(FilteredItemsCallback));
    }

    /// <summary>
    /// Unless forceEmpty is set, the data is reloaded from the current raider. OnEnable and the
    /// potion tab pass true and so leave the item list empty.
    /// </summary>
    private void UpdateInventoryUISorting(bool forceEmpty)
    {
        _logger.LogInfo("Setting sort filter to: " +_filter);
        
        infiniteScroll.gameObject.GetComponent<ScrollRect>().content = inventoryParent;
        potionParent.gameObject.SetActive(false);
        
        infiniteScroll.RecycleAll();
        ResetInventory(forceEmpty);
    }
    
    /// <summary>
    /// The list is built right away. Sizing the scroll waits until the end of the frame, after
    /// RecycleAll has taken effect.
    /// </summary>
    IEnumerator FilterItems(Func<List<InventoryItem>> FilterItemsCallBack)
    {
        _filteredEquipment =  FilterItemsCallBack.Invoke();
        yield return new WaitForEndOfFrame();
        InitInfinite();
    }
    
    /// <summary>
    /// With no list passed, the freshly reset _inventory is used. The potion view returns without
    /// calling InitInfinite, so the scroll keeps its recycled rows while potionParent is shown.
    /// </summary>
    private IEnumerator FilterEquipment(List<InventoryItem> listToFilter = null)
    {
        if (listToFilter == null)
        {
            listToFilter = _inventory;
        }

        if (_filter == Enums.EInventoryFilter.Potions)
        {
            FilterParent.SetActive(false);
            LoadPotions();
        }
        else
        {
            switch (_filter)
            {
                case Enums.EInventoryFilter.Equipment:
                    FilterParent.SetActive(true);
                    // Only the equipment view shows the sub-filter panel; the sort cases below
                    // leave it as it was.
                    _filteredEquipment = GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune);
                    break;
                case Enums.EInventoryFilter.Runes:
                    FilterParent.SetActive(false);
                    _filteredEquipment = GetAllItemsOfGearType(listToFilter, Enums.EGearType.Rune);
                    break;
                case Enums.EInventoryFilter.Gems:
                    FilterParent.SetActive(false);
                    // With None, GetAllItemsOfGearType matches items whose gear type contains
                    // "none", or items with a blank gear type whose internal name contains "GEM_".
                    _filteredEquipment = GetAllItemsOfGearType(listToFilter, Enums.EGearType.None);
                    break;
                case Enums.EInventoryFilter.Mounts:
                    FilterParent.SetActive(false);
                    // An empty list still gives one row, and LoadCard hides all four of its cards.
                    _filteredEquipment = new List<InventoryItem>();
                    break;
                //Sorting
                case Enums.EInventoryFilter.AscIlvl:
                    // Every sort case first removes runes and items with a blank gear type, then
                    // sorts what is left.
                    _filteredEquipment = SortByItemLevelAsc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.DescIlvl:
                    _filteredEquipment = SortByItemLevelDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.AscRarity:
                    _filteredEquipment = SortByRarityAsc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.DescRarity:
                    _filteredEquipment = SortByRarityDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.Agility:
                    _filteredEquipment = SortByAgilityDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.Intelligence:
                    _filteredEquipment = SortByIntelligenceDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.Strength:
                    _filteredEquipment = SortByStrengthDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.Charm:
                    _filteredEquipment = SortByCharmDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.Luck:
                    _filteredEquipment = SortByLuckDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                case Enums.EInventoryFilter.Wisdom:
                    _filteredEquipment = SortByWisdomDesc(GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune));
                    break;
                default:
                    _filteredEquipment = GetAllItemsExceptGearType(listToFilter, Enums.EGearType.Rune);
                    break;
            }

            yield return new WaitForEndOfFrame();
            InitInfinite();
        }
    }

    private void InitInfinite()
    {
        // The logged row figure uses integer division before CeilToInt, so 10 items log 2.
        _logger.Log("init in finite lioadsds0 " + Mathf.CeilToInt(_filteredEquipment.Count/4) + " A " + _filteredEquipment.Count);

        infiniteScroll.InitData(RowCount());
    }

    /// <summary>
    /// Lists of fewer than 4 items get one row. Otherwise the row count is the whole number of
    /// items divided by 4, plus one: 9 items give 2 + 1 = 3 rows, and 8 items also give 3, with the
    /// third row fully hidden by LoadCard.
    /// </summary>
    private int RowCount() => _filteredEquipment.Count < 4 ? 1 : Mathf.CeilToInt(_filteredEquipment.Count / 4) + 1;

    /// <summary>
    /// Keeps the scroll in place rather than rebuilding it. The old row count is taken before the
    /// download, and after the data and filters are reapplied, the difference is passed to
    /// ApplyDataTo. For example, going from 10 to 14 items changes 3 rows to 4, so 1 row is added.
    /// </summary>
    private void OnRefreshInventory(InfiniteScroll.Direction direction)
    {
        _logger.LogInfo("Refreshing Inventory...");
        
        int oldCount = RowCount();
        ServiceLocator.Get<BackendService>().DownloadRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), r =>
        {
            UpdateRaiderInfo(r);
            ResetInventory();
            // Runs every filter the handler has active on the new inventory, so the pull keeps the
            // user's current view.
            _filteredEquipment = _filterHandler.ExecuteAllFiltersAndSort(_inventory);
            int newCount = RowCount();
            _logger.LogSuccess("Refreshing Inventory - Old Count: "+oldCount + " ; New Count " + newCount);
            infiniteScroll.ApplyDataTo(newCount,(newCount - oldCount),direction);
        });
    }
    #endregion

    #region Utils

    /// <summary>
    /// Parses the downloaded JSON into RaiderData and wraps it with the active raider's guild
    /// raider and name. Both the metadata and the inventory of the shared raider list are then
    /// replaced.
    /// </summary>
    private static void UpdateRaiderInfo(string raiderData)
    {
        PlayerData player = ServiceLocator.Get<PlayerData>();
        LoadedRaider updatedRaider = new LoadedRaider(Newtonsoft.Json.JsonConvert.DeserializeObject<RaiderData>(raiderData),GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit());
        GameManager.PlayerRaiders.UpdateRaiderMetaData(updatedRaider);
        GameManager.PlayerRaiders.UpdateRaiderInventory(updatedRaider);
    }
    
    /// <summary>
    /// Every row is 60 units high, whatever its index or contents.
    /// </summary>
    private static int OnHeightItem(int index)
    {
        return 60;
    }
    #endregion

    #region Filters

    /// <summary>
    /// The previous tab is moved to the back and given the unselected sprites. The new tab is moved
    /// to the front, drawn last, and given the selected sprites. If both are the same transform,
    /// the first match in the loop gives it the selected icon. Setting the scrollbar to 1 moves the
    /// view to the top.
    /// </summary>
    public void SendFilterButtonInFront(Transform buttonFilter)
    {

        _lastButtonFilter.SetAsFirstSibling();

        _lastButtonFilter.GetComponent<Image>().sprite = unselectedFilter;
        buttonFilter.SetAsLastSibling();

        for (int i = 0; i < filtersTransforms.Count; i++)
        {
            if (filtersTransforms[i] == buttonFilter)
            {
                buttonFilter.GetChild(0).GetComponent<Image>().sprite = selectedIcon[i];
            }
            else if (filtersTransforms[i] == _lastButtonFilter)
            {
                _lastButtonFilter.GetChild(0).GetComponent<Image>().sprite = unselectedIcon[i];
            }
        }

        _lastButtonFilter = buttonFilter;
        _lastButtonFilter.GetComponent<Image>().sprite = SelectedFilter;
        
        _inventoryScrollbar.value = 1;
    }
    
    #endregion
    
    #region Ordering
    /// <summary>
    /// Each sort returns a new list and leaves its input unchanged. OrderBy keeps the newest-first
    /// order among equal keys.
    /// </summary>
    private static List<InventoryItem> SortByItemLevelAsc(List<InventoryItem> items)
    {
        return items.OrderBy(o=>o.item.level).ToList();
    }
    private static List<InventoryItem> SortByItemLevelDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.level).ToList();
    }
    private static List<InventoryItem> SortByRarityAsc(List<InventoryItem> items)
    {
        // Rarity is ordered by the enum's numeric value, so the order depends on how ERarity is
        // declared.
        return items.OrderBy(o=>(int)o.item.eRarity).ToList();
    }
    private static List<InventoryItem> SortByRarityDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>(int)o.item.eRarity).ToList();
    }
    /// <summary>
    /// Every stat sort puts the highest value first.
    /// </summary>
    private static List<InventoryItem> SortByAgilityDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.stats.agility).ToList();
    }
    private static List<InventoryItem> SortByIntelligenceDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.stats.intelligence).ToList();
    }
    private static List<InventoryItem> SortByStrengthDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.stats.strength).ToList();
    }
    private static List<InventoryItem> SortByCharmDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.stats.charm).ToList();
    }

    private static List<InventoryItem> SortByLuckDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.stats.luck).ToList();
    }
    
    private static List<InventoryItem> SortByWisdomDesc(List<InventoryItem> items)
    {
        return items.OrderByDescending(o=>o.item.stats.wisdom).ToList();
    }
    #endregion
    
    #region Helper Functions

    /// <summary>
    /// Items with a blank gear type count only as gems, and only when None is asked for. Other
    /// items match if their gear type contains the lowercase enum name, so Rune matches any gear
    /// type containing "rune".
    /// </summary>
    private static List<InventoryItem> GetAllItemsOfGearType(List<InventoryItem> items, Enums.EGearType type)
    {
        return items.FindAll(
            item =>
            {
                return string.IsNullOrWhiteSpace(item.item.gearType) ? item.item.internalName.Contains("GEM_") && type == Enums.EGearType.None : item.item.gearType.Contains(type.ToString().ToLower());
            });
    }
    
    private static List<InventoryItem> GetAllItemsExceptGearType(List<InventoryItem> items, Enums.EGearType type)
    {
        return items.FindAll(
            item =>
            {
                // Items with a blank gear type are always excluded, so gems of that kind never
                // appear in the equipment or sorted views.
                return !string.IsNullOrWhiteSpace(item.item.gearType) && !item.item.gearType.Contains(type.ToString().ToLower());
            });
    }
    
    private static Dictionary<ESlot, InventoryItem> GetAllEquippedItems(List<InventoryItem> items)
    {
        // Keyed by slot, so each slot can hold only one equipped item.
        var slots = new Dictionary<ESlot, InventoryItem>();
        var equippedItems = items.FindAll(item => item.equipped);
        foreach (var item in equippedItems)
        {
            slots.Add(item.item.eSlot, item);
        }
        return slots;
    }

    #endregion
    
    
    /// <summary>
    /// Overwrites both slot records, so the card and item previously stored for this slot lose
    /// their entries. The new card then refreshes itself.
    /// </summary>
    public void EquipItem(MenuItem menuItem)
    {
        _logger.LogInfo("Equipping "+menuItem.itemInventory.item.name);
        _equippedItemButtons[menuItem.ItemInventory.item.eSlot] = menuItem;
        EquippedItems[menuItem.ItemInventory.item.eSlot] = menuItem.ItemInventory;
        
        _equippedItemButtons[menuItem.ItemInventory.item.eSlot].UpdateButton();
    }

    public void UnequipItem(ESlot slot)
    {
        _logger.LogInfo("Unequipping "+slot.ToString());
        if (_equippedItemButtons.ContainsKey(slot) && _equippedItemButtons[slot] != null)
        {
            // A pooled card may have been loaded with another item since it was recorded, so the
            // flag is cleared on the slot's own item, and the card is reset only if it still holds
            // that item.
            InventoryItem equippedItem = EquippedItems.GetValueOrDefault(slot) ?? _equippedItemButtons[slot].itemInventory;
            equippedItem.equipped = false;

            if (_equippedItemButtons[slot].itemInventory == equippedItem) _equippedItemButtons[slot].UnsetItemButton();

            _equippedItemButtons[slot].UpdateButton();

        }
       
        // Both entries are set to null even when the slot was never recorded, so the keys remain
        // and readers must check for null.
        _equippedItemButtons[slot] = null;
        EquippedItems[slot] = null;
    }
    
    public void UpdateRaiderPreview()
    {
        MainMenuManager.UpdateSprites();
    }

    public ItemInfoShower getItemInfoShower()
    {
        return ItemInfoShower;
    }

    public InventoryManager GetMainMenuManager()
    {
        return MainMenuManager;
    }

    public Dictionary<ESlot, InventoryItem> GetEquippedItems()
    {
        return EquippedItems;
    }
    
    /// <summary>
    /// Builds three groups of toggles from enum values. Stat filters skip None and have no group,
    /// so several can be on at once. Sort modes below AscValue get labels and go to the sort-by
    /// group; unlabeled ones are skipped. Values from AscValue upward become "↓" toggles in the
    /// stat sort group. Equipment slots without a label here get no toggle.
    /// </summary>
    void CreateToggles()
    {
        var items = Enums.EItemStats.GetValues(typeof(Enums.EItemStats)) as Enums.EItemStats[];
        for (var i = 0; i < items.Length; i++)
        {
            if (items[i] == Enums.EItemStats.None) continue;
            var name = items[i].ToString();
            // Each stat toggle passes its enum value as an int to SetStatFilter.
            CreateIndividualToggle(name, (int) items[i], statFilterToggleGroupParent.transform, SetStatFilter);
        }

        var otherSorting = Enums.ESortByFilter.GetValues(typeof(Enums.ESortByFilter)) as Enums.ESortByFilter[];
        for (var i = 0; i < otherSorting.Length; i++)
        {
            // The numeric order of ESortByFilter decides which group a value goes to, so adding
            // enum members before or after AscValue moves them between groups.
            if (otherSorting[i] < Enums.ESortByFilter.AscValue)
            {
                if (otherSorting[i] == Enums.ESortByFilter.None) continue;
                string name = "";
                switch (otherSorting[i])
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
                if(name != "")
                    CreateIndividualToggle(name, (int) otherSorting[i], SortByTogglesGroupParent.transform, SetSortByFilter, true);
            }
            else
            {
                string name = "↓";
                CreateIndividualToggle(name, (int) otherSorting[i], statSortToggleGroupParent.transform, SetStatSortOrder, true);
            }
        }

        var equipmentTypes = ESlot.GetValues(typeof(ESlot)) as ESlot[];
        for (var i = 0; i < equipmentTypes.Length; i++)
        {
            var name = "";
            switch (equipmentTypes[i])
            {
                case ESlot.Helmet:
                case ESlot.Boots:
                case ESlot.Belt:
                name = equipmentTypes[i].ToString();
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
            }
            if(!string.IsNullOrEmpty(name))
                CreateIndividualToggle(name, (int) equipmentTypes[i], EquipmentToggleGroupParent.transform, SetEquipmentTypeFilter, true);
        }
    }

    /// <summary>
    /// The listener sends the toggle's current isOn and the captured enum value, so a callback runs
    /// both when a toggle turns on and when it turns off. Grouped toggles take the ToggleGroup on
    /// their parent, which makes them exclusive.
    /// </summary>
    void CreateIndividualToggle(string name, int val, Transform parent, Action<bool, int> listenerCallBack, bool isToggleGroup = false)
    {
        var newToggle = Instantiate(toggleGO, parent);
        newToggle.GetComponentInChildren<TextMeshProUGUI>().text = name;
        newToggle.name = name;
        Toggle toggle = newToggle.GetComponent<Toggle>();

        newToggle.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            listenerCallBack.Invoke(toggle.isOn, val);
        });
        if (isToggleGroup)
        {
            toggle.group = parent.GetComponent<ToggleGroup>();
        }
    }

    /// <summary>
    /// Pressing the tab already shown does nothing. Otherwise all filters and toggles are cleared
    /// first, so the new tab starts unfiltered, and each tab then sets which filter buttons are
    /// visible.
    /// </summary>
    public void SetFilterFromButton(int filter)
    {
        var inputFilter = (Enums.EInventoryFilter) filter;
        if (inputFilter == _filter) return;
        
        _filter = inputFilter;
        ResetAllFilters();
        
        switch (inputFilter)
        {
            case Enums.EInventoryFilter.Equipment:
                mainFiltersParent.SetActive(true);
                EquipmentFilterDisplayButton.gameObject.SetActive(true);
                StatsDisplayButton.gameObject.SetActive(true);
                SetSortByFilter(()=> {return _filterHandler.FilterExcludeType(_inventory, (int)Enums.EGearType.Rune, true);});
                break;
            case Enums.EInventoryFilter.Runes:
                mainFiltersParent.SetActive(true);
                EquipmentFilterDisplayButton.gameObject.SetActive(false);
                StatsDisplayButton.gameObject.SetActive(false);
                SetSortByFilter(()=> {return _filterHandler.FilterByType(_inventory, (int)Enums.EGearType.Rune, true);});
                break;
            case Enums.EInventoryFilter.Gems:
                mainFiltersParent.SetActive(true);
                EquipmentFilterDisplayButton.gameObject.SetActive(false);
                StatsDisplayButton.gameObject.SetActive(false);
                SetSortByFilter(()=> {return _filterHandler.FilterByString(_inventory, " Gem", true);});
                break;
            case Enums.EInventoryFilter.Potions:
                mainFiltersParent.SetActive(false);
                // Passes forceEmpty true, so the item list is emptied before the potion buttons
                // are built.
                UpdateInventoryUISorting(true);
                LoadPotions();
                break;
            default:
                mainFiltersParent.SetActive(true);
                EquipmentFilterDisplayButton.gameObject.SetActive(true);
                StatsDisplayButton.gameObject.SetActive(true);
                SetSortByFilter( ()=> { return _filterHandler.FilterExcludeType(_inventory, (int)Enums.EGearType.Rune, true);});
                break;
        }
    }
    
    /// <summary>
    /// Turning on a sort-by toggle clears the stat sort toggles, and SetStatSortOrder clears these
    /// in turn, so only one ordering is shown as active. Turning a toggle off passes 0 to
    /// OrderByValue.
    /// </summary>
    public void SetSortByFilter(bool isSet, int filter)
    {
        foreach (var v in statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            v.SetIsOnWithoutNotify(false);
        }
        filter = isSet ? filter : 0;
        
        SetSortByFilter(() => { return _filterHandler.OrderByValue(_inventory, filter, true); });
    }
    
    public void SetEquipmentTypeFilter(bool isSet, int filter)
    {
        // Unchecking a slot toggle passes 0 to FilterByType.
        filter = isSet ? filter : 0;
        SetSortByFilter(()=> {return _filterHandler.FilterByType(_inventory, filter, true);});
    }

    public void OnPressSortByFilterDisplay()
    {
        // activeInHierarchy is false whenever a parent is hidden, so a press while the parent is
        // hidden turns the panel on.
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
    /// Each change to the field rebuilds the list with the current search string.
    /// </summary>
    public void OnSearchBarInput(string searchString)
    {
        SetSortByFilter(()=> {return _filterHandler.FilterByString(_inventory, searchString, true);});
    }

    public void SetStatFilter(bool isSet, int filter)
    {
        // isSet is passed through unchanged, so the handler can add or remove this stat while
        // keeping the other stat filters.
        SetSortByFilter( ()=> { return _filterHandler.FilterWithTypeOf(_inventory, filter, isSet, true); });
    }
    
    public void SetStatSortOrder(bool isSet, int filter)
    {
        foreach (var v in SortByTogglesGroupParent.GetComponentsInChildren<Toggle>())
        {
            v.SetIsOnWithoutNotify(false);
        }
        filter = isSet ? filter : 0;
        SetSortByFilter(() => { return _filterHandler.OrderByValue(_inventory, filter, true); });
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
    /// The handler's filters are reset and the controls are cleared without notifications, so none
    /// of the filter callbacks above run and nothing is rebuilt here. The caller must apply the
    /// next view itself.
    /// </summary>
    public void ResetAllFilters()
    {
        _filterHandler.ResetAllFilters();
        // SetTextWithoutNotify stops OnSearchBarInput from firing on this empty string.
        searchField.SetTextWithoutNotify("");
        foreach (var v in SortByTogglesGroupParent.GetComponentsInChildren<Toggle>())
        {
            v.SetIsOnWithoutNotify(false);
        }
        // Passing true also reaches toggles in panels that are currently hidden.
        foreach (var v in statFilterToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            v.SetIsOnWithoutNotify(false);
        }
        foreach (var v in statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            v.SetIsOnWithoutNotify(false);
        }
        foreach (var v in EquipmentToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            v.SetIsOnWithoutNotify(false);
        }
    }
}
