/*
 * Filters dungeon entries by a title search and sorts them by key cost or suggested level; its
 * other IFiltering operations throw NotSupportedException. Each call stores its argument in a
 * field, so ExecuteAllFiltersAndSort can replay the stored search and then the stored ordering.
 * Passing executeAllFilters as true stores the new value and reruns that whole sequence instead of
 * only one step. ResetAllFilters returns both fields to an empty search and no sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriVik.Data;
using TelriVik.UI;
using UnityEngine;

public class DungeonSelectFilterHandler : MonoBehaviour, IFiltering<DungeonUI, int, int>
{
    private string _searchText = "";
    private EDungeonSelectFilter _orderByFilter;

    public List<DungeonUI> ExecuteAllFilters(List<DungeonUI> items)
    {
        throw new System.NotSupportedException();
    }

    public List<DungeonUI> ExecuteAllFiltersAndSort(List<DungeonUI> items)
    {
        items = FilterByString(items, _searchText);
        items = OrderByValue(items, ((int)_orderByFilter));
        return items;
    }

    public List<DungeonUI> FilterByString(List<DungeonUI> items, string s, bool executeAllFilters = false)
    {
        // A null or empty search becomes "", which every title contains, so nothing is filtered
        // out. Lowercasing both sides makes the match case-insensitive.
        _searchText = string.IsNullOrEmpty(s) ? "" : s.ToLower();
        if (executeAllFilters)
        {
            return ExecuteAllFiltersAndSort(items);
        }

        string searchText = _searchText;
        return items.FindAll(d => d.GetDungeonTitle().ToLower().Contains(searchText));
    }

    public List<DungeonUI> FilterByType(List<DungeonUI> items, int type, bool executeAllFilters = false)
    {
        throw new System.NotSupportedException();
    }

    public List<DungeonUI> FilterExcludeType(List<DungeonUI> items, int Type, bool executeAllFilters = false)
    {
        throw new System.NotSupportedException();
    }

    public List<DungeonUI> FilterWithTypeOf(List<DungeonUI> items, int type, bool? isSet = false, bool executeAllFilters = false)
    {
        throw new System.NotSupportedException();
    }

    public List<DungeonUI> OrderByValue(List<DungeonUI> items, int sort, bool executeAllFilters = false)
    {
        // The cast value is stored in the same step, so later full runs reuse this sort choice.
        EDungeonSelectFilter eType = _orderByFilter = (EDungeonSelectFilter)sort;
        if (executeAllFilters)
        {
            return ExecuteAllFiltersAndSort(items);
        }

        // With no sorting, the same list instance is returned rather than a copy.
        if (eType == EDungeonSelectFilter.none)
            return items;

        // An enum value with no case below keeps this constant key, and because OrderBy is stable
        // the entries keep their current order.
        Func<DungeonUI, int> func = a => 0; //don't change it, it's stupid but necessary
        switch (eType)
        {
            case EDungeonSelectFilter.keyCost: func = (d => d.GetKeyCost()); break;
            case EDungeonSelectFilter.suggestedLevel: func = d =>
            {
                // first numbers in string is level, rest is level range
                StringBuilder level = new StringBuilder("");
                string range = d.GetSuggestedLevel();
                // Only the leading digits are read, so "12-15" gives 12. A string that starts with
                // a non-digit leaves the builder empty, and Int32.Parse then throws
                // FormatException.
                for (int i = 0; i < range.Length; i++)
                {
                    if (!Char.IsDigit(range[i]))
                    {
                        break;
                    }
                    level.Append(range[i]);
                }
                return Int32.Parse(level.ToString());
            }; break;
        }

        // Sorts in ascending order into a new list.
        return items.OrderBy(func).ToList();
    }

    public List<DungeonUI> PostFilter(List<DungeonUI> items, Func<DungeonUI, bool> filterPredicate)
    {
        throw new System.NotSupportedException();
    }

    public List<DungeonUI> PreFilter(List<DungeonUI> items, Func<DungeonUI, bool> filterPredicate)
    {
        throw new System.NotSupportedException();
    }

    public void ResetAllFilters()
    {
        _searchText = "";
        _orderByFilter = EDungeonSelectFilter.none;
    }
}
