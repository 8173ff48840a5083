/*
 * Lists items for socketing or unsocketing gems in an EnhancedScroller with a single selection.
 * For socketing, SetItemData keeps main hand, dress or helmet items whose first socket is empty;
 * for unsocketing, items whose first socket has a non-empty internal name. Each row keeps its
 * index in the incoming list. Clicking a row stores that index, reports it through itemClicked and
 * redraws visible rows so only it shows as selected.
 */
using System.Collections.Generic;
using TelriVik.Data;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Serialization;

public class SocketingScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    private List<ScrollerData> canonicalListOfItems;
    private List<ScrollerData> _data;
    public EnhancedScroller myScroller;

    [SerializeField] private TradeCellView cellViewPrefab;

    private int _currentItemIdx = -1;

    [SerializeField] private TMP_InputField itemSearch;

    [SerializeField] private TMP_Dropdown sorter;

    public ItemSelectedDelegate itemClicked;

    public RaiderForComparisonDelegate GetRaiderViaDelegate;

    private readonly List<ESlot> _availSlots = new() { ESlot.Main_Hand, ESlot.Dress, ESlot.Helmet };

    public void HandleSortChange()
    {
        myScroller.ReloadData();
    }

    public void SetItemData(List<InventoryItem> items, bool isSocket)
    {
        // Reset because an index from a previous list would point at an unrelated item.
        _currentItemIdx = -1;
        _data = new List<ScrollerData>();
        for (int i = 0; i < items.Count; i++)
        {
            var thisItem = items[i];
            // Runs on every item before the filter below reads eSlot.
            thisItem.item.FillEnums();

            if (isSocket)
            {
                // The first socket counts as empty when gem_sockets, SOCKET_ONE or internalName is
                // null or the name is empty.
                if (thisItem.item.gem_sockets is not { SOCKET_ONE: { internalName: { Length: > 0 } } } &&
                    _availSlots.Contains(thisItem.item.eSlot))
                {
                    _data.Add(new ScrollerData
                    {
                        item = thisItem,
                        DataIndex = i
                    });
                }
            }
            else
            {
                // Unsocketing ignores the slot list and takes any item whose first socket is
                // filled.
                if (thisItem.item.gem_sockets is { SOCKET_ONE: { internalName: { Length: > 0 } } })
                {
                    _data.Add(new ScrollerData
                    {
                        item = thisItem,
                        DataIndex = i
                    });
                }
            }
        }

        Debug.Log($"Dats is {_data.Count}");
        canonicalListOfItems = _data;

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
        TradeCellView cellView = scroller.GetCellView(cellViewPrefab) as TradeCellView;
        cellView!.CellButtonFixedIntegerClicked = CellButtonFixedIntegerClicked;
        cellView.SelectedCheckDelegate = IsCurrentlySelected;
        // Every row is tappable; a new tap replaces the previous choice instead of adding to it.
        cellView.CanTapThisRowDelegate = (value) => true;
        cellView.SetData(_data[dataIndex], GetRaiderViaDelegate());
        return cellView;
    }

    private void CellButtonFixedIntegerClicked(int value)
    {
        _currentItemIdx = value;

        // Called without a null check, so itemClicked must be assigned; tapping the selected row
        // again reports it again rather than clearing it.
        itemClicked(value);
        myScroller.RefreshActiveCellViews();
    }

    bool IsCurrentlySelected(int someDataIndex)
    {
        return _currentItemIdx == someDataIndex;
    }
}
