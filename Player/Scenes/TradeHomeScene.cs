/*
 * Builds the trade list screen under the scene's canvas. It makes a TradeHome object with the
 * AURUM and fee texts and its refresh, new trade and back buttons, plus a listing controller with
 * its filter dropdown, empty cue, scroller and row prefab, which Build then hands to TradeHome.
 * The row prefab has two sides of five item cues that share one item tooltip and open it on hover.
 * ItemInfo and Hover are internal because the trade creation scene builds its tooltip and slot
 * hovers with them too.
 */
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UI.Guild;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>The trade list: fee and AURUM, the status filter, the trades (both sides' items, expiry, status, actions), refresh.</summary>
    public static class TradeHomeScene
    {
        // The filter matches these texts (TradeListingScrollerController.DoFilter).
        private static readonly string[] Filters =
            { "All Trades", "Pending", "Completed", "Failures", "--Rejected", "--Cancelled", "--Unable", "--Expired" };

        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);
            Child<TextMeshProUGUI>(canvas, "Title").text = "Trades";

            var home = Child<TradeHome>(canvas, "TradeHome");
            home.aurumText = Child<TextMeshProUGUI>(home.transform, "Aurum");
            home.feeText = Child<TextMeshProUGUI>(home.transform, "Fee");
            home.refreshButton = LabelledButton(home.transform, "RefreshButton", "Refresh");
            // The refresh button is kept on TradeHome as well as wired to RefreshTrades here.
            home.refreshButton.onClick.AddListener(home.RefreshTrades);
            LabelledButton(home.transform, "NewTradeButton", "New trade").onClick.AddListener(home.OpenTrading);
            LabelledButton(home.transform, "ExitButton", "Back").onClick.AddListener(home.Exit);

            var listing = Child<TradeListingScrollerController>(canvas, "Listing");
            listing.filterDropdown = Child<TMP_Dropdown>(listing.transform, "Filter");
            listing.filterDropdown.AddOptions(Filters.Select(f => new TMP_Dropdown.OptionData(f)).ToList());
            // DoFilter gets no argument; it is called on every change of the choice.
            listing.filterDropdown.onValueChanged.AddListener(_ => listing.DoFilter());
            listing.emptyCue = Child<TextMeshProUGUI>(listing.transform, "EmptyCue");
            listing.emptyCue.text = "No trades";
            listing.myScroller = Child<EnhancedScroller>(listing.transform, "Scroller");
            // One tooltip is created on the canvas and given to both sides of the row prefab, so
            // every row shares it.
            listing.tradeListingPrefab = Row(prefabs, ItemInfo(canvas));
            // The listing is linked to TradeHome last, after its dropdown, cue, scroller and
            // prefab are set.
            home.listingController = listing;
        }

        /// <summary>The item tooltip a hovered item opens: its own canvas, off until then; the hovered item's name, rarity, stats.</summary>
        internal static ItemInfoShower ItemInfo(Transform canvas)
        {
            var info = Child(canvas, "ItemInfo", typeof(Canvas), typeof(ItemInfoShower)).GetComponent<ItemInfoShower>();
            // The Canvas component is disabled rather than the object, so the tooltip stays hidden
            // while its object and children remain active.
            info.GetComponent<Canvas>().enabled = false;
            info.Set("itemInfocanvas", info.GetComponent<Canvas>()).Set("itemInfoRectTransform", info.transform);
            // Each pair names a tooltip member and the child that fills it; for example,
            // _equipedItemStats gets the child EquippedStats. The first five describe the hovered
            // item, the last five the equipped one.
            foreach (var (field, name) in new[]
                     {
                         ("_currentlyItemName", "Name"), ("_currentlyItemRarityType", "Rarity"), ("_currentlyItemDescription", "Description"),
                         ("_currentlyItemStats", "Stats"), ("_currentlyItemClassReq", "ClassReq"), ("_equipedItemName", "EquippedName"),
                         ("_equipedItemRarityType", "EquippedRarity"), ("_equipedItemDescription", "EquippedDescription"),
                         ("_equipedItemStats", "EquippedStats"), ("_equipedItemClassReq", "EquippedClassReq"),
                     })
            {
                info.Set(field, Child<TextMeshProUGUI>(info.transform, name));
            }
            var title = Child<TextMeshProUGUI>(info.transform, "Selected");
            title.text = "Selected item";
            var equippedTitle = Child<TextMeshProUGUI>(info.transform, "EquippedTitle");
            equippedTitle.text = "Equipped";
            info.Set("_currentlyItemTitle", title).Set("_equipedItemTitle", equippedTitle);
            return info;
        }

        /// <summary>A hover area: pointer enter and exit call the given methods (an EventTrigger as the scene holds it).</summary>
        internal static void Hover(GameObject area, UnityAction enter, UnityAction exit)
        {
            // A new EventTrigger is added on each call, so calling Hover twice on one object gives
            // it two triggers.
            var trigger = area.AddComponent<EventTrigger>();
            foreach (var (id, call) in new[] { (EventTriggerType.PointerEnter, enter), (EventTriggerType.PointerExit, exit) })
            {
                var entry = new EventTrigger.Entry { eventID = id };
                // Persistent listeners are serialized with the trigger, so Instantiate copies of a
                // prefab row keep their hover calls.
                UnityEventTools.AddPersistentListener(entry.callback, call);
                trigger.triggers.Add(entry);
            }
        }

        /// <summary>One trade: my side on the left, theirs on the right, expiry, who proposed it, status and the action buttons.</summary>
        private static TradeRow Row(Transform prefabs, ItemInfoShower info)
        {
            var row = Child<TradeRow>(prefabs, "TradeRow");
            row.initiatorCue = Child<TextMeshProUGUI>(row.transform, "Initiator");
            row.timeCueText = Child<TextMeshProUGUI>(row.transform, "Expiry");
            row.statusCue = Child<TextMeshProUGUI>(row.transform, "Status");
            row.leftSide = Side(row.transform, "MySide", info);
            row.rightSide = Side(row.transform, "TheirSide", info);
            var accept = LabelledButton(row.transform, "PositiveButton", "Accept");
            // Both buttons call ActionClicked, and the stored bool tells them apart: true for
            // Accept, false for Reject.
            UnityEventTools.AddBoolPersistentListener(accept.onClick, row.ActionClicked, true);
            var negative = LabelledButton(row.transform, "NegativeButton", "Reject");
            UnityEventTools.AddBoolPersistentListener(negative.onClick, row.ActionClicked, false);
            // The row keeps the buttons' GameObjects, not the Button components.
            row.positiveButton = accept.gameObject;
            row.negativeButton = negative.gameObject;
            return row;
        }

        // Five item slots; hovering one shows the item in the tooltip.
        private static TradeSide Side(Transform parent, string name, ItemInfoShower info)
        {
            // Each side keeps the shared tooltip, a Designator text and a list of its five item
            // cues in creation order.
            var side = Child<TradeSide>(parent, name);
            side.itemInfoShower = info;
            side.designator = Child<TextMeshProUGUI>(side.transform, "Designator");
            side.images = new List<TradeItemCue>();
            for (int i = 0; i < 5; i++)
            {
                // Each cue shows an icon, a border and an Equipped label that starts hidden.
                var cue = Child<TradeItemCue>(side.transform, "Item");
                cue.image = Child<Image>(cue.transform, "Icon");
                cue.borderImage = Child<Image>(cue.transform, "Border");
                cue.recipientCue = Child<TextMeshProUGUI>(cue.transform, "EquippedCue");
                cue.recipientCue.text = "Equipped";
                cue.recipientCue.enabled = false;
                cue.mySideManager = side;
                // A cue knows its side through mySideManager and reports pointer enter and exit
                // through Hover.
                Hover(cue.gameObject, cue.EnteredMouse, cue.ExitedMouse);
                side.images.Add(cue);
            }
            return side;
        }
    }
}
