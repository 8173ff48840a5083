/*
 * Declares the callback signatures that scroller rows, their controllers and screens use to pass
 * clicks, selections, counts and refresh requests to each other without holding direct references.
 * Most return nothing; a few return a bool, a sprite or raider data for the caller to act on.
 */
using System.Collections.Generic;
using TelriVik.Data;
using UnityEngine;

public delegate void ButtonClickedDelegate();
public delegate bool CanTapThisRowDelegate(int indexValue);
public delegate void CellButtonIntegerClickedDelegate(int value);
public delegate void CellButtonIntegerClickedForGemDelegate(Item value, int count);
public delegate void FavoriteUpdateDelegate(int tokenId, bool persist);
/// <summary>
/// A fuse row raises this with its gem's internal name and original rarity text, and the fuse
/// controller forwards the same pair on through FuseDelegate.
/// </summary>
public delegate void FuseButtonClickedDelegate(string internalName, string rarity);
public delegate void FuseDelegate(string internalName, string rarity);
public delegate void GemSelectedDelegate(Item value, int count);
public delegate void ItemSelectedDelegate(int idx);
public delegate void ItemsUpdateDelegate(List<int> value, bool me);
public delegate void RaiderClickedDelegate(int tokenId);
public delegate RaiderData RaiderForComparisonDelegate();
public delegate void RefreshDelegate();
public delegate void RefreshTradesDelegate();
public delegate void SalesCountHandler(int newValue);
public delegate bool SelectedCheckDelegate(int someDataIndex);
public delegate bool SelectedCheckDelegateForGem(Item someitem);
public delegate Sprite StarDelegate(bool filled);
