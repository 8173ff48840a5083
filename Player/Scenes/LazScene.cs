using Mopsicus.InfiniteScroll;
using TelriVik.Data;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Laz, the vendor: the item-level range he buys, the AURUM balance, the sellable items (rows of seven; a card press
    /// selects or deselects it), the filters, the items chosen for sale (rows of three), the sell button with the price,
    /// the exit, and the item tooltip. LazUI drives it all.
    /// </summary>
    public static class LazScene
    {
        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);

            GameObject host = Child(canvas, "Laz", typeof(InventoryFilterHandler), typeof(LazUI));
            var laz = host.GetComponent<LazUI>();

            laz._ilvlRange = Child<TextMeshProUGUI>(canvas, "LevelRange");
            laz._aurumText = Child<TextMeshProUGUI>(canvas, "Aurum");

            // The inventory panel: filters (LazUI makes their toggles at Start), the card grid and the "no items" message.
            Transform inventory = Child(canvas, "InventoryPanel").transform;
            FilterPanel(inventory, prefabs, laz);

            laz.infiniteScroll = Scroll(inventory, "Scroll", CardRow(prefabs, "Row", 7, true), "Items");
            laz._noItemsForSaleMessage = Child<TextMeshProUGUI>(inventory, "NoItems");
            laz._noItemsForSaleMessage.text = "Laz wants none of your items.";
            laz._noItemsForSaleMessage.gameObject.SetActive(false);

            // The sales panel: the chosen items and the sell button ("Choose Item", then the price).
            Transform sales = Child(canvas, "SalesPanel").transform;
            laz.salesScroll = Scroll(sales, "Scroll", CardRow(prefabs, "SalesRow", 3, false), "Items");
            var sell = LabelledButton(sales, "SellButton", "Choose Item", laz.StartSale);
            sell.interactable = false;

            LabelledButton(canvas, "ExitButton", "Exit", laz.ExitLaz);

            // The item tooltip: its canvas is off until an item is hovered.
            var info = Child(canvas, "ItemInfo", typeof(Canvas), typeof(ItemInfoShower)).GetComponent<ItemInfoShower>();
            info.GetComponent<Canvas>().enabled = false;
            info.Set("itemInfocanvas", info.GetComponent<Canvas>());

            laz.ItemPrefab = laz.infiniteScroll.Prefab;
            laz.Set("inventoryParent", laz.infiniteScroll.GetComponent<ScrollRect>().content)
                .Set("salesInventoryParent", laz.salesScroll.GetComponent<ScrollRect>().content)
                .Set("itemInfoShower", info)
                .Set("sellButton", sell);
        }
    }
}
