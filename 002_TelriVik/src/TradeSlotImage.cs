/*
 * Shows one item slot with a rarity-coloured backing and forwards hover to ScrollerController for
 * the tooltip. SetData uses the item's icon texture if already loaded and otherwise downloads it
 * and sets the sprite in the callback; SetEmpty clears the item, icon and backing.
 */
using TelriVik.Data;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class TradeSlotImage : MonoBehaviour
{
    public Image backerImage;
    public Image iconImage;
    public Item heldItem;
    public ScrollerController myScrollerManager;

    public void EnteredMouse()
    {
        myScrollerManager.EquippedSlotEnter(this);
    }

    public void ExitedMouse()
    {
        myScrollerManager.SlotLeave();
    }

    void SetImage(Item item)
    {
        var newSprite = Sprite.Create(item.iconTexture,
            new Rect(0, 0, item.iconTexture.width, item.iconTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
        iconImage.sprite = newSprite;
    }
    public void SetEmpty()
    {
        heldItem = null;
        backerImage.color = Color.black;
        iconImage.sprite = null;
    }

    public void SetData(Item item)
    {
        heldItem = item;

        if (item.iconTexture != null)
        {
            SetImage(item);
        }
        else
        {
            item.DownloadItemIcon(() => { SetImage(item); });
        }
        //color image backer on start
        item.FillEnums();
        backerImage.color = ItemRarityColors.GetRarityColor(item.eRarity);
    }

}
