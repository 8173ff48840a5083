/*
 * Fills one side of a trade row with up to TradeUI.TradeSideMax item icons and shows an item
 * tooltip on hover. InitWithData shows a slot per item and hides the rest, and for a pending trade
 * given an inventory it looks for the single inventory item matching name, level, rarity and stats
 * to mark it equipped. Each icon is set only when its download calls back. TradeItemCue hover
 * calls EquippedSlotEnter and SlotLeave, which place, fill and close the shared ItemInfoShower.
 */
using System.Collections.Generic;
using System.Linq;
using TelriVik.Data;
using TelriVik.GameServices;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Guild
{
    public class TradeSide : MonoBehaviour, ITooltipFacilitator
    {
        public TMP_Text designator;
        public List<TradeItemCue> images;
        public ItemInfoShower itemInfoShower;
        /// <summary>
        /// Raider whose level TradeItemCue checks for the red border; null leaves all borders
        /// clear.
        /// </summary>
        public RaiderData thisRaider;

        // exact match of all stats, null values considered equal
        private static bool ExactStatMatch(Item tradeItemFromDB, Item unityInventoryItem)
        {
            // Two null stat sets match; a null on one side only does not.
            if (tradeItemFromDB.stats == null && unityInventoryItem.stats == null) return true;
            var statsMatch = true;
            var tradeStats = tradeItemFromDB.stats?.GetStatsPresentAsDict();
            var unityStats = unityInventoryItem.stats?.GetStatsPresentAsDict();
            if (tradeStats == null) return false;

            // Only stats present on the trade item are compared, so extra stats on the inventory
            // item still match; e.g. trade {strength 5} matches inventory {strength 5, luck 2}.
            foreach (var statName in tradeStats.Keys.ToList())
            {
                var tradeStatValue = tradeStats[statName];
                if (unityInventoryItem.stats == null || !unityStats.ContainsKey(statName) || unityStats[statName] != tradeStatValue)
                {
                    statsMatch = false;
                    break;
                }
            }
            return statsMatch;
        }

        public void InitWithData(Trade trade, string designatorText, List<Item> items, List<InventoryItem> someInventory = null, RaiderData raider = null)
        {
            thisRaider = raider;
            designator.text = designatorText;
            // The images list must hold at least TradeSideMax cues; slot i is filled when i <
            // items.Count and hidden otherwise, e.g. two items show slots 0 and 1.
            for (int i = 0; i < TradeUI.TradeSideMax; i++)
            {
                // Copied per iteration so the download callback fills the slot it was started for.
                int slotIndex = i;
                if ((items.Count - 1) >= i)
                {
                    images[slotIndex].gameObject.SetActive(true);
                    var item = items[slotIndex];
                    var isEquipped= false;
                    if (someInventory != null && trade.status == (int)Trade.TradeStatus.Pending)
                    {
                        var found = someInventory.FindAll(unitySideItem =>
                            unitySideItem.item.internalName == item.internalName
                            && unitySideItem.item.level == item.level
                            && unitySideItem.item.rarity == item.rarity
                            && ExactStatMatch(item, unitySideItem.item)
                            );
                        // Equipped only when exactly one inventory item matches; no match or
                        // several identical candidates leave it false.
                        isEquipped = found.Count == 1 && found[0].equipped;
                    }

                    item.DownloadItemIcon(() =>
                    {
                        images[slotIndex].Prep(item, isEquipped);
                    });
                    images[slotIndex].enabled = true;
                }
                else
                {
                    // Clearing heldItem keeps a hidden slot from showing a tooltip for a previous
                    // trade's item.
                    images[slotIndex].heldItem = null;
                    images[slotIndex].gameObject.SetActive(false);
                }

            }
        }

        public ItemInfoShower getItemInfoShower() => itemInfoShower;
        void ITooltipFacilitator.OpenWindowItemInfo(Item currentlyViewedItem, Vector2 position) { OpenWindowItemInfo(currentlyViewedItem, position); }
        private void OpenWindowItemInfo(Item currentlyViewedItem, Vector2 position = new Vector2())
        {

            // Pivot at the right edge, vertically centred, so the window's right-middle point
            // lands on the given position.
            itemInfoShower.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
            itemInfoShower.transform.position = position;
            itemInfoShower.UpdateItemInfo(currentlyViewedItem, null);
        }

        public void EquippedSlotEnter(TradeItemCue obj)
        {
            if (obj.heldItem != null)
            {
                itemInfoShower.MouseEnterI();
                var thisPos = obj.gameObject.transform.position;
                // The window is placed 150 units right of the slot.
                thisPos.x += 150;
                OpenWindowItemInfo(obj.heldItem, thisPos);
            }
        }

        public void SlotLeave()
        {
            itemInfoShower.CloseWindow();
        }
    }
}
