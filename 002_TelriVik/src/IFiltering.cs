/*
 * Declares a generic contract for narrowing and sorting lists of T. U is the type matched by
 * FilterByType and FilterExcludeType, and V is the type matched by FilterWithTypeOf through its
 * nullable isSet flag. Every call takes a List<T> and returns one.
 */
using System;
using System.Collections.Generic;

public interface IFiltering<T, U, V>
{
    List<T> PreFilter(List<T> items, Func<T, bool> filterPredicate);
    List<T> PostFilter(List<T> items, Func<T, bool> filterPredicate);
    List<T> OrderByValue(List<T> items, int sort, bool executeAllFilters = false);
    List<T> FilterByString(List<T> items, string s, bool executeAllFilters = false);
    List<T> FilterByType(List<T> items, U type, bool executeAllFilters = false);
    List<T> FilterExcludeType(List<T> items, U Type, bool executeAllFilters = false);
    List<T> FilterWithTypeOf(List<T> items, V type, bool? isSet = false, bool executeAllFilters = false);
    List<T> ExecuteAllFiltersAndSort(List<T> items);
    List<T> ExecuteAllFilters(List<T> items);
    void ResetAllFilters();
}
