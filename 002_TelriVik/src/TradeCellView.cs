/*
 * Renders one selectable item row in an EnhancedScroller list and marks items the given raider
 * cannot use with a red border. Selection state lives with the owner, not the cell: the cell keeps
 * only its data index, asks SelectedCheckDelegate for its colour and CanTapThisRowDelegate for
 * permission to toggle, and reports taps through CellButtonFixedIntegerClicked. Because the
 * scroller recycles cells, SetData rewrites every field before showing only what the new item has.
 */
using TelriVik.Data;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeCellView : EnhancedScrollerCellView
{
    public TMP_Text itemName;
    public TMP_Text level;
    public TMP_Text rarity;
    public TMP_Text strengthText;
    public TMP_Text intelligenceText;
    public TMP_Text agilityText;
    public TMP_Text wisdomText;
    public TMP_Text charmText;
    public TMP_Text luckText;
    public Image iconImage;
    public Image borderImage;

    private readonly Color _selectedColor = Color.green;
    private readonly Color _unselectedColor = Color.white;
    /// <summary>
    /// Index into the owner's data for the item now shown; it is the key passed to all three
    /// delegates and the check that drops stale icon callbacks.
    /// </summary>
    private int _dataIndex;

    //This also need delegate to communicate when any selection happened
    public CellButtonIntegerClickedDelegate CellButtonFixedIntegerClicked;
    public CanTapThisRowDelegate CanTapThisRowDelegate;
    public SelectedCheckDelegate SelectedCheckDelegate;

    /// <summary>
    /// Colour comes from the owner's selection record, so a recycled cell shows the right state;
    /// with no SelectedCheckDelegate the colour is left as it was.
    /// </summary>
    private void SetRowColor()
    {
        if (SelectedCheckDelegate != null)
            gameObject.GetComponent<Image>().color =
                SelectedCheckDelegate(_dataIndex) ? _selectedColor : _unselectedColor;
    }

    //Override parent method
    public override void RefreshCellView()
    {
        // Only the selection colour is recomputed here; text and icon stay as SetData left them.
        base.RefreshCellView();
        SetRowColor();
    }

    public void SetData(ScrollerData data, RaiderData raider)
    {
        _dataIndex = data.DataIndex;
        // The icon arrives in a callback; if this cell is recycled before it fires, the sprite
        // is dropped so it does not land on whichever row the cell now shows.
        data.item.item.DownloadItemIcon(() =>
        {
            if (_dataIndex != data.DataIndex) return;
            var newSprite = Sprite.Create(data.item.item.iconTexture,
                new Rect(0, 0, data.item.item.iconTexture.width, data.item.item.iconTexture.height),
                new Vector2(0.5f, 0.5f), 100.0f);
            iconImage.sprite = newSprite;
        });

        // Red border when the raider's level fails the item's requirement, otherwise no visible
        // border.
        borderImage.color = data.item.item.MetLevelRequirement(raider.level) ? Color.clear : Color.red;
        itemName.text = data.item.item.name;
        itemName.color = data.item.equipped ? Color.red : Color.white;

        // A level of -1 means none and is shown as empty text; e.g. 12 shows "12", -1 shows "".
        level.text = data.item.item.level == -1 ? "" : data.item.item.level.ToString();
        rarity.text = data.item.item.rarity;
        //Set color of Cell View
        SetRowColor();

        // All stat labels are hidden first so values from a previously shown item cannot remain on
        // a recycled cell; with null stats the method returns with all six hidden.
        strengthText.enabled = false;
        intelligenceText.enabled = false;
        agilityText.enabled = false;
        wisdomText.enabled = false;
        charmText.enabled = false;
        luckText.enabled = false;
        if (data.item.item.stats == null) return;
        // -1 marks a stat the item lacks; any other value, including 0, enables its label.
        if (data.item.item.stats.strength != -1) SetStatVal(strengthText, data.item.item.stats.strength);
        if (data.item.item.stats.intelligence != -1) SetStatVal(intelligenceText, data.item.item.stats.intelligence);
        if (data.item.item.stats.agility != -1) SetStatVal(agilityText, data.item.item.stats.agility);
        if (data.item.item.stats.wisdom != -1) SetStatVal(wisdomText, data.item.item.stats.wisdom);
        if (data.item.item.stats.charm != -1) SetStatVal(charmText, data.item.item.stats.charm);
        if (data.item.item.stats.luck != -1) SetStatVal(luckText, data.item.item.stats.luck);
    }

    private static void SetStatVal(TMP_Text view, int value)
    {
        view.enabled = true;
        view.text = value.ToString();
    }

    //Function assigned to Cell View's button click 
    public void CellButtonFixedInteger_OnClick()
    {
        Debug.Log($"Ttoggle click of {{val}} on {_dataIndex}");
        // Nothing happens unless the owner supplies CanTapThisRowDelegate and it allows this
        // index.
        if (CanTapThisRowDelegate == null || !CanTapThisRowDelegate(_dataIndex)) return;
        //Toggle the selection color
        gameObject.GetComponent<Image>().color = gameObject.GetComponent<Image>().color == _selectedColor
            ? _unselectedColor
            : _selectedColor;
        // The colour is flipped locally before the owner is told, so the owner's record must
        // toggle in step or the next RefreshCellView shows a different colour.
        CellButtonFixedIntegerClicked?.Invoke(_dataIndex);
    }
}
