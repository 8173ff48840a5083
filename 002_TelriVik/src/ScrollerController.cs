/*
 * Drives a trade list in an EnhancedScroller. SetItemData keeps every unequipped item as a row
 * tagged with its index in the incoming list, DoItemFilter narrows rows by name, and DoSort orders
 * them by the dropdown's label. The controller answers the scroller's delegate calls and wires
 * each TradeCellView it hands out to its own selection callbacks. Selection is a click-ordered
 * list of those original indices, capped at five, and that order fills the five trade slots; every
 * change is reported through ItemsUpdateClicked with isMe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Data;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UI;
using UnityEngine;

/// <summary>
/// DataIndex is the item's position in the list given to SetItemData, not its row, so it stays
/// valid after sorting or filtering.
/// </summary>
public class ScrollerData
{
    public InventoryItem item;
    public bool Selected;
    public int DataIndex;
}

public class ScrollerController : MonoBehaviour, IEnhancedScrollerDelegate, ITooltipFacilitator
{
    /// <summary>
    /// Every unequipped item from the last SetItemData; with no filter _data is this same list, so
    /// sorting reorders both.
    /// </summary>
    private List<ScrollerData> canonicalListOfItems;
    private List<ScrollerData> _data;
    public EnhancedScroller myScroller;
    public TradeCellView cellViewPrefab;
    public bool isMe;

    private readonly List<int> _selected = new List<int>();

    [SerializeField] private TMP_InputField itemSearch;
    public TMP_Dropdown sorter;

    public ItemInfoShower itemInfoShower;
    public List<TradeSlotImage> slots = new List<TradeSlotImage>();

    public void HandleSortChange()
    {
        DoSort();
        myScroller.ReloadData();
    }

    private void DoSort()
    {
        // The case is picked by the option's display text; an unmatched label leaves the order
        // unchanged.
        string selectedType = sorter.options[sorter.value].text;

        switch (selectedType)
        {
            case "Item Level":
                _data.Sort((a, b) => b.item.item.level.CompareTo(a.item.item.level));
                break;
            case "Name":
                _data.Sort((a, b) => a.item.item.name.CompareTo(b.item.item.name));
                break;
            case "Rarity":
                // Rank is the enum member's position after lowercasing its name; an unmatched
                // rarity string gets -1 and sorts last, since higher ranks come first.
                var recColorOrder = Enum.GetNames(typeof(ERarity)).ToList().Select((i) => i.ToLower()).ToList();
                _data.Sort((a, b) =>
                {
                    int xIndex = recColorOrder.IndexOf(a.item.item.rarity);
                    int yIndex = recColorOrder.IndexOf(b.item.item.rarity);
                    return yIndex.CompareTo(xIndex);
                });
                break;
            case "Strength":
                // Items with no stats compare as null and sort after items that have stats.
                _data.Sort((a, b) => Nullable.Compare(b.item.item.stats?.strength, a.item.item.stats?.strength));
                break;
            case "Intelligence":
                _data.Sort((a, b) => Nullable.Compare(b.item.item.stats?.intelligence, a.item.item.stats?.intelligence));
                break;
            case "Agility":
                _data.Sort((a, b) => Nullable.Compare(b.item.item.stats?.agility, a.item.item.stats?.agility));
                break;
            case "Wisdom":
                _data.Sort((a, b) => Nullable.Compare(b.item.item.stats?.wisdom, a.item.item.stats?.wisdom));
                break;
            case "Charm":
                _data.Sort((a, b) => Nullable.Compare(b.item.item.stats?.charm, a.item.item.stats?.charm));
                break;
            case "Luck":
                _data.Sort((a, b) => Nullable.Compare(b.item.item.stats?.luck, a.item.item.stats?.luck));
                break;
        }
    }

    public void DoItemFilter()
    {
        if (string.IsNullOrWhiteSpace(itemSearch.text))
        {
            _data = canonicalListOfItems;
        }
        else
        {
            // Case-insensitive substring match; FindAll builds a new list, so sorting the filtered
            // rows leaves canonicalListOfItems untouched.
            _data = canonicalListOfItems.FindAll((i) => i.item.item.name.ToLower().Contains(itemSearch.text.ToLower()))
                .ToList();
        }

        HandleSortChange();
    }

    public void SetItemData(List<InventoryItem> items)
    {
        // Clearing first means SetSlotCues only empties slots here and never searches the old
        // list.
        _selected.Clear();
        SetSlotCues();
        _data = new List<ScrollerData>();
        for (int i = 0; i < items.Count; i++)
        {
            var thisItem = items[i];
            // Skipped items still advance i, so DataIndex keeps gaps: unequipped items 0 and 2
            // keep DataIndex 0 and 2.
            if (thisItem.equipped) continue;
            _data.Add(new ScrollerData
            {
                item = thisItem,
                DataIndex = i
            });
        }

        canonicalListOfItems = _data;

        DoSort();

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
        cellView.CanTapThisRowDelegate = CanTapARow;
        cellView.SelectedCheckDelegate = IsCurrentlySelected;

        // GetRaiderViaDelegate is invoked here, so it must be assigned before the scroller first
        // asks for cells.
        cellView.SetData(_data[dataIndex], GetRaiderViaDelegate());

        return cellView;
    }

    private void CellButtonFixedIntegerClicked(int value)
    {
        if (_selected.Contains(value))
        {
            _selected.Remove(value);
        }
        else
        {
            _selected.Add(value);
        }

        Debug.Log($"ME: {isMe} Value = " + string.Join(",", _selected));
        ItemsUpdateClicked?.Invoke(_selected, isMe);
        SetSlotCues();
    }

    private bool CanTapARow(int someIndex)
    {
        // If already selected, we can always tap it
        if (_selected.Contains(someIndex))
        {
            return true;
        }

        // New selections are refused once five are chosen, but a chosen row can still be tapped to
        // deselect it.
        return _selected.Count < TradeSideMax;
    }

    private void SetSlotCues()
    {
        for (var i = 0; i < TradeSideMax; i++)
        {
            var index = i;
            // Slot i shows the i-th selected item: selection [4, 1] fills slots 0 and 1 and
            // empties slots 2 to 4. slots needs at least TradeSideMax entries.
            if (_selected.Count - 1 >= index)
            {
                var selectedItem = canonicalListOfItems.Find((thisItem) => thisItem.DataIndex == _selected[index]);
                slots[index].SetData(selectedItem.item.item);
            }
            else
            {
                slots[index].SetEmpty();
            }
        }
    }

    public void SlotClick(int slotIndex)
    {
        if (_selected.Count - 1 >= slotIndex)
        {
            // Later selections shift left: [3, 7, 9] with slot 1 clicked becomes [3, 9], so slot 1
            // then shows item 9.
            _selected.Remove(_selected[slotIndex]);

            ItemsUpdateClicked?.Invoke(_selected, isMe);
            SetSlotCues();
            myScroller.RefreshActiveCellViews();
        }
    }

    bool IsCurrentlySelected(int someDataIndex)
    {
        return _selected.Contains(someDataIndex);
    }

    public void EquippedSlotEnter(TradeSlotImage obj)
    {
        if (obj.heldItem != null)
        {
            itemInfoShower.MouseEnterI();
            var pos = obj.gameObject.transform.position;
            // Anchors 150 units right of the slot; the pivot set in OpenWindowItemInfo puts the
            // window's right-edge midpoint there.
            pos.x += 150;
            OpenWindowItemInfo(obj.heldItem, pos);
        }
    }

    public void SlotLeave()
    {
        itemInfoShower.CloseWindow();
    }

    void ITooltipFacilitator.OpenWindowItemInfo(Item currentlyViewedItem, Vector2 position)
    {
        OpenWindowItemInfo(currentlyViewedItem, position);
    }

    void OpenWindowItemInfo(Item currentlyViewedItem, Vector2 position = default)
    {
        itemInfoShower.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
        itemInfoShower.transform.position = position;
        itemInfoShower.UpdateItemInfo(currentlyViewedItem);
    }
    
    public ItemInfoShower getItemInfoShower()
    {
        return itemInfoShower;
    }
    
    public ItemsUpdateDelegate ItemsUpdateClicked;
    public RaiderForComparisonDelegate GetRaiderViaDelegate;
    private const int TradeSideMax = 5;
}
