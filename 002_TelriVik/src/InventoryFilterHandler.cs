/*
 * Filters and sorts a list of inventory items using criteria stored on this component between
 * calls. Each public filter or sort method first stores its argument as the current criterion. It
 * then either applies only that criterion to the given list or, when executeAllFilters is true,
 * reapplies every stored criterion through ExecuteAllFiltersAndSort. That path runs exclude-slot,
 * search text, slot type, then stats, and sorts last, calling each method without
 * executeAllFilters so nothing loops back. Results are new lists, except where a criterion is None
 * or none and the input list is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Data;
using UnityEngine;


[Serializable]
public class InventoryFilterHandler : MonoBehaviour, IFiltering<InventoryItem, int, int>
{
    /// <summary>
    /// Kept lower-cased; the empty string keeps every item because Contains("") is true for any
    /// name.
    /// </summary>
    private string _searchText = "";
    
    private Enums.ESortByFilter _sortByFilter;

    /// <summary>
    /// A flag combination: each set flag requires the item to have a positive value in that stat.
    /// </summary>
    private Enums.EItemStats _statsFilter;
    private ESlot _slotTypeFilter;
    private ESlot _slotExcludeType;

    public List<InventoryItem> PreFilter(List<InventoryItem> items, Func<InventoryItem, bool> filterPredicate)
    {
        return items.FindAll(i => filterPredicate(i));
    }

    public List<InventoryItem> FilterExcludeType(List<InventoryItem> items, int type, bool executeAllFilters = false)
    {
        // Stored before the executeAllFilters branch so the combined pass already sees the new
        // exclusion.
        _slotExcludeType = (ESlot) type;

        if (executeAllFilters)
            return ExecuteAllFiltersAndSort(items);

        if (_slotExcludeType == ESlot.None) return items;

        return items.FindAll(i => i.item.eSlot != _slotExcludeType);
    }

    public List<InventoryItem> FilterByString(List<InventoryItem> items, string s, bool executeAllFilters = false)
    {
        // Both sides are lower-cased, so matching ignores case: "Sword" finds "Iron sword". Null
        // or empty input becomes "", which keeps all items.
        _searchText = string.IsNullOrEmpty(s) ? "" : s.ToLower();
        
        if (executeAllFilters)
            return ExecuteAllFiltersAndSort(items);

        return items.FindAll(i => i.item.name.ToLower().Contains(_searchText));
    }

    public List<InventoryItem> FilterByType(List<InventoryItem> items, int slotType, bool executeAllFilters = false)
    {
        _slotTypeFilter = (ESlot) slotType;
        
        if (executeAllFilters)
            return ExecuteAllFiltersAndSort(items);
        
        if (_slotTypeFilter == ESlot.None) return items;

        return items.FindAll(item => item.item.eSlot == _slotTypeFilter);
    }

    public List<InventoryItem> FilterWithTypeOf(List<InventoryItem> items, int type, bool? isSet = null, bool executeAllFilters = false)
    {
       // With isSet null the stored flags stay as they are and type is ignored. ExecuteAllFilters
       // relies on this by passing only the stored flags.
       if (isSet != null)
           SetStatFilter((bool)isSet, (Enums.EItemStats)type);

       if (executeAllFilters)
           return ExecuteAllFiltersAndSort(items);

       if (_statsFilter == Enums.EItemStats.None) return items;

        Func<InventoryItem, bool> statPredicate = null;

        statPredicate = i =>
        {
            // Items without stats fail any filter other than None.
            if (i.item.stats == null) return false;

            // The checks combine with AND: with Agi and Str set, an item with agility 3 and
            // strength 0 is dropped.
            if ((_statsFilter & Enums.EItemStats.Agi) == Enums.EItemStats.Agi && i.item.stats.agility <= 0)
                return false;

            if ((_statsFilter & Enums.EItemStats.Cha) == Enums.EItemStats.Cha && i.item.stats.charm <= 0)
                return false;

            if ((_statsFilter & Enums.EItemStats.Int) == Enums.EItemStats.Int && i.item.stats.intelligence <= 0)
                return false;

            if ((_statsFilter & Enums.EItemStats.Luc) == Enums.EItemStats.Luc && i.item.stats.luck <= 0)
                return false;

            if ((_statsFilter & Enums.EItemStats.Str) == Enums.EItemStats.Str && i.item.stats.strength <= 0)
                return false;

            if ((_statsFilter & Enums.EItemStats.Wis) == Enums.EItemStats.Wis && i.item.stats.wisdom <= 0)
                return false;

            return true;
        };
        
        return items.FindAll(item => statPredicate(item));
    }

    public List<InventoryItem> OrderByValue(List<InventoryItem> items, int sortTypeIndex, bool executeAllFilters = false)
    {
        _sortByFilter = (Enums.ESortByFilter) sortTypeIndex;

        if (executeAllFilters)
            return ExecuteAllFiltersAndSort(items);

        if (_sortByFilter == Enums.ESortByFilter.none) return items;

        // Key 0 is the fallback for sort values no case matches. LINQ ordering is stable, so equal
        // keys keep their input order.
        Func<InventoryItem, int> action = a => 0;
        // Only the two Asc cases sort ascending, so every stat sort puts the highest value first.
        bool isAscending = false;

        switch (_sortByFilter)
        {
            case Enums.ESortByFilter.AscILvl:
                action = o => o.item.level;
                isAscending = true;
                break;
            case Enums.ESortByFilter.DescILvl:
                action = o => o.item.level;
                break;
            case Enums.ESortByFilter.AscRarity:
                isAscending = true;
                action = o => (int) o.item.eRarity;
                break;
            case Enums.ESortByFilter.DescRarity:
                action = o => (int) o.item.eRarity;
                break;
            case Enums.ESortByFilter.Agility:
                action = o => o.item.stats != null ? o.item.stats.agility : 0;
                break;
            case Enums.ESortByFilter.Charm:
                action = o => o.item.stats != null ? o.item.stats.charm : 0;
                break;
            case Enums.ESortByFilter.Intelligence:
                action = o => o.item.stats != null ? o.item.stats.intelligence : 0;
                break;
            case Enums.ESortByFilter.Luck:
                action = o => o.item.stats != null ? o.item.stats.luck : 0;
                break;
            case Enums.ESortByFilter.Wisdom:
                action = o => o.item.stats != null ? o.item.stats.wisdom : 0;
                break;
            case Enums.ESortByFilter.Strength:
                action = o => o.item.stats != null ? o.item.stats.strength : 0;
                break;
            case Enums.ESortByFilter.WithGem:
                // An item counts as gemmed only when its first socket is filled. Key 1 for gemmed
                // items puts them first under the descending sort, and WithoutGem inverts the key.
                action = o => o.item.gem_sockets != null && o.item.gem_sockets.SOCKET_ONE != null ? 1 : 0;
                break;
            case Enums.ESortByFilter.WithoutGem:
                action = o => o.item.gem_sockets != null && o.item.gem_sockets.SOCKET_ONE != null ? 0 : 1;
                break;
        }

        if (isAscending)
            return items.OrderBy(action).ToList();
        
        return items.OrderByDescending(action).ToList();
    }

    public void SetStatFilter(bool set, Enums.EItemStats stat)
    {
        // Setting ORs the flag in. Clearing XORs only when every bit of stat is already present,
        // so it never turns a bit on.
        if (set)
            _statsFilter |= stat;
        else if ((_statsFilter & stat) == stat)
            _statsFilter ^= stat;
    }

    public void ResetAllFilters()
    {
        _statsFilter = Enums.EItemStats.None;

        _slotTypeFilter = ESlot.None;

        _sortByFilter = Enums.ESortByFilter.none;
        
        _slotExcludeType = ESlot.None;

        _searchText = "";
    }

    public List<InventoryItem> ExecuteAllFiltersAndSort(List<InventoryItem> items)
    {
        items = ExecuteAllFilters(items);
        // Sorting after filtering orders only the surviving items, using the stored sort index.
        items = OrderByValue(items, (int)_sortByFilter);
        
        return items;
    }
    
    public List<InventoryItem> ExecuteAllFilters(List<InventoryItem> items)
    {
        // Each step narrows the previous result, so an item must pass all four stored criteria to
        // remain.
        items = FilterExcludeType(items, (int)_slotExcludeType);
        items = FilterByString(items, _searchText);
        items = FilterByType(items, (int)_slotTypeFilter);

        items = FilterWithTypeOf(items, (int) _statsFilter);
        
        return items;
    }

    public List<InventoryItem> PostFilter(List<InventoryItem> items, Func<InventoryItem, bool> filterPredicate)
    {
        throw new NotSupportedException();
    }
}
