/*
 * Shows one item icon on a trade side and forwards mouse hover to its TradeSide for the tooltip.
 * Prep stores the item, shows recipientCue when the item is equipped, and draws a red border when
 * the side's raider is below the item's level requirement; with no raider the border stays clear.
 */
using TelriVik.Data;
using Newtonsoft.Json;
using TMPro;
using UI.Guild;
using UnityEngine;
using UnityEngine.UI;

public class TradeItemCue : MonoBehaviour
{
    public TMP_Text recipientCue;
    public Image image;
    public Image borderImage;
    public Item heldItem;
    public TradeSide mySideManager;

    public void Prep(Item item, bool isEquipped)
    {
        heldItem = item;
        heldItem.FillEnums();
        var newSprite = Sprite.Create(item.iconTexture,
            new Rect(0, 0, item.iconTexture.width, item.iconTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
        recipientCue.enabled = isEquipped;
        image.sprite = newSprite;
        if (mySideManager.thisRaider != null)
            borderImage.color = item.MetLevelRequirement(mySideManager.thisRaider.level)
                ? Color.clear
                : Color.red;
        else
            borderImage.color = Color.clear;
    }

    public void EnteredMouse()
    {
        mySideManager.EquippedSlotEnter(this);
    }

    public void ExitedMouse()
    {
        mySideManager.SlotLeave();
    }
}
