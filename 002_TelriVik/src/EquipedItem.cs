/*
 * Shows an item's icon in an Image. It uses the cached iconTexture, or downloads the icon first
 * and sets the sprite in the download callback. A null texture leaves the current sprite in place.
 */
using TelriVik.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EquipedItem : MonoBehaviour
{
    [SerializeField]
    private Image _inventoryIcon;
    public void LoadItem(Item ItemInventory)
    {
        if (ItemInventory.iconTexture == null)
        {
            ItemInventory.DownloadItemIcon(() => { SetItemSprite(ItemInventory.iconTexture); });
        }
        else
        {
            SetItemSprite(ItemInventory.iconTexture);
        }
    }
    public void LoadPotion(Potion potion)
    {
        return;
    }

    private void SetItemSprite(Texture2D texture)
    {
        if (texture is null)
        {
            return;
        }
        // The rect covers the whole texture, with a centred pivot at 100 pixels per unit.
        _inventoryIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 100);
    }

}
