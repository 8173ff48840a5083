/*
 * Contract for UI that shows item tooltips and equips items. Only getItemInfoShower must be
 * implemented. The other members do nothing by default, except the two getters, which throw unless
 * an implementer overrides them.
 */
using TelriVik.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public interface ITooltipFacilitator
    {
        ItemInfoShower getItemInfoShower();

        void OpenWindowItemInfo(InventoryItem currentlyViewedItem, Vector2 position = default(Vector2))
        {

        }
        void OpenWindowItemInfo(Item currentlyViewedItem, Vector2 position = default(Vector2))
        {

        }

        void UpdateRaiderPreview()
        {
        }

        void UnequipItem(ESlot slot)
        {

        }

        void EquipItem(MenuItem item)
        {

        }

        Dictionary<ESlot, InventoryItem> GetEquippedItems()
        {
            throw new Exception("Should not be called");
        }

        InventoryManager GetMainMenuManager()
        {
            throw new Exception("Should not be called");
        }

    }
}
