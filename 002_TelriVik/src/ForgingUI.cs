/*
 * Runs the forge screen. It loads the active raider's inventory into a recycling card grid and
 * lets the player either place three items into slots for a single forge or pick a list of items
 * for a mass forge, then sends that choice to the backend service. Start wires the scroll
 * callbacks and requests the forgeable item list for the dropdown. It only fills _inventory and
 * _equipment, through SetUI, after the left panel's slide-in tween ends. Slots and
 * _selectedItemsToForge both store indices into _inventory, so every inventory replacement is
 * followed by rebuilding the grid. Backend replies replace the inventory, reapply the filter
 * handler and clear forgeInProgress, which blocks grid clicks and exit while a request is pending.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Security.Cryptography;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TelriVik.Data;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;
using Enums;
using UI;
using TMPro;
using Managers;
using TelriVik.Core;
using Extensions;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using Mopsicus.InfiniteScroll;
using Server;

/// <summary>
/// Start fetches the IFiltering component with GetComponent, so that component must sit on this
/// same GameObject.
/// </summary>
public class ForgingUI : MonoBehaviour, ITooltipFacilitator
{
    /// <summary>
    /// Prefab handed to the pooler created in Start.
    /// </summary>
    public GameObject ItemPrefab;

    /// <summary>
    /// Cards waiting for their textures, drained one at a time by the DownloadQueue coroutine. The
    /// main grid and the forge grid share this queue.
    /// </summary>
    private Queue<MenuItem> _downloadQueue = new Queue<MenuItem>();

    /// <summary>
    /// After SetUI this is the raider's own inventory list object. Slot itemIndex values,
    /// _selectedItemsToForge and the backend requests all use positions in this list.
    /// </summary>
    public List<InventoryItem> _inventory; // The full inventory

    /// <summary>
    /// Built by InvFilter from _inventory and possibly reordered by the filter handler. A card's
    /// grid position indexes this list, not _inventory.
    /// </summary>
    public List<InventoryItem> _equipment; // Any equippable items

    [SerializeField] private Transform _itemInfoSelectItem;
    /// <summary>
    /// Produces the MD5 bytes that GenerateHash turns into the hex strings sent with odds and forge
    /// requests.
    /// </summary>
    private ItemHashGenerator _hasher = new ItemHashGenerator();

    [SerializeField] private RectTransform inventoryPanelTransform;
    public RectTransform inventoryParent;
    [SerializeField] private RectTransform NPCPanel;
    [SerializeField] private RectTransform leftPanel;
    [SerializeField] private RectTransform rightPanel;
    [SerializeField] private Button inventoryButton;
    [SerializeField] private Animator machineAnimator;
    [SerializeField] private ItemInfoShower itemInfoShower;

    /// <summary>
    /// Each main grid row prefab must have at least this many children, because LoadCardRow reads
    /// child i for i below 5.
    /// </summary>
    private const int _numOfCardsPerRow = 5;
    /// <summary>
    /// Each forge grid row prefab must have at least three children.
    /// </summary>
    private readonly int _numOfCardsPerRowOnForgeTab = 3;
    /// <summary>
    /// Set by StartForge and cleared by the result and failure callbacks. While true, ItemGridClick
    /// and ExitForge do nothing and PlayLoopForge keeps looping.
    /// </summary>
    private bool forgeInProgress;

    public Scrollbar _inventoryScrollbar;

    [Header("NPC Panel")]
    [SerializeField] private TMP_Text npcText;

    [Header("Left Panel")]
    [SerializeField] private TMP_Text slotText;
    [SerializeField] private TMP_Text inputError;
    [SerializeField] private List<SlotItem> itemSlots;
    [SerializeField] private TMP_Dropdown _forgeTypeSelection;
    [SerializeField] private GameObject _singleForgeLeftPanel;
    [SerializeField] private GameObject _multiForgeLeftPanel;
    [SerializeField] private GameObject _multiForgeRightPanel;

    [SerializeField] private RectTransform _filters;
    [SerializeField] private GameObject SortByTogglesGroupParent, statMenuToggleGroupParent, statFilterToggleGroupParent, statSortToggleGroupParent;
    [SerializeField] private TMP_InputField searchField;
    [SerializeField] private GameObject EquipmentToggleGroupParent;
    [SerializeField] private GameObject toggleGO;

    [Header("Right Panel")]
    [SerializeField] private Image forgedItemIcon;
    [SerializeField] private TMP_Dropdown forgedItemsDropdown;
    [SerializeField] private List<TMP_Text> itemStats;
    [SerializeField] private Button forgingButton;

    /// <summary>
    /// Filled in the same order as the dropdown options, so forgedItemsDropdown.value indexes it
    /// directly.
    /// </summary>
    private List<Item> forgedItemsList;
    /// <summary>
    /// LoadCard appends each card it fills, and the list is cleared before each grid rebuild. It is
    /// used to find a card by item or index so its sprite can be restored.
    /// </summary>
    public List<MenuItem> menuItemList = new List<MenuItem>();
    /// <summary>
    /// Keys read from the forge list JSON. SetForgeItemList adds "boots" for raiders of level 8 and
    /// above.
    /// </summary>
    private List<string> categories = new List<string> { "helmet"};
    /// <summary>
    /// Indices into _inventory chosen for mass forging, kept in click order.
    /// </summary>
    [SerializeField] private List<int> _selectedItemsToForge = new List<int>();
    [SerializeField] private TMP_InputField riskLimitInputField;
    [SerializeField] private TMP_InputField levelCutOffInputField;
    public Toggle recycleCommon;
    public Toggle recycleUncommon;
    public Toggle recycleRare;
    public Toggle recycleEpic;

    [Header("SFX")]
    private MusicManager musicManager;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private List<AudioClip> sfxList;

    LoggerService _logger;

    [Header("Pooling")]
    GameObjectPooler _menuItemPooler;

    public InfiniteScroll infiniteScroll;
    public InfiniteScroll forgeScroll;

    /// <summary>
    /// Applies the search, type, stat and sort filters to equipment lists. Every grid refresh goes
    /// through it via SetSortByFilter.
    /// </summary>
    private IFiltering<InventoryItem, int, int> _filterHandler;

    void Start()
    {
        menuItemList.Clear();
        _filterHandler = this.GetComponent<IFiltering<InventoryItem, int, int>>();
        // The list arrives asynchronously and SetForgeItemList fills the dropdown from it. Until
        // then forgedItemsList is null.
        ServiceLocator.Get<BackendService>().DownloadForgeItemList(
        GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), SetForgeItemList);
        slotText.text = "";
        inputError.text = "";
        // The pooler is added at runtime, so its parent and prefab are assigned right after.
        _menuItemPooler = this.gameObject.AddComponent<GameObjectPooler>();

        _menuItemPooler.parent = inventoryParent;
        _menuItemPooler.prefab = ItemPrefab;

        // Restores the mass forge inputs that StartForge saved last time. Both default to empty
        // text.
        riskLimitInputField.text = PlayerPrefs.GetString("riskLimit", "");
        levelCutOffInputField.text = PlayerPrefs.GetString("levelCutoff", "");

        _logger = ServiceLocator.Get<LoggerService>();
        // An empty placeholder until SetUI points it at the raider's inventory.
        _inventory = new List<InventoryItem>();
        _downloadQueue = new Queue<MenuItem>();
        // Main grid hooks: fill a row, fixed row height, and pull-to-refresh.
        infiniteScroll.OnFill += LoadCardRow;
        infiniteScroll.OnHeight += OnHeightItem;
        infiniteScroll.OnPull += OnRefreshInventory;

        forgeScroll.OnFill += LoadForgeCardRow;
        forgeScroll.OnHeight += OnHeightForgeItem;

        CreateToggles();

        // SetUI runs when the left panel's 0.8 s tween completes, so the grid is not loaded before
        // then.
        NPCPanel.DOAnchorPosY(0f, .65f, true).SetEase(Ease.OutBack);
        rightPanel.DOAnchorPosX(-15f, .8f, true).SetEase(Ease.OutBack);
        leftPanel.DOAnchorPosX(15f, .8f, true).SetEase(Ease.OutBack).OnComplete(() =>
        {
            SetUI();
        });

        // Collapsed inventory panel size, the same size CloseInventoryPanel restores.
        inventoryPanelTransform.DOSizeDelta(new Vector2(150, 570), 1f, true);

        // Starts with the single forge layout, matching dropdown value 0 in UpdateUI.
        _singleForgeLeftPanel.gameObject.SetActive(true);
        _multiForgeLeftPanel.gameObject.SetActive(false);
        _multiForgeRightPanel.gameObject.SetActive(false);

        // The grid and filters stay hidden until OpenInventoryPanel.
        _filters.gameObject.SetActive(false);
        inventoryParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every activation, including before Start on the first one. It needs sfxList to have
    /// at least one clip, which is used as the background track.
    /// </summary>
    public void OnEnable()
    {
        ClearText();

        musicManager = ServiceLocator.Get<MusicManager>();
        musicManager.PlayAudio(sfxList[0]);

        _logger = ServiceLocator.Get<LoggerService>();
    }

    /// <summary>
    /// Builds every filter toggle from the enums. Stat filter toggles are independent. Sort values
    /// below AscValue get labelled toggles in one group. Values from AscValue onward get "↓"
    /// toggles in the stat sort group. Listed slots get named toggles in the equipment group.
    /// </summary>
    private void CreateToggles()
    {
        Enums.EItemStats[] allStatFilters = Enums.EItemStats.GetValues(typeof(Enums.EItemStats)) as Enums.EItemStats[];
        foreach(Enums.EItemStats filter in allStatFilters)
        {
            // Each stat except None gets a toggle with no group, so several stat filters can be on
            // at once.
            if(filter != Enums.EItemStats.None)
            {
                string toggleName = filter.ToString();
                CreateIndividualToggle(toggleName, (int)filter,
                    statFilterToggleGroupParent.transform, SetStatFilter);
            }
        }

        Enums.ESortByFilter[] allFilters = Enums.ESortByFilter.GetValues(typeof(Enums.ESortByFilter)) as Enums.ESortByFilter[];
        foreach (Enums.ESortByFilter filter in allFilters)
        {
            // The enum order matters here: members before AscValue are general sort options, and
            // every member from AscValue on is treated as a per-stat sort.
            if (filter < Enums.ESortByFilter.AscValue)
            {
                if (filter != Enums.ESortByFilter.None)
                {
                    string toggleName = "";
                    switch (filter)
                    {
                        case Enums.ESortByFilter.AscILvl:
                            toggleName = "Level ↑";
                            break;
                        case Enums.ESortByFilter.DescILvl:
                            toggleName = "Level ↓";
                            break;
                        case Enums.ESortByFilter.AscRarity:
                            toggleName = "Rarity ↑";
                            break;
                        case Enums.ESortByFilter.DescRarity:
                            toggleName = "Rarity ↓";
                            break;
                        case Enums.ESortByFilter.WithGem:
                            toggleName = "Gem";
                            break;
                        case Enums.ESortByFilter.WithoutGem:
                            toggleName = "No Gem";
                            break;
                    }
                    // A general sort value with no case in the switch gets no toggle.
                    if (toggleName != "")
                    {
                        CreateIndividualToggle(toggleName, (int)filter,
                        SortByTogglesGroupParent.transform, SetSortByFilter, true);
                    }
                }
            }
            else
            {
                // Every stat sort toggle shows the same label. They differ only in the value
                // passed to SetStatSortOrder.
                string toggleName = "↓";
                CreateIndividualToggle(toggleName, (int)filter,
                    statSortToggleGroupParent.transform, SetStatSortOrder, true);
            }
        }

        // Only the seven slots in the switch get toggles, under display names. Any other slot
        // keeps an empty name and is skipped.
        ESlot[] allSlots = ESlot.GetValues(typeof(ESlot)) as ESlot[];
        foreach (ESlot slot in allSlots)
        {
            var name = "";
            switch (slot)
            {
                case ESlot.Helmet:
                case ESlot.Boots:
                case ESlot.Belt:
                    name = slot.ToString();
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
            if (!String.IsNullOrEmpty(name))
            {
                CreateIndividualToggle(name, (int)slot, EquipmentToggleGroupParent.transform, SetEquipmentTypeFilter, true);
            }
        }
    }

    /// <summary>
    /// Instantiates the toggle template under parent, labels and names it, and forwards each change
    /// as (isOn, val). With isToggleGroup set, the parent needs a ToggleGroup component for the
    /// toggle to be grouped.
    /// </summary>
    private void CreateIndividualToggle(string name, int val, Transform parent,
        Action<bool, int> listenerCallBack, bool isToggleGroup = false)
    {
        GameObject toggleGO_ = Instantiate(toggleGO, parent);
        toggleGO_.GetComponentInChildren<TextMeshProUGUI>().text = name;
        toggleGO_.name = name;
        Toggle toggle = toggleGO_.GetComponent<Toggle>();
        toggleGO_.GetComponent<Toggle>().onValueChanged.AddListener((a) =>
        {
            listenerCallBack(toggle.isOn, val);
        });
        if (isToggleGroup)
            toggle.group = parent.GetComponent<ToggleGroup>();
    }

    /// <summary>
    /// The row index becomes the index of its first card. For example, row 2 covers cards 6, 7 and
    /// 8.
    /// </summary>
    private void LoadForgeCardRow(int index, GameObject row)
    {
        row.name = index.ToString();
        index *= _numOfCardsPerRowOnForgeTab;

        for (int i = 0; i < _numOfCardsPerRowOnForgeTab; i++)
        {
            LoadForgeCard(index + i, row.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Fills one forge grid card with the item at _selectedItemsToForge[index]. Each stored index
    /// must therefore still be valid for the current _inventory.
    /// </summary>
    private void LoadForgeCard(int index, GameObject card)
    {
        // Cards past the end of the selection are hidden. The last row can be partly empty.
        if (index >= _selectedItemsToForge.Count) // No Items To Load
        {
            card.SetActive(false);
            return;
        }

        card.SetActive(true);

        var menuItem = card.GetComponent<MenuItem>(); // Get the menu item script
        var item = _inventory[_selectedItemsToForge[index]]; // The generated item
        card.name = index + " : " + item.item.name; // Rename object for identification

        _logger.LogInfo($"Loading card " + card.name);

        menuItem.UnsetItemButton(); // Set item before updating reference for item button click
        menuItem.ItemInventory = item; // Set the item
        menuItem.InventoryManager = this; // Set reference to manager for click events
        menuItem.ItemInventory.item.FillEnums();
        menuItem.isForgingItem = true;

        // Recomputes the card's inventory index as the first _inventory entry whose item compares
        // equal with ==.
        menuItem.itemInventoryIndex = _inventory.FindIndex(y => 
           y.item == menuItem.ItemInventory.item);

        var button = card.GetComponent<Button>();
        // Rows are recycled, so listeners from a previous fill must go before the new one is
        // added.
        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(() =>
        {
            menuItem.DynamicButtonClickHandler();
        });

        // A click on a forge card reaches ItemGridClick through DynamicButtonClickHandler. In mass
        // mode this removes the item from the selection.
        menuItem.DynamicClickHandler = () => 
        {
            ItemGridClick(menuItem);
        };

        menuItem.SetItemButton(false);

        // Download Icon
        if (_downloadQueue.Count < 1)
        {
            // An empty queue means no coroutine is draining it, so a new one is started. Otherwise
            // the running coroutine picks up the new card.
            StopCoroutine(DownloadQueue(_downloadQueue));
            _downloadQueue.Enqueue(menuItem);
            StartCoroutine(DownloadQueue(_downloadQueue));
        }
        else
        {
            _downloadQueue.Enqueue(menuItem);
        }
    }

    void LoadCardRow(int index, GameObject row)
    {
        row.name = index.ToString();
        index *= _numOfCardsPerRow;
        for (int i = 0; i < _numOfCardsPerRow; i++)
        {
            LoadCard(index + i, row.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Fills one main grid card from _equipment. Cards past the end of the list are hidden.
    /// </summary>
    void LoadCard(int index, GameObject card)
    {
        // If not, card exists but is empty; check if it's allowed to be used in a card here. If not, load empty.
        var inventory = _equipment;

        if (index >= inventory.Count) // No Items To Load
        {
            card.SetActive(false);
            return;
        }
        card.SetActive(true);

        var menuItem = card.GetComponent<MenuItem>(); // Get the menu item script
        var item = inventory[index]; // The generated item
        card.name = index + " : " + item.item.name; // Rename object for identification

        _logger.LogInfo($"Loading card " + card.name);

        menuItem.UnsetItemButton(); // Set item before updating reference for item button click
        menuItem.ItemInventory = item; // Set the item
        menuItem.InventoryManager = this; // Set reference to manager for click events
        menuItem.ItemInventory.item.FillEnums();
        menuItem.isForgingItem = true;

        // Maps the filtered position back to the _inventory position, which slots and the mass
        // selection both store.
        menuItem.itemInventoryIndex = _inventory.FindIndex(y => 
            y.item == menuItem.ItemInventory.item);

        var button = card.gameObject.GetComponent<Button>();
        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(() => ItemGridClick(menuItem));

        // Recorded so RemoveItemFromSlot and ItemGridClick can find this card again and reset its
        // sprite.
        menuItemList.Add(menuItem);
        // Shows the equipped sprite when one of the slots holds this same InventoryItem. Otherwise
        // it shows the normal sprite.
        menuItem.GetComponent<Image>().sprite = itemSlots.Any(i => i.item == menuItem.ItemInventory) ?
            menuItem.EquippedSprite : menuItem.UnequippedSprite;

        // Download Icon
        if (_downloadQueue.Count < 1)
        {
            StopCoroutine(DownloadQueue(_downloadQueue));
            _downloadQueue.Enqueue(menuItem);
            StartCoroutine(DownloadQueue(_downloadQueue));
        }
        else
        {
            _downloadQueue.Enqueue(menuItem);
        }

        // In mass mode, a card whose inventory index is selected also shows the equipped sprite.
        // This check runs after the slot check, so it overrides it.
        if (_selectedItemsToForge.Any(a => a == menuItem.itemInventoryIndex))
        {
            menuItem.GetComponent<Image>().sprite = menuItem.EquippedSprite;
        }
    }

    /// <summary>
    /// Every main grid row is 100 units high.
    /// </summary>
    private static int OnHeightItem(int index)
    {
        return 100;
    }

    /// <summary>
    /// Every forge grid row is 65 units high.
    /// </summary>
    private static int OnHeightForgeItem(int index)
    {
        return 65;
    }

    /// <summary>
    /// Pull handler: downloads fresh raider data, rebuilds _equipment and tells the scroll how many
    /// rows were added, so the scroll position can be kept.
    /// </summary>
    void OnRefreshInventory(InfiniteScroll.Direction direction)
    {
        _logger.LogInfo($"Refreshing Inventory...");

        // Counts are rows as InitInfinite makes them. ApplyDataTo then makes the list newCount rows
        // long, newCount minus oldCount of them new.
        int oldCount = RowCount();

        ServiceLocator.Get<BackendService>().DownloadRaiderData(
        GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), (string r) =>
        {
            // The raider's inventory list, which _inventory holds, is refilled in place; the Forge
            // stays open and its grid list is filtered again.
            GameManager.PlayerRaiders.UpdateRaiderInventory(new LoadedRaider(JsonUtility.FromJson<RaiderData>(r),
                GameManager.PlayerRaiders.ActiveRaider.guildRaider, LoadedRaider.GetNameForInit()));
            _equipment = InvFilter(_inventory);

            int newCount = RowCount();
            _logger.LogSuccess($"Refreshing Inventory - Old Count: {oldCount} ; New Count {newCount}");
            infiniteScroll.ApplyDataTo(newCount, newCount - oldCount, direction);
        });
    }

    /// <summary>
    /// Acts as a toggle on a slot: a filled slot is emptied, and an empty slot opens the inventory.
    /// Emptying a slot turns the forge button off, because a single forge needs all slots filled.
    /// </summary>
    public void RemoveItemFromSlot(SlotItem slot)
    {
        //if it has item -> remove item and set some flags.
        if (slot.hasItem)
        {
            slot.hasItem = false;
            slot.slotImage.gameObject.SetActive(false);
            itemInfoShower.CloseWindow();
            forgingButton.interactable = false;
            ClearText();
            
            // find the corresponding menuItem to restore sprite
            MenuItem menuItem = menuItemList.Find(item => item.itemInventory == slot.item);
            if(menuItem != null)
            {
                Image menuItemImage = menuItem.GetComponent<Image>();
                if (menuItemImage != null)
                    menuItemImage.sprite = menuItem.UnequippedSprite; // restore sprite to default state
            }
            slot.item = null;
            // -1 marks the slot as empty for ItemGridClick, which matches slots by itemIndex.
            slot.itemIndex = -1;
        }
        //otherwise, slot empty then open inventory
        else
        {
            OpenInventoryPanel();
        }
    }
    
    /// <summary>
    /// Shows the texture of whichever entry the dropdown currently has selected, whatever icon
    /// download triggered the call.
    /// </summary>
    public void SetForgeItemIcon()
    {
        Texture2D texture = forgedItemsList[forgedItemsDropdown.value].iconTexture;
        SetForgeIcon(texture);
    }

    private void SetForgeIcon(Texture2D texture)
    {
        // Uses the whole texture with a centred pivot and 100 pixels per unit.
        forgedItemIcon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, 
            texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    /// <summary>
    /// Requests odds only when every slot is filled. It sends the three slot indices plus the
    /// inventory hash, and the reply goes to SetForgeItemOdds. itemSlots must hold at least three
    /// entries.
    /// </summary>
    public void GetItemsOdds()
    {
        if (!CanEstimateOdds()) return;
        var hash = GenerateHash(false);
        ServiceLocator.Get<BackendService>().DownloadForgeItemOdds(
            GameManager.PlayerRaiders.ActiveRaider, itemSlots[0].itemIndex, 
            itemSlots[1].itemIndex, itemSlots[2].itemIndex, hash,
            SetForgeItemOdds);
    }

    /// <summary>
    /// With true it hashes only the selected items, with false the whole inventory. Each byte
    /// becomes two lowercase hex digits, so the 16-byte MD5 gives 32 characters.
    /// </summary>
    private String GenerateHash(bool forgedItemsCheck)
    {
        MD5 md5 = MD5.Create();
        byte[] hashBytes;
        if (forgedItemsCheck)
            hashBytes = _hasher.GenerateItemsHash(_inventory, _selectedItemsToForge, md5);
        else
            hashBytes = _hasher.GenerateInventoryHash(_inventory, md5);

        StringBuilder sb = new();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }

    public void StartForge()
    {
        // Dropdown value 0 means single forge. Any other value means mass forge.
        if (_forgeTypeSelection.value == 0)
        {
            forgeInProgress = true;
            // Sends the three slot indices, the inventory hash, and the name and slot of the
            // chosen forge item. The reply goes to SetSingleForgeResult.
            ServiceLocator.Get<BackendService>().SingleForge(
                GameManager.PlayerRaiders.ActiveRaider, itemSlots[0].itemIndex, 
                itemSlots[1].itemIndex, itemSlots[2].itemIndex
                ,GenerateHash(false), 
                forgedItemsList[forgedItemsDropdown.value].name, 
                forgedItemsList[forgedItemsDropdown.value].slot, SetSingleForgeResult);

            // Slots are emptied as soon as the request is sent, not when the reply arrives.
            ResetSlots();
        }
        else
        {
            // A mass forge needs at least three selected items.
            if (_selectedItemsToForge.Count < 3) { SetButtonText("Insufficient items!"); return; }
            if (riskLimitInputField.text == "" || int.Parse(riskLimitInputField.text) <= 0 || levelCutOffInputField.text == ""
            || int.Parse(levelCutOffInputField.text) <= 0) { inputError.SetText("Inputs required!", true);
                StartCoroutine(ResetText(inputError)); return; }
            // Saved so the next Start can restore them.
            PlayerPrefs.SetString("riskLimit", riskLimitInputField.text);
            PlayerPrefs.SetString("levelCutoff", levelCutOffInputField.text);
            SetButtonText("Forging...");
            forgeInProgress = true;
            // Stays disabled until SetMassForgeResult or ProcessFailedForge runs.
            inventoryButton.interactable = false;
            // The animation loops every 4 s until forgeInProgress clears.
            StartCoroutine(PlayLoopForge("epic", 4f, NPCsDialogue.GetOnEpicItem));
            StartCoroutine(PlayAudioSfx(3));
            // MassForge runs as a coroutine. It receives both the whole-inventory hash and the
            // selected-items hash, plus the recycle flags for each rarity.
            StartCoroutine(ServiceLocator.Get<BackendService>().MassForge(
                GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId, _selectedItemsToForge, 
                GenerateHash(false), GenerateHash(true), 
                forgedItemsList[forgedItemsDropdown.value].name, 
                forgedItemsList[forgedItemsDropdown.value].slot, 
                riskLimitInputField.text, levelCutOffInputField.text, recycleCommon.isOn, recycleUncommon.isOn, 
                recycleRare.isOn, recycleEpic.isOn, SetMassForgeResult, ProcessFailedForge));
        }
        // Reached only when a forge request was sent. The early returns in the mass branch skip
        // it.
        forgingButton.interactable = false;
        CloseInventoryPanel();
        npcText.text = NPCsDialogue.GetOnForge;
    }

    /// <summary>
    /// Switches layouts by dropdown value. Value 0 shows the single forge panel with its stat
    /// lines. Any other value shows both mass panels and hides the stat lines.
    /// </summary>
    public void UpdateUI()
    {
        if (_forgeTypeSelection.value == 0)
        {
            _singleForgeLeftPanel.gameObject.SetActive(true);

            itemStats.ForEach(stat =>
            {
                stat.gameObject.SetActive(true);
            });

            _multiForgeLeftPanel.gameObject.SetActive(false);
            _multiForgeRightPanel.gameObject.SetActive(false);
        }
        else
        {
            _singleForgeLeftPanel.gameObject.SetActive(false);

            itemStats.ForEach(stat =>
            {
                stat.gameObject.SetActive(false);
            });

            _multiForgeLeftPanel.gameObject.SetActive(true);
            _multiForgeRightPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Callback for ExitForge. It rebuilds the loaded raider from the JSON while keeping the
    /// current guild raider, stores it, then loads the main menu.
    /// </summary>
    private static void UpdateRaiderInfo(string raiderData)
    {
        LoadedRaider updatedActiveRaider = new LoadedRaider(
            JsonUtility.FromJson<RaiderData>(raiderData),
            GameManager.PlayerRaiders.ActiveRaider.guildRaider,
            LoadedRaider.GetNameForInit());
        GameManager.PlayerRaiders.UpdateRaiderInventory(updatedActiveRaider);
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.MainMenu);
    }

    /// <summary>
    /// Ignored while a forge is pending. Otherwise it shows the loading screen and waits for fresh
    /// raider data before the scene change.
    /// </summary>
    public void ExitForge()
    {
        if (forgeInProgress) { return; }
        ServiceLocator.Get<LoadingScreen>().SelectLoadingScreen(ELoadingScreens.Basic, true);
        ServiceLocator.Get<LoadingScreen>().ShowLoadingScreen(true);

        ServiceLocator.Get<BackendService>().DownloadRaiderData(
            GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), UpdateRaiderInfo);
    }

    void SetUI()
    {
        _logger.LogInfo("Setting forging UI.");
        inventoryButton.onClick.RemoveAllListeners();
        inventoryButton.onClick.AddListener(() => OpenInventoryPanel());

        // This is the same list object the raider holds, so an in-place refill of that list shows
        // up here.
        _inventory = GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory;
        _equipment = InvFilter(_inventory);
        infiniteScroll.gameObject.GetComponent<ScrollRect>().content = inventoryParent;
        infiniteScroll.RecycleAll();
        // Cancelling first means repeated calls within a second leave only one pending fill.
        CancelInvoke("InitInfinite");
        Invoke("InitInfinite", 1f);

        npcText.text = NPCsDialogue.GetOnForgeEnter;
    }

    /// <summary>
    /// Public so Invoke can call it by name.
    /// </summary>
    public void InitInfinite()
    {
        infiniteScroll.InitData(RowCount()); // Will call the OnFill event
    }

    // Rows for _equipment, already set in SetUI(). Row count is 1 when there are fewer than five
    // items; otherwise integer division then one extra row. Example: 12 items gives 12/5 = 2, plus
    // 1 = 3 rows (15 slots), and cards past the end are hidden by LoadCard. 10 items gives 3
    // rows, so one whole row stays empty.
    private int RowCount() => _equipment.Count < _numOfCardsPerRow ? 1 : Mathf.CeilToInt(_equipment.Count / _numOfCardsPerRow) + 1;

    /// <summary>
    /// Same row formula as RowCount, with three cards per row. For example, 4 items gives 4/3 = 1,
    /// plus 1 = 2 rows. Two selected items gives 1 row.
    /// </summary>
    void LoadSelectedItems()
    {
        forgeScroll.InitData(_selectedItemsToForge.Count < _numOfCardsPerRowOnForgeTab ? 1 : Mathf.CeilToInt(_selectedItemsToForge.Count / _numOfCardsPerRowOnForgeTab) + 1); // Will call the OnFill event
    }

    /// <summary>
    /// Expects a JSON object holding one array of items under each category key. The dropdown
    /// options follow the category order, then the array order.
    /// </summary>
    private void SetForgeItemList(string text)
    {
        JObject items = JObject.Parse(text);
        forgedItemsDropdown.options.Clear();
        forgedItemsList = new List<Item>();

        // Level 8 and above also unlocks the boots category.
        if(GameManager.PlayerRaiders.ActiveRaider.raiderData.level >= 8)
        {
            categories.Add("boots");
        }

        foreach (string category in categories)
        {
            var jsonString = items[category].ToString();
            var forgeList = JsonConvert.DeserializeObject<List<Item>>(jsonString);

            foreach (var forgedItem in forgeList)
            {
                forgedItemsList.Add(forgedItem);
            }
        }

        foreach (Item item in forgedItemsList)
        {
            item.FillEnums();
            // Builds the display name by splitting on underscores, passing each word through
            // FirstToUpperRestLower, and joining with spaces.
            List<string> exclusions = item.name.Split("_").Select(word => word.FirstToUpperRestLower()).ToList();
            string joinedName = string.Join(" ", exclusions);
            forgedItemsDropdown.options.Add(new TMP_Dropdown.OptionData(joinedName));
            // Each finished icon download refreshes the shown icon for the selected entry.
            item.DownloadItemIcon(SetForgeItemIcon);
        }

        forgedItemsDropdown.RefreshShownValue();
    }

    /// <summary>
    /// SetUI and the panel open and close methods add the inventory button listener back.
    /// </summary>
    void OnDisable()
    {
        inventoryButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Rebuilds the grid after the inventory is replaced: SetUI reloads it, then the filter handler
    /// reapplies every filter and sort. Both schedule InitInfinite, and CancelInvoke leaves just
    /// one call.
    /// </summary>
    void UpdateCreatedItems()
    {
        menuItemList.Clear();

        // Update the inventory and the count
        SetUI();

        SetSortByFilter(() =>
        {
            return _filterHandler.ExecuteAllFiltersAndSort(_equipment);
        });
    }

    /// <summary>
    /// Downloads textures for one card at a time. It waits for the callback, then for the end of
    /// the frame, before dequeuing the next card. Cards enqueued while it runs are handled in the
    /// same loop.
    /// </summary>
    private static IEnumerator DownloadQueue(Queue<MenuItem> queue)
    {
        while (queue.Count > 0)
        {
            bool isDone = false;
            var item = queue.Dequeue();
            item.ItemInventory.DownloadItemTextures(() =>
            {
                isDone = true;
                item.SetItemButton(false);
            }, false);
            yield return new WaitUntil(() => isDone);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// In single mode, clicking a card whose index is already in a slot empties that slot, and
    /// otherwise adds the card. In mass mode, it toggles the index in the selection, updates
    /// sprites, refills the forge grid and rechecks the button.
    /// </summary>
    private void ItemGridClick(MenuItem menuItem)
    {
        if (forgeInProgress)
        {
            SetButtonText("Forge in Progress");
            return;
        }
        if (_forgeTypeSelection.value == 0)
        {
            SlotItem slot = itemSlots.Find(x => x.itemIndex == menuItem.itemInventoryIndex);
            if (slot)
            {
                RemoveItemFromSlot(slot);
                return;
            }
            else
            {
                AddItemToSlot(menuItem);
            }
        }
        else
        {
            if (_selectedItemsToForge.Any(index => index == menuItem.itemInventoryIndex))
            {
                // The clicked card may be a forge grid card, so the matching main grid card is
                // looked up as well so its sprite gets reset too.
                var m_item = menuItemList.Find(mItem => mItem.itemInventoryIndex == menuItem.itemInventoryIndex);
                if (m_item != null)
                    m_item.GetComponent<Image>().sprite = m_item.UnequippedSprite;

                menuItem.GetComponent<Image>().sprite = menuItem.UnequippedSprite;
                // Removes the first matching index value.
                _selectedItemsToForge.Remove(menuItem.itemInventoryIndex);
            }
            else
            {
                _selectedItemsToForge.Add(menuItem.itemInventoryIndex);
                menuItem.GetComponent<Image>().sprite = menuItem.EquippedSprite;
            }
            LoadSelectedItems();
            validateForgeButton();
        }
    }

    /// <summary>
    /// Only ever turns the button on, and only with at least three items and both inputs parsing to
    /// 1 or more.
    /// </summary>
    public void validateForgeButton()
    {
        if (_selectedItemsToForge.Count >= 3 && riskLimitInputField.text != ""
        && levelCutOffInputField.text != "" && int.Parse(riskLimitInputField.text) >= 1 && int.Parse(levelCutOffInputField.text) >= 1)
        {
            forgingButton.interactable = true;
        }
    }

    private void AddItemToSlot(MenuItem menuItem)
    {
        SlotItem emptySlotItem = null;
        // Takes the first empty slot in list order.
        emptySlotItem = itemSlots.Find(x => x.hasItem == false);
        if (emptySlotItem != null)
        {
            emptySlotItem.hasItem = true;
            emptySlotItem.slotButton.interactable = true;
            emptySlotItem.slotImage.sprite = menuItem.inventoryIcon.sprite;
            emptySlotItem.slotImage.gameObject.SetActive(true);
            emptySlotItem.item = menuItem.ItemInventory;
            emptySlotItem.itemIndex = menuItem.itemInventoryIndex;
            npcText.text = NPCsDialogue.GetOnItemAdded;
            menuItem.GetComponent<Image>().sprite = menuItem.EquippedSprite;
        }
        else
        {
            // The message clears after two seconds through ResetText.
            slotText.SetText("Slots Full", true);
            StartCoroutine(ResetText(slotText));
        }

        // Checks again after adding. If that filled the last slot, the odds are requested and
        // forging is allowed.
        emptySlotItem = itemSlots.Find(x => x.hasItem == false);
        if (emptySlotItem == null)
        {
            GetItemsOdds();
            forgingButton.interactable = true;
        }
    }

    /// <summary>
    /// Blanks the field two seconds after it was set.
    /// </summary>
    private IEnumerator ResetText(TMP_Text textField)
    {
        yield return new WaitForSeconds(2f);
        textField.SetText("", true);
    }

    /// <summary>
    /// Hides the stats panel and blanks the first six lines, so itemStats must have at least six
    /// entries.
    /// </summary>
    private void ClearText()
    {
        itemStats[0].transform.parent.gameObject.SetActive(false);
        for (int i = 0; i < 6; i++)
        {
            itemStats[i].text = "";
        }
    }

    private bool CanEstimateOdds()
    {
        // True when every slot holds an item.
        return itemSlots.TrueForAll(item => item.hasItem == true);
    }

    private void SetForgeItemOdds(string text)
    {
        ForgeChances odds = JsonUtility.FromJson<ForgeChances>(text);

        itemStats[0].transform.parent.gameObject.SetActive(true);
        itemStats[0].text = "Level Range: " + odds.ilvlRange[0] + " - " + odds.ilvlRange[1];
        itemStats[1].text = "Common Chance: " + odds.commonChance + "%";
        itemStats[2].text = "Uncommon Chance: " + odds.uncommonChance + "%";
        itemStats[3].text = "Rare Chance: " + odds.rareChance + "%";
        itemStats[4].text = "Epic Chance: " + odds.epicChance + "%";
        // A failure range with a positive lower bound is shown as a range. For example, [5, 10]
        // gives "Failure Rate: 5 - 10%", while a lower bound of 0 shows just "0%".
        if (odds.failureRange[0] > 0)
            itemStats[5].text = "Failure Rate: " + odds.failureRange[0] + " - " + odds.failureRange[1] + "%";
        else
            itemStats[5].text = "Failure Rate: " + odds.failureRange[0] + "%";
    }

    /// <summary>
    /// The mass forge failure path. It unblocks input and the inventory button but keeps the
    /// current selection.
    /// </summary>
    private void ProcessFailedForge(string text)
    {
        SetButtonText("Sorry, error");
        forgeInProgress = false;
        inventoryButton.interactable = true;
        StartCoroutine(ResetButton());
    }

    private IEnumerator ResetButton()
    {
        // The error text stays visible for two seconds, unless a new forge has started by then.
        yield return new WaitForSeconds(2f);
        if (!forgeInProgress) SetButtonText("Forge");
    }

    void SetButtonText(string text)
    {
        forgingButton.GetComponentInChildren<TMP_Text>().text = text;
    }

    /// <summary>
    /// Clears the selection first, then replaces the inventory, then selects the newly forged
    /// items. A missing key makes the JObject indexer return null, and the resulting
    /// NullReferenceException shows the failure message.
    /// </summary>
    void SetMassForgeResult(string text)
    {
        _selectedItemsToForge.Clear();
        SetButtonText("Forge");
        JObject result = JObject.Parse(text);

        try
        {
            // Parses inventory
            var jsonString = result["inventory"].ToString();
            var updatedInventory = JsonConvert.DeserializeObject<List<InventoryItem>>(jsonString);
            foreach (var inventoryItem in updatedInventory)
            {
                inventoryItem.item.FillEnums();
            }
            // Must come before UpdateForgePanel, which looks up the forged items in the new
            // _inventory.
            UpdateInventory(updatedInventory);

            var forgedItemsJsonString = result["itemsForged"].ToString();
            var updatedForgedItems = JsonConvert.DeserializeObject<List<InventoryItem>>(forgedItemsJsonString);
            foreach (var forgedItem in updatedForgedItems)
            {
                forgedItem.item.FillEnums();
            }
            UpdateForgePanel(updatedForgedItems);

            inventoryButton.interactable = true;
            forgeInProgress = false;
        }
        catch (NullReferenceException e)
        {
            inventoryButton.interactable = true;
            forgeInProgress = false;
            itemStats[0].transform.parent.gameObject.SetActive(true);
            itemStats[0].text = "Forging failed.Contact support.";
            _logger.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Parses the single forge reply. A "failure" outcome (any case) plays the break animation. Any
    /// other outcome shows the new item's name, rarity, level and stat lines, then its icon.
    /// </summary>
    void SetSingleForgeResult(string text)
    {
        JObject items = JObject.Parse(text);

        SetButtonText("Forge");

        try
        {
            // Parse forgeResult
            var forgeResultjsonString = items["forgeResult"].ToString();
            var singleForgeResult = JsonConvert.DeserializeObject<SingleForgeResult>(forgeResultjsonString);
            
            // Parses inventory
            var jsonString = items["inventory"].ToString();
            var updatedInventory = JsonConvert.DeserializeObject<List<InventoryItem>>(jsonString);
            var newList = new List<InventoryItem>();
            foreach (var inventoryItem in updatedInventory)
            {
                inventoryItem.item.FillEnums();
                newList.Add(inventoryItem);
            }

            UpdateInventory(updatedInventory);

            // The outcome string itself is passed as the animator state name.
            if (string.Compare(singleForgeResult.forgingOutcome, "failure", StringComparison.OrdinalIgnoreCase) == 0)
            {
                StartCoroutine(PlayForge(singleForgeResult.forgingOutcome, 2f, NPCsDialogue.GetOnBreak));
                StartCoroutine(PlayAudioSfx(1));
            }
            else
            {
                itemStats[0].transform.parent.gameObject.SetActive(true);
                itemStats[0].text = singleForgeResult.item.item.name;
                itemStats[1].text = "Rarity: " + singleForgeResult.item.item.rarity.FirstToUpper();
                itemStats[2].text = "Ilvl: " + singleForgeResult.item.item.level;

                var descriptions = singleForgeResult.item.item.stats.GetDescriptor();
                for (int i = 0; i < descriptions.Count; i++)
                {
                    itemStats[i + 3].text = descriptions[i];
                }

                // Common and uncommon play a 2 s animation with clip 2. Rare and epic play 3 s
                // with clip 3. Any other outcome shows stats but plays no animation.
                if (string.Compare(singleForgeResult.forgingOutcome, "common", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(singleForgeResult.forgingOutcome, "uncommon", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    StartCoroutine(PlayForge(singleForgeResult.forgingOutcome, 2f, NPCsDialogue.GetOnCommonItem));
                    StartCoroutine(PlayAudioSfx(2));
                }
                else if (string.Compare(singleForgeResult.forgingOutcome, "epic", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(singleForgeResult.forgingOutcome, "rare", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    StartCoroutine(PlayForge(singleForgeResult.forgingOutcome, 3f, NPCsDialogue.GetOnEpicItem));
                    StartCoroutine(PlayAudioSfx(3));
                }

                singleForgeResult.item.item.FillEnums();
                singleForgeResult.item.DownloadItemTextures(() => 
                {
                    SetForgeIcon(singleForgeResult.item.item.iconTexture);
                }, true);
            }
        }
        catch (NullReferenceException e)
        {
            itemStats[0].transform.parent.gameObject.SetActive(true);
            itemStats[0].text = "Forging failed.Contact support.";
            _logger.LogError(e.ToString());
        }
        // Cleared on both the success and the error path.
        forgeInProgress = false;
    }

    /// <summary>
    /// Replaces the list object the raider holds as well as the local copies, so SetSortByFilter,
    /// which reads the raider's list, sees the new items.
    /// </summary>
    private void UpdateInventory(List<InventoryItem> updatedInventory)
    {
        GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory = updatedInventory;
        _inventory = updatedInventory;
        _equipment = InvFilter(_inventory);
        UpdateCreatedItems();
    }
    
    /// <summary>
    /// Finds each forged item in the new _inventory and adds its index to the selection, then
    /// refills the forge grid.
    /// </summary>
    private void UpdateForgePanel(List<InventoryItem> updatedForgedItems)
    {
        foreach(InventoryItem item in updatedForgedItems)
        {
            Debug.Log("item.item.name = " + item.item.name);
            Debug.Log("stat item serialise = " + JsonConvert.SerializeObject(_inventory[_inventory.Count - 1].item));
            // The match uses the item's Equals and also requires equal stats. A forged item with
            // no match, such as one recycled into the forge, is left out of the selection.
            var itemInventoryIndex = _inventory.FindIndex(y =>
            y.item.Equals(item.item) && y.item.stats != null && y.item.stats.Equals(item.item.stats));

            // A FindIndex result of -1 means there was no match.
            if (itemInventoryIndex >= 0) _selectedItemsToForge.Add(itemInventoryIndex);
        }

        LoadSelectedItems();
    }

    /// <summary>
    /// Replays the animation every duration seconds while forgeInProgress stays true. For example,
    /// with 4 s and a reply at 9 s, the dialogue appears at 12 s.
    /// </summary>
    private IEnumerator PlayLoopForge(string animationName, float duration, string npcDialogue)
    {
        machineAnimator.Play(animationName);
        yield return new WaitForSeconds(duration);
        if (forgeInProgress) { StartCoroutine(PlayLoopForge(animationName, duration, npcDialogue)); }
        else { npcText.text = npcDialogue; }
    }

    /// <summary>
    /// Plays the animation once, then shows the dialogue after duration seconds.
    /// </summary>
    private IEnumerator PlayForge(string animationName, float duration, string npcDialogue)
    {
        machineAnimator.Play(animationName);
        yield return new WaitForSeconds(duration);
        npcText.text = npcDialogue;
    }

    private void ResetSlots()
    {
        // Any slot that is already empty makes RemoveItemFromSlot open the inventory panel.
        // StartForge closes it again right after.
        foreach (var slot in itemSlots)
        {
            RemoveItemFromSlot(slot);
        }
        ClearText();
    }

    /// <summary>
    /// Slides the NPC panel away, widens the inventory to 550×550 and rebinds the button to close
    /// it.
    /// </summary>
    private void OpenInventoryPanel()
    {
        NPCPanel.DOAnchorPosY(-300, .5f, true);
        inventoryPanelTransform.DOAnchorPosX(150, .8f, true).SetEase(Ease.OutBack);
        inventoryPanelTransform.DOSizeDelta(new Vector2(550, 550), 1f);

        inventoryParent.gameObject.SetActive(true);
        _filters.gameObject.SetActive(true);

        inventoryButton.onClick.RemoveAllListeners();
        inventoryButton.onClick.AddListener(() => CloseInventoryPanel());
    }

    /// <summary>
    /// Reverses OpenInventoryPanel and rebinds the button to open it.
    /// </summary>
    private void CloseInventoryPanel()
    {
        NPCPanel.DOAnchorPosY(0, .5f, true);
        inventoryPanelTransform.DOAnchorPosX(0, .8f, true).SetEase(Ease.OutBack);
        inventoryPanelTransform.DOSizeDelta(new Vector2(150, 570), 1f, true);

        inventoryParent.gameObject.SetActive(false);
        _filters.gameObject.SetActive(false);

        inventoryButton.onClick.RemoveAllListeners();
        inventoryButton.onClick.AddListener(() => OpenInventoryPanel());
    }

    /// <summary>
    /// Stops the music, plays the chosen clip, and restarts sfxList[0] after the clip's length has
    /// passed.
    /// </summary>
    private IEnumerator PlayAudioSfx(int index)
    {
        musicManager.StopMusic();
        audioSource.clip = sfxList[index];
        audioSource.Play();
        yield return new WaitForSeconds(audioSource.clip.length);
        musicManager.PlayAudio(sfxList[0]);
    }

    /// <summary>
    /// The OpenToolTip to communicate with the viewers ****ONLY INVENTORY INFO UI!!!****
    /// </summary>
    /// <param name="currentlyViewedItem">This is the item that triggered the tool tip to be shown.</param>
    public void OpenWindowItemInfo(InventoryItem currentlyViewedItem, Vector2 position)
    {
        // A pivot of (1, 0.5) puts the window's right edge centre at position, so the window opens
        // to the left of that point.
        itemInfoShower.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
        itemInfoShower.transform.position = position;
        itemInfoShower.UpdateItemInfo(currentlyViewedItem.item);
    }

    public ItemInfoShower getItemInfoShower()
    {
        return itemInfoShower;
    }

    /// <summary>
    /// Only filled slots get a tooltip, placed 150 units to the right of the slot.
    /// </summary>
    public void EquippedSlotEnter(SlotItem obj)
    {
        if (obj.hasItem)
        {
            itemInfoShower.MouseEnterI();

            Vector3 pos = obj.gameObject.transform.position;
            pos.x += 150;
            OpenWindowItemInfo(obj.item, pos);
        }
    }

    public void EquippedSlotLeave(SlotItem obj)
    {
        if (obj.hasItem)
        {
            itemInfoShower.MouseExitI();
        }
    }

    /// <summary>
    /// Keeps gear that is not equipped, has a level above 0 and is not traded. It returns a new
    /// list in inventory order.
    /// </summary>
    private static List<InventoryItem> InvFilter(List<InventoryItem> items)
    {
        return items.FindAll(item =>
        {
            return item.item.category == "gear" && !item.equipped && item.item.level > 0 && !item.item.traded;
        });
    }

    /// <summary>
    /// Resets _equipment from the raider's full inventory before calling the callback, so each
    /// filter call starts from the unfiltered list.
    /// </summary>
    private void SetSortByFilter(System.Func<List<InventoryItem>> filterCallback)
    {
        menuItemList.Clear();
        _inventory = GameManager.PlayerRaiders.ActiveRaider.raiderData.inventory;
        _equipment = InvFilter(_inventory);
        infiniteScroll.gameObject.GetComponent<ScrollRect>().content = inventoryParent;
        infiniteScroll.RecycleAll();
        _equipment = filterCallback();
        CancelInvoke("InitInfinite");
        Invoke("InitInfinite", 1f);
    }

    /// <summary>
    /// General and stat sorts exclude each other, so the stat sort toggles are cleared without
    /// firing their listeners. Turning a toggle off passes 0.
    /// </summary>
    public void SetSortByFilter(bool isSet, int filter)
    {
        //Clear individual filter toggles
        foreach (Toggle toggle in statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        filter = isSet ? filter : 0;

        SetSortByFilter(() => {
            return _filterHandler.OrderByValue(_equipment, filter);
        });
    }

    public void SetEquipmentTypeFilter(bool isSet, int filter)
    {
        // Turning the toggle off passes 0 to FilterByType.
        filter = isSet ? filter : 0;

        SetSortByFilter(() =>
        {
            return _filterHandler.FilterByType(_equipment, filter);
        });
    }

    public void OnPressSortByFilterDisplay()
    {
        // Each of these three handlers flips its menu's visibility.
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

    public void OnSearchBarInput(string searchString)
    {
        SetSortByFilter(() =>
        {
            return _filterHandler.FilterByString(_equipment, searchString);
        });
    }
    /// <summary>
    /// Passes isSet through unchanged, so the handler can add or remove this stat filter.
    /// </summary>
    public void SetStatFilter(bool isSet, int filter)
    {
        SetSortByFilter(() =>
        {
            return _filterHandler.FilterWithTypeOf(_equipment, filter, isSet);
        });
    }
    /// <summary>
    /// Clears the general sort toggles, the reverse of SetSortByFilter. Without the includeInactive
    /// argument, only toggles on active objects are reached.
    /// </summary>
    public void SetStatSortOrder(bool isSet, int filter)
    {
        //Clear individual filter toggles
        foreach (Toggle toggle in SortByTogglesGroupParent.GetComponentsInChildren<Toggle>())
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        filter = isSet ? filter : 0;

        SetSortByFilter(() => {
            return _filterHandler.OrderByValue(_equipment, filter);
        });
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
    /// Resets the handler's state and clears every toggle and the search text without notifying
    /// listeners. Nothing here rebuilds the grid.
    /// </summary>
    public void ResetAllFilters()
    {
        _filterHandler.ResetAllFilters();

        searchField.SetTextWithoutNotify("");
        //Clear individual filter toggles
        foreach (Toggle toggle in SortByTogglesGroupParent.GetComponentsInChildren<Toggle>())
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        //Clear individual stat filter toggles
        foreach (Toggle toggle in statFilterToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        //Clear individual stat filter toggles
        foreach (Toggle toggle in statSortToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            toggle.SetIsOnWithoutNotify(false);
        }

        //Clear individual Equipment filter toggles
        foreach (Toggle toggle in EquipmentToggleGroupParent.GetComponentsInChildren<Toggle>(true))
        {
            toggle.SetIsOnWithoutNotify(false);
        }
    }
}
