/*
 * Drives an EnhancedScroller list of the player's raiders. SetItemData fills a master list
 * (_backupData) and a shown list (_data), sorts, reloads, and selects either the active raider or
 * the first row. UpdateFilter rebuilds _data from the master list by search text and the favorites
 * toggle, then sorts and reloads. The sort choice is stored in PlayerPrefs by option text. Each
 * recycled cell gets delegates for clicking, refreshing, star sprites and favorite toggling, and a
 * click makes that raider active before texture downloads update the portrait.
 */
using System;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using EnhancedUI.EnhancedScroller;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaiderScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// The scroller delegate methods read this list, so row indexes refer to the current filtered
    /// and sorted order.
    /// </summary>
    protected List<RaiderScrollerData> _data;
    public EnhancedScroller myScroller;
    public RaiderCellView cellViewPrefab;
    [SerializeField] private TMP_InputField itemSearch;
    public TMP_Dropdown sorter;
    
    [SerializeField] protected CharacterSpriteManager[] _spriteManagers;

    [SerializeField] protected TMP_Text nameField;
    [SerializeField] protected Toggle favoritesEnabled;
    [SerializeField] protected RaiderSelectorManager manager;
    [SerializeField] private Sprite starEmpty;
    [SerializeField] private Sprite starFilled;
    protected bool _hasBeenInit;

    /// <summary>
    /// PlayerPrefs key that holds the text of the chosen sort option, not its index.
    /// </summary>
    protected const string SortPref = "main_screen_sort";

    protected virtual void Awake()
    {
        // Disable the manager thing at the start
        if(manager != null)
        {
            // The selector panel starts hidden and is shown by RaiderClick.
            manager.gameObject.SetActive(false);
        }
        
        string thisSortPref = PlayerPrefs.GetString(SortPref);

        if(thisSortPref != "")
        {
            try
            {
                // FindIndex returns -1 when no option text matches. The catch handles only
                // ArgumentNullException, and in that case the stored key is deleted.
                int targetVal = sorter.options.FindIndex(opt => opt.text == thisSortPref);
                sorter.SetValueWithoutNotify(targetVal);
            }catch(ArgumentNullException)
            {
                PlayerPrefs.DeleteKey(SortPref);
            }
        }
        
        // At Awake the master list is still the empty initial list, so the first filter pass
        // leaves _data empty until SetItemData runs.
        ResetFilter();
        UpdateFilter();
    }

    public void ResetFilter()
    {
        itemSearch.text = "";
    }

    public void UpdateFilter()
    {
        string search = itemSearch.text;

        // With no search text and favorites off, _data is the same list object as _backupData, so
        // DoSort also reorders the master list.
        _data = _backupData;

        if (!(string.IsNullOrWhiteSpace(search)))
        {
            // Lowercasing both sides makes this a case-insensitive substring match on the raider
            // name.
            _data = _backupData.FindAll(r => r.Raider.name.ToLower().Contains(search.ToLower()));
        }
        
        
        if (favoritesEnabled.isOn)
        {
            List<string> favs = ServiceLocator.Get<PlayerData>().Favorites;
            // Favorites hold token IDs as strings, so each tokenId is converted with ToString
            // before the lookup.
            _data = _data.FindAll(r => favs.Contains(r.Raider.tokenId.ToString()));
        }
        
        HandleSortChange();
    }

    public void SortDropdownChange()
    {
        PlayerPrefs.SetString(SortPref, sorter.options[sorter.value].text);
        HandleSortChange();
    }
    
    private void HandleSortChange()
    {
        DoSort();
        myScroller.ReloadData();
    }
    
    /// <summary>
    /// The case is chosen by the visible option text, and unknown text leaves the order unchanged.
    /// Level, Raids Remaining and the six stats sort highest first, while Name, Class and Token ID
    /// sort ascending.
    /// </summary>
    protected virtual void DoSort()
    {
        string dropdownValue = sorter.options[sorter.value].text;

        switch (dropdownValue)
        {
            case "Level":
                _data.Sort((a, b) => b.Raider.level.CompareTo(a.Raider.level));
                break;
            case "Name":
                _data.Sort((a, b) => a.Raider.name.CompareTo(b.Raider.name));

                break;

            case "Class":
                _data.Sort((a, b) =>
                {
                    // A raider with an empty class list compares as "No Class yet", so it sorts
                    // among class names rather than failing on classes[0].
                    var classA = a.Raider.classes.Count == 0 ? "No Class yet" : a.Raider.classes[0].type;
                    var classB = b.Raider.classes.Count == 0 ? "No Class yet" : b.Raider.classes[0].type;
                    return string.Compare(classA, classB, StringComparison.InvariantCulture);
                });
                
                break;

            case "Token ID":
                _data.Sort((a, b) => a.Raider.tokenId.CompareTo(b.Raider.tokenId));
                break;
            
            case "Raids Remaining":
                _data.Sort((a, b) => b.Raider.raidsRemaining.CompareTo(a.Raider.raidsRemaining));
                break;
            case "Strength":
                // A raider with no stats sorts after every raider with them.
                _data.Sort((a, b) => Comparer<int?>.Default.Compare(b.Raider.stats?.strength, a.Raider.stats?.strength));
                break;
            case "Intelligence":
                _data.Sort((a, b) => Comparer<int?>.Default.Compare(b.Raider.stats?.intelligence, a.Raider.stats?.intelligence));
                break;
            case "Agility":
                _data.Sort((a, b) => Comparer<int?>.Default.Compare(b.Raider.stats?.agility, a.Raider.stats?.agility));
                break;
            case "Wisdom":
                _data.Sort((a, b) => Comparer<int?>.Default.Compare(b.Raider.stats?.wisdom, a.Raider.stats?.wisdom));
                break;
            case "Charm":
                _data.Sort((a, b) => Comparer<int?>.Default.Compare(b.Raider.stats?.charm, a.Raider.stats?.charm));
                break;
            case "Luck":
                _data.Sort((a, b) => Comparer<int?>.Default.Compare(b.Raider.stats?.luck, a.Raider.stats?.luck));
                break;
        }
    }
    
    // Backup Data allows the dropdown filter (for favorites) to be changed, but then changed back while maintaining
    // the data
    protected List<RaiderScrollerData> _backupData = new List<RaiderScrollerData>();

    public virtual void SetItemData(List<RaiderData> items)
    {
        // Both lists get separate wrapper objects that share the same RaiderData. DataIndex
        // records the position in the incoming list.
        _data = new List<RaiderScrollerData>();
        _backupData = new List<RaiderScrollerData>();
        
        for (int i = 0; i < items.Count; i++)
        {
            RaiderData raiderData = items[i];
            _data.Add(new RaiderScrollerData { Raider = raiderData, DataIndex = i });
            _backupData.Add(new RaiderScrollerData { Raider = raiderData, DataIndex = i });
        }
        
        DoSort();
        
        // The delegate is assigned before ReloadData, because the reload asks this object for the
        // cell count and the cell views.
        myScroller.Delegate = this;
        myScroller.ReloadData();

        // If there is no active raider, the null-conditional gives null and no token matches, so
        // control falls to the first-row branch.
        if (items.Exists(i => i.tokenId == GameManager.PlayerRaiders.ActiveRaider?.raiderData.tokenId))
        {
            int activeRaiderIndex =
                items.FindIndex(i =>
                    i.tokenId == GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId);
            // Moves the scroller to the position computed for that index, then selects the raider
            // through the same path as a click.
            float scrollPositionForDataIndex = myScroller.GetScrollPositionForDataIndex(activeRaiderIndex, EnhancedScroller.CellViewPositionEnum.After);

            myScroller.SetScrollPositionImmediately(scrollPositionForDataIndex);
            
            RaiderClick(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId);    
        }
        else
        {
            // The _hasBeenInit flag makes the first-row fallback happen once per controller. Later
            // loads with no matching active raider leave the selection as it is.
            if (!_hasBeenInit && _data.Count != 0)
            {
                Debug.Log("Calling first");
                RaiderClick(_data[0].Raider.tokenId);
                _hasBeenInit = true;
            }
        }
    }

    protected void DoReload()
    {
        // ReloadData(0f) reloads at the top, so callers that need to keep their place save and
        // restore ScrollPosition around it.
        myScroller.ReloadData(0f);
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row is a fixed 50 units tall, whatever its data.
        return 50f;
    }

    /// <summary>
    /// Shows the panel, makes the raider with this token active, and redraws the rows while keeping
    /// the scroll position. It then notifies the selector manager. Sprites are set only after both
    /// downloads finish: first the equipped-item textures, then, in their callback, the avatar
    /// textures.
    /// </summary>
    protected virtual void RaiderClick(int tokenId)
    {
        Debug.Log("Calling Raider click." + tokenId.ToString());
        manager.gameObject.SetActive(true);
        Debug.Log("I clicked" + tokenId);

        LoadedRaider raider = GameManager.PlayerRaiders.AccountRaiders.GetRaiderById(tokenId);
        nameField.text = raider.raiderData.name;
        GameManager.PlayerRaiders.SetActiveRaider(raider);

        float thisScrollPosition = myScroller.ScrollPosition;
        DoReload();
        myScroller.SetScrollPositionImmediately(thisScrollPosition);
        
        manager.SelectRaider();

        GameManager.PlayerRaiders.ActiveRaider.raiderData.DownloadAllEquippedTextures(
            () =>
            {
                GameManager.PlayerRaiders.ActiveRaider.raiderData.avatar.DownloadTextures(
                    () =>
                    {
                        setSprites();
                    },
                    true
                );
            }
            );
    }

    // Technically this is unnecessary just to set the ONE sprite, but this way I can stack additional downloads/sets to it
    public void setSprites()
    {
        // Only the first sprite manager in the array is updated, using the raider that is active
        // when the downloads finish.
        _spriteManagers[0].SetCharacter(GameManager.PlayerRaiders.ActiveRaider);
    }

    private Sprite GetStar(bool filled)
    {
        if (!filled)
        {
            return starEmpty;
        }

        return starFilled;
    }

    // Helper Classes just to get data into the format we like
    [Serializable]
    public class TokenSerialized
    {
        /// <summary>
        /// Json.NET writes this as {"tokenId":N}, which is the body sent with a favorite update.
        /// </summary>
        public int tokenId;
    }

    /// <summary>
    /// A true value adds the token to favorites and a false value removes it. Each path sends the
    /// same backend request and changes only the local list operation.
    /// </summary>
    private static void FavoriteChange(int tokenId, bool persist)
    {
        if (persist)
        {
            AddToFavorites(tokenId);
        }
        else
        {
            RemoveFromFavorites(tokenId);
        }
    }
    // This part is the same as a normal EnhancedScroller
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {

        // We declared cellViewPrefab to be of type RaiderCellView, so now we can pass up/handle any delegates we want up to it

        RaiderCellView cellView = scroller.GetCellView(cellViewPrefab) as RaiderCellView;
        // Cells are recycled, so the delegates are assigned again each time a view is handed out,
        // before SetData fills it.
        cellView.CallClick = RaiderClick;
        cellView.CallRefresh = DoReload;
        cellView.CallStar = GetStar;
        cellView.CallFavUpdate = FavoriteChange;
        cellView.SetData(_data[dataIndex]);
        return cellView;
    }
    
    // Callback to invoke for favorites change.
    private static void DebugFavorite()
    {
        // Completion callback for the favorite request; it only writes a log line.
        Debug.Log("Favorite! changing!");
    }

    private static void AddToFavorites(int tokenId)
    {
        TokenSerialized tokenIdSerialized = new TokenSerialized { tokenId = tokenId };

        string jsonToken = JsonConvert.SerializeObject(tokenIdSerialized);
        ServiceLocator.Get<BackendService>().UpdateRaiderFavorite(jsonToken, DebugFavorite);

        // The local favorites list changes right after the request is sent, without waiting for
        // DebugFavorite.
        ServiceLocator.Get<PlayerData>().Favorites.Add(tokenId.ToString());

    }

    private static void RemoveFromFavorites(int tokenId)
    {
        TokenSerialized tokenIdSerialized = new TokenSerialized { tokenId = tokenId };

        string jsonToken = JsonConvert.SerializeObject(tokenIdSerialized);
        ServiceLocator.Get<BackendService>().UpdateRaiderFavorite(jsonToken, DebugFavorite);

        ServiceLocator.Get<PlayerData>().Favorites.Remove(tokenId.ToString());
    }
    
}

/// <summary>
/// Row wrapper that pairs a raider with its position in the list given to SetItemData.
/// </summary>
public class RaiderScrollerData
{
    public RaiderData Raider;
    public int DataIndex;
}
