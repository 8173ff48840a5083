/*
 * Feeds a list of items to an EnhancedScroller as its delegate. SetData copies the items into a
 * list, registers this object and reloads. The scroller then asks for the item count, a fixed size
 * of 50 per cell, and a recycled cell view filled with the item at each data index.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Data;

public class AutorunScrollerController :MonoBehaviour,IEnhancedScrollerDelegate
{
    private List<Item> _data;
    public EnhancedScroller myScroller;
    public AutorunResultCellView autorunResultPrefab;

    public void SetData(IEnumerable<Item> items)
    {
        this._data = items.ToList();
        myScroller.Delegate = this;
        myScroller.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 50;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(autorunResultPrefab) as AutorunResultCellView;
        var item = _data[dataIndex];
        var data = new AutorunScrollerData { item = item};
        cellView.SetData(data);
        return cellView;
    }
}
