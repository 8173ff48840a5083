/*
 * Fills one recycled scroller cell with an item's icon, name, level, rarity and six stat values.
 * SetData first records which data the cell now shows and clears the old icon. It then starts an
 * icon download whose callback can arrive after the cell has been reused for another item, so the
 * callback checks that record before setting the sprite. Name and rarity share the rarity colour.
 * Each stat label starts hidden and is shown only for stats that are present.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AutorunResultCellView :EnhancedScrollerCellView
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
    /// <summary>
    /// Data from the latest SetData call. The download callback compares against it by reference
    /// and drops icons for an item this cell no longer shows.
    /// </summary>
    private AutorunScrollerData currentData;

    public void SetData(AutorunScrollerData data)
    {
        currentData = data;
        // Clearing here keeps the previous item's icon from showing while the new one downloads.
        iconImage.sprite = null;
        data.item.DownloadItemIcon(() =>
        {
            if (currentData != data)
            {
                return;
            }
            var sprite = Sprite.Create(data.item.iconTexture, new Rect(0, 0, data.item.iconTexture.width, data.item.iconTexture.height), new Vector2(.5f, .5f));
            iconImage.sprite = sprite;
        });
        borderImage.color = Color.clear;

        itemName.text = data.item.name;
        itemName.color = ItemRarityColors.GetRarityColor(data.item.rarity);
        // A level of -1 means none and shows an empty label. Any other value, such as 12, shows as
        // "12".
        level.text = data.item.level == -1 ? "" : data.item.level.ToString();
        rarity.text = data.item.rarity;
        rarity.color = itemName.color;

        strengthText.enabled = false;
        intelligenceText.enabled = false;
        agilityText.enabled = false;
        wisdomText.enabled = false;
        charmText.enabled = false;
        luckText.enabled = false;
        if (data.item.stats == null)
        {
            return;
        }

        if (data.item.stats.strength != -1)
        {
            SetStatVal(strengthText, data.item.stats.strength);
        }

        if (data.item.stats.intelligence != -1)
        {
            SetStatVal(intelligenceText, data.item.stats.intelligence);
        }

        if (data.item.stats.agility != -1)
        {
            SetStatVal(agilityText, data.item.stats.agility);
        }

        if (data.item.stats.wisdom != -1)
        {
            SetStatVal(wisdomText, data.item.stats.wisdom);
        }

        if (data.item.stats.charm != -1)
        {
            SetStatVal(charmText, data.item.stats.charm);
        }

        if (data.item.stats.luck != -1)
        {
            SetStatVal(luckText, data.item.stats.luck);
        }
    }

    private static void SetStatVal(TMP_Text view, int value)
    {
        view.enabled = true;
        view.text = value.ToString();
    }
}
