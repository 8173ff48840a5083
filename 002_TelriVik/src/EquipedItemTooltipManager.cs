/*
 * Handles one equipment slot in the inventory screen. Hovering a filled slot opens the item's info
 * through InventoryMenuManager, and leaving the slot tells its info shower. Pressing the slot
 * looks up the inventory item recorded for that slot; if that entry is null or not marked
 * equipped, it logs an error and stops. Otherwise it clears the entry's flag, unequips the slot,
 * closes the info window and refreshes the raider preview. UseDefaultIcon sets a fallback sprite
 * on the second child, or hides that child when no sprite is assigned.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipedItemTooltipManager : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public InventoryMenuManager InventoryManager;
    public TelriVik.Data.Item equipedItem;
    public Transform infoPosition;
    public Vector2 rectPivot;
    [SerializeField] private Sprite defaultIcon;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An empty slot opens no info, but leaving the slot below still sends the exit notice.
        if (equipedItem != null)
        {
            InventoryManager?.ItemInfoShower.MouseEnterI();
            InventoryManager?.OpenEquippedItemInfo(equipedItem, infoPosition, rectPivot);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        InventoryManager?.ItemInfoShower.MouseExitI();
    }

    public void OnItemSlotButtonPress()
    {
        if (equipedItem == null) return;
        TelriVik.Data.InventoryItem equippedInventoryItem;
        // If the slot has no dictionary entry, these checks are skipped and the slot is still
        // unequipped below.
        if(InventoryManager.GetEquippedItems().TryGetValue(equipedItem.eSlot, out equippedInventoryItem)){
            //check if equipped item is in sync with inventoryItem set as equipped
            if(equippedInventoryItem == null){
                ServiceLocator.Get<LoggerService>().LogError("Equip slot Item: "+ equipedItem.name+" is not set as equipped on inventory Item!");
                return;
            }
            if(!equippedInventoryItem.equipped){
                ServiceLocator.Get<LoggerService>().LogError("InventoryItem: "+ equippedInventoryItem.item.name +" is on equip item slot but marked as unequipped!");
                return;
            }
            equippedInventoryItem.equipped = false;
        }

        InventoryManager.UnequipItem(equipedItem.eSlot);
        InventoryManager.ItemInfoShower.CloseWindow();
        InventoryManager.UpdateRaiderPreview();
    }

    public void UseDefaultIcon(){
        if(defaultIcon == null){
            // With no fallback sprite, the icon child is hidden instead of showing an empty
            // sprite.
            transform.GetChild(1).gameObject.SetActive(false);
            return;
        }
        transform.GetChild(1).GetComponent<Image>().sprite = defaultIcon;
    }

}
