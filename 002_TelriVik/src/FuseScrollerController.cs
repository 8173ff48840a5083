using UnityEngine;
using EnhancedUI.EnhancedScroller;
using Extensions;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Feeds the fuse list to the scroller, keeping an unfiltered copy so the filter toggle can be
/// applied again without a new download.
/// </summary>
public class FuseScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    private static readonly List<ERarity> GemRanks = new List<ERarity>{ERarity.Common, ERarity.Uncommon, ERarity.Rare, ERarity.Epic};
    private const int FuseMin = 3;
    private List<(string, string, int)> _data;
    private List<(string, string, int)> _canonical;
    public FuseDelegate FuseCall;
	public EnhancedScroller myScroller;
	public FuseRow cellViewPrefab;
    [SerializeField] private Toggle onlyShowOpenFuses;

	/// <summary>
	/// Keys must look like "NAME-RARITY"; a key with no dash makes split[1] throw, and any text
	/// after a second dash is dropped.
	/// </summary>
	public void SetItemData(Dictionary<string, int> items)
	{
        _data = new List<(string, string, int)>();
        foreach (var key in items.Keys) {
            string[] split = key.Split("-");
            _data.Add((split[1], split[0], items[key]));
        }
        // Sorts by descending rank in GemRanks, Epic first and Common last; a rarity not in the
        // list gets index -1 and sorts after Common.
        _data.Sort((a, b) => {
            ERarity rarityA = a.Item1.ToEnum<ERarity>();
            ERarity rarityB = b.Item1.ToEnum<ERarity>();
            int rankA = GemRanks.IndexOf(rarityA);
            int rankB = GemRanks.IndexOf(rarityB);
            return rankB.CompareTo(rankA);
        });
        // Copied so that a filtered _data never replaces the full list.
        _canonical = new List<(string, string, int)>(_data);
        handleFilter();
        myScroller.Delegate = this;
    }

    /// <summary>
    /// Public so the toggle can call it directly; it always starts again from the full list.
    /// </summary>
    public void handleFilter() {
        _data = _canonical;
        if (onlyShowOpenFuses.isOn) {
            _data = _data.FindAll(a => {
                ERarity rar1 = a.Item1.ToEnum<ERarity>();
                // Comparing the rank index with FuseMin keeps only the first three ranks (Common,
                // Uncommon, Rare), the same set FuseRow allows to fuse.
                return a.Item3 >= FuseMin && GemRanks.IndexOf(rar1) < FuseMin;
            });
        }
        myScroller.ReloadData();
    }

	/// <summary>
	/// This function returns the number of cells that should be created to represent the data passed in.
	/// </summary>
	/// <param name="scroller">The <see cref="EnhancedScroller"/> requesting the cell view</param>
	/// <returns>The number of cells</returns>
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _data.Count; 
	}

	/// <summary>
	/// This function returns the size of the cell view (either width or height) to the <see cref="EnhancedScroller.EnhancedScroller"/> so that
	/// the scroller can position it properly.
	/// </summary>
	/// <param name="scroller">The <see cref="EnhancedScroller"/> requesting the cell view</param>
	/// <returns>The size of the cell view</returns>
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return 100f; 
	}

	/// <summary>
	/// Called by a <see cref="FuseRow"/> when its fuse button is clicked; passes the gem on to the fuse callback.
	/// </summary>
	/// <param name="internalName">The internal name of the gem to fuse</param>
	/// <param name="rarity">The rarity of the gem to fuse</param>
    private void CellButtonFixedIntegerClicked(string internalName, string rarity)
    {
		Debug.Log($"Would fuse name {internalName} of {rarity}");
        // Throws if FuseCall was never assigned; GemRevealUI sets it in Start.
        FuseCall(internalName, rarity);
    } 

	/// <summary>
	/// This function returns a cell view (<see cref="FuseRow"/>) for the enhanced scroller to use when making cells.
	/// </summary>
	/// <param name="scroller">The <see cref="EnhancedScroller"/> requesting the cell view</param>
	/// <returns>CellView instance to display in the <see cref="EnhancedScroller.EnhancedScroller"/></returns>
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		FuseRow cellView = scroller.GetCellView(cellViewPrefab) as FuseRow;
		// Set on every fetch because the scroller recycles cell views between rows.
		cellView.CallRefreshOnParent = CellButtonFixedIntegerClicked;
        cellView.SetData(_data[dataIndex]);
		
		return cellView;
	}
}
