using TelriVik.Data;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the gem list; its highlight shows whether this gem is the one the controller has
/// selected.
/// </summary>
public class GemRow: EnhancedScrollerCellView
{
    [SerializeField] public TMP_Text itemName;
    [SerializeField] public TMP_Text rarity;
    [SerializeField] public TMP_Text gemCount;
    [SerializeField] public Image iconImage;
    public Image borderImage;
    private readonly Color _selectedColor = Color.green;
    private readonly Color _unselectedColor = Color.white;
    private Item _storedItem;
    private int _storedCount;
    private int _dataIndex;
    public CellButtonIntegerClickedForGemDelegate CellButtonFixedIntegerClicked;
    public SelectedCheckDelegateForGem SelectedCheckDelegate;

    private void SetRowColor() {
        // With no selection check assigned, the row keeps its current color.
        if (SelectedCheckDelegate is not null) {
            gameObject.GetComponent<Image>().color = SelectedCheckDelegate(_storedItem) ? _selectedColor : _unselectedColor;
        }
    }

    public override void RefreshCellView() {
        // Runs again when the controller refreshes active cells, so recycled rows update their
        // highlight.
        base.RefreshCellView();
        SetRowColor();
    }

    public void SetData(Item item, int count)
    {
        _storedCount = count;
        _storedItem = item;
        // The icon arrives asynchronously; a late icon is ignored if the row now shows another item.
        item.DownloadItemIcon(() => {
            if (!ReferenceEquals(_storedItem, item)) return;
            Sprite icon = Sprite.Create(item.iconTexture, new Rect(0, 0, item.iconTexture.width, item.iconTexture.height), new Vector2(0.5f, 0.5f));
            iconImage.sprite = icon;
        });
        borderImage.color = Color.clear;
        itemName.text = item.name;
        itemName.color = Color.white;
        rarity.text = GemStuff.GemRarityMapping[item.eRarity];
        gemCount.text = $"Count: {count}";
        SetRowColor();
    } 

    /// <summary>
    /// This is the cell button's onClick method that we assigned in the Editor. It toggles the row highlight
    /// and passes the stored gem and its count to the click callback.
    /// </summary>
    public void CellButtonFixedInteger_OnClick()
    {
        Debug.Log($"Ttoggle click of {{val}} on {_dataIndex}");
        
        // Toggles the color at once; the controller's refresh that follows then sets the final
        // highlight from the selected item.
        gameObject.GetComponent<Image>().color = (gameObject.GetComponent<Image>().color == _selectedColor) ? _unselectedColor : _selectedColor;

        CellButtonFixedIntegerClicked?.Invoke(_storedItem, _storedCount);
    }
}
