using System;
using System.Collections.Generic;
using TelriVik.Data;
using UnityEngine;

/// <summary>
/// Root of the raider menu (preset "Raider"): the character, appearance, stats, abilities, talent
/// and inventory tabs read the raider shown here. RaiderSelectorManager sets currentRaider before
/// opening the menu.
/// </summary>
public class InventoryManager : PopupManager
{
    public InventoryMenuManager inventoryMenuManager;
    [SerializeField] private List<CharacterSpriteManager> _spriteManagers = new List<CharacterSpriteManager>();
    [SerializeField] private RaiderEquipedItemsPreview _equipedItemsPreview;

    public LoadedRaider currentRaider { get; set; }

    public event Action<InventoryItemHandler> OnTabSelect;

    public override void SelectTab(InventoryItemHandler tab)
    {
        base.SelectTab(tab);
        OnTabSelect?.Invoke(tab);
    }

    /// <summary>
    /// Redraws the raider's paper dolls and equipped-items preview after its look or gear changed.
    /// </summary>
    public void UpdateSprites()
    {
        foreach (var spriteManager in _spriteManagers)
        {
            spriteManager.SetCharacter(currentRaider);
            spriteManager.SwapSprites(CharacterInfo.Idle[(int)Direction.Down]);
        }
        _equipedItemsPreview.UpdateEquipedItems(currentRaider);
    }
}
