/*
 * Feeds a list of gems to a scroller and tracks which gem the player picked. SetItemData installs
 * this object as the scroller's data source and clears the selection, so it must run before the
 * scroller loads. Each row reads its count using an internalName-rarity key and asks
 * IsCurrentlySelectedItem whether to highlight itself. A click stores the gem, reports it through
 * GemClicked and refreshes the visible rows so the highlight moves.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using Extensions;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TelriVik.Data;

public class GemScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    private List<Item> _data;
	public EnhancedScroller myScroller;
	public GemRow cellViewPrefab;
    private Item _currentGem;
    public GemSelectedDelegate GemClicked;
    private Dictionary<string, int> _counts = new Dictionary<string, int>();
    public void HandleSortChange()
    {
        myScroller.ReloadData();
    }

    public void SetItemData(List<Item> items, Dictionary<string, int> newCounts)
    {
        _currentGem = null;
        _data = new List<Item>(items);
        _counts = newCounts;
        myScroller.Delegate = this;
        myScroller.ReloadData();
    }

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _data.Count; 
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return 50f; 
	}

    private void CellButtonGemClicked(Item value, int cnt)
    {
        _currentGem = value;
        GemClicked(value, cnt);
        myScroller.RefreshActiveCellViews();
    }

    private bool IsCurrentlySelectedItem(Item someItem)
    {
        // Matches on rarity and internal name rather than on reference, so a different Item object
        // with the same values still counts as selected.
        return _currentGem != null && _currentGem.rarity == someItem.rarity && _currentGem.internalName == someItem.internalName;
    }

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		GemRow cellView = scroller.GetCellView(cellViewPrefab) as GemRow;
		cellView.CellButtonFixedIntegerClicked = CellButtonGemClicked;
        cellView.SelectedCheckDelegate = IsCurrentlySelectedItem;
        string compoundName = _data[dataIndex].internalName + "-" + _data[dataIndex].rarity;
        // Every listed item needs a count entry under its internalName-rarity key, or the
        // dictionary lookup throws.
        cellView.SetData(_data[dataIndex], _counts[compoundName]);
        
		return cellView;
	}
}
