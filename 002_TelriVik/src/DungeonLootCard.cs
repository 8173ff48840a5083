/*
 * Fills one UI card with an item's name, rarity, stat affinity and rarity colour, then starts
 * downloading the item's icon. The download callback applies the icon only if the card still holds
 * the item it was started for, so a card that was cleared or set up again is not overwritten by a
 * late download. Clear empties the texts, hides the image and restores the Common colour.
 */
using TelriVik.Data;
using Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DungeonLootCard : MonoBehaviour
{
    [SerializeField] private Image _itemImage;
    [SerializeField] private Image _rarityImage;
    [SerializeField] private TextMeshProUGUI _itemName;
    [SerializeField] private TextMeshProUGUI _itemRarity;
    [SerializeField] private TextMeshProUGUI _itemAffinity;

    private Item _item;

    public void SetUp(Item item)
    {
        _item = item;
        _itemName.text = item.name;
        _itemRarity.text = item.rarity.FirstToUpper();
        _itemName.color = ItemRarityColors.GetRarityColor(_item.rarity);
        _itemRarity.color = ItemRarityColors.GetRarityColor(_item.rarity);
        _itemAffinity.text = item.statAffinity;

        _rarityImage.color = ItemRarityColors.GetRarityColor(_item.rarity);
        Item requested = _item;
        _item.DownloadItemIcon(() => { if (_item == requested) FillUpImage(); });
    }
    private void FillUpImage()
    {
        // Returns if the card was cleared in the meantime or the download produced no texture.
        if (_item == null || _item.iconTexture == null) return;
        // The sprite covers the whole texture, with a centred pivot and 100 pixels per unit.
        _itemImage.sprite = Sprite.Create(_item.iconTexture, new Rect(0, 0, _item.iconTexture.width, _item.iconTexture.height), new Vector2(0.5f, 0.5f), 100);
        _itemImage.enabled = true;
    }
    public void Clear()
    {
        _item = null;
        _itemName.text = "";
        _itemRarity.text = "";
        _itemAffinity.text = "";
        _rarityImage.color = ItemRarityColors.GetRarityColor(ERarity.Common);
        _itemImage.sprite = null;
        _itemImage.enabled = false;
    }
}
