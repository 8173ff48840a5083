/*
 * Fills a tooltip panel that compares a hovered item with the item worn in the same slot, and
 * shows or hides that panel. UpdateItemInfo restarts a coroutine that waits for the GameObject to
 * be active. The coroutine writes colored name, description, stats, rarity/slot and
 * class-requirement texts for both items, then forces a layout rebuild so the panel fits the new
 * text. Stat lines come from CheckItemStats, which adds any gem bonus and, when asked, a projected
 * total built from the active raider's gear and base stats. Showing and hiding switch only the
 * canvas, either at once or after a 0.1 second Invoke that MouseEnterI can cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Data;
using TelriVik.GameServices;
using DG.Tweening;
using Extensions;
using JetBrains.Annotations;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoShower : MonoBehaviour {
    Rect screenRect;

    [SerializeField] private Canvas itemInfocanvas;
    [SerializeField] private RectTransform itemInfoRectTransform;

    [SerializeField] private TMP_Text _currentlyItemTitle;
    [SerializeField] private TMP_Text _currentlyItemName;
    [SerializeField] private TMP_Text _currentlyItemDescription;
    [SerializeField] private TMP_Text _currentlyItemStats;
    [SerializeField] private TMP_Text _currentlyItemClassReq;
    [SerializeField] private TMP_Text _currentlyItemRarityType;


    [SerializeField] private TMP_Text _equipedItemTitle;
    [SerializeField] private TMP_Text _equipedItemName;
    [SerializeField] private TMP_Text _equipedItemDescription;
    [SerializeField] private TMP_Text _equipedItemStats;
    [SerializeField] private TMP_Text _equipedItemClassReq;
    [SerializeField] private TMP_Text _equipedItemRarityType;

    /// <summary>
    /// The rebuild is an Invoke 0.05 seconds after enabling, so a MouseEnterI within that time
    /// cancels it through CancelInvoke.
    /// </summary>
    public void OnEnable() {
        Invoke(nameof(ResetLayoutSize), 0.05f);
    }

    /// <summary>
    /// A level of -1 means no level suffix; otherwise name "Axe" at level 3 gives "Axe (Lvl 3)".
    /// </summary>
    private static string PrepareItemName(Item someItem) {
        return someItem.level == -1
            ? someItem.name
            : $"{someItem.name} (Lvl {someItem.level})";
    }

    /// <summary>
    /// Stopping every coroutine on this component first means a newer request replaces a fill still
    /// waiting for activation, so an older item cannot overwrite the panel later.
    /// </summary>
    public void UpdateItemInfo(Item currentlyItem, Item equippedItem = null) {
        StopAllCoroutines();
        StartCoroutine(DelayedUpdateItemInfo(currentlyItem, equippedItem));
    }

    /// <summary>
    /// Items whose internal name starts with "GEM_" take their label from
    /// GemStuff.GemRarityMapping; any other item reads as the rarity name plus " gear", e.g. "Rare
    /// gear".
    /// </summary>
    private static string GetActualRarityIndicator(Item someItem) {
        if (!someItem.internalName.StartsWith("GEM_")) return $"{someItem.eRarity.ToString()} gear";
        return GemStuff.GemRarityMapping[someItem.eRarity];
    }

    /// <summary>
    /// Appends to the text already in el rather than replacing it, so the name must be set first.
    /// Nothing is added when socket one is missing or has an empty internal name, and a rarity that
    /// yields no value is logged and skipped. Common gems use the same gray as Fodder instead of
    /// Common's white.
    /// </summary>
    private static void PrepGemName(TMP_Text el, Item item) {
        if (string.IsNullOrEmpty(item.gem_sockets?.SOCKET_ONE?.internalName)) return;
        var foundRarity = item.gem_sockets?.SOCKET_ONE?.rarity.ToEnum<ERarity>();
        if (!foundRarity.HasValue) {
            Debug.Log($"Failed parse of {item.gem_sockets?.SOCKET_ONE.rarity}");
            return;
        }

        el.text +=
            $" {FormatTextWithColor($"({GemStuff.GemRarityMapping[foundRarity.Value]} {item.gem_sockets?.SOCKET_ONE.name})", foundRarity == ERarity.Common ? new Color(0.6981132f, 0.6981132f, 0.6981132f, 1f) : ItemRarityColors.GetRarityColor(foundRarity.Value))}";
    }

    /// <summary>
    /// Wraps text in a TextMeshPro rich-text color tag in RGBA hex, e.g. Color.white gives
    /// "&lt;color=#FFFFFFFF&gt;text&lt;/color&gt;".
    /// </summary>
    private static string FormatTextWithColor(string originalString, Color color) {
        return $"<color=#{ColorUtility.ToHtmlStringRGBA(color)}>{originalString}</color>";
    }

    public IEnumerator DelayedUpdateItemInfo(Item currentlyItem, Item equippedItem = null) {
        // Waits on the object's own activeSelf flag; hiding the panel through the canvas does not
        // stall this wait.
        yield return new WaitUntil(() => gameObject.activeSelf);
        ToggleSelectedItem(true);
        _currentlyItemName.text =
            FormatTextWithColor(PrepareItemName(currentlyItem), ItemRarityColors.GetRarityColor(currentlyItem));
        // The description key is the internal name after its first underscore, lowercased:
        // "GEM_RUBY_SMALL" gives "ruby_small"; a name with no underscore is used whole.
        _currentlyItemDescription.text = Tooltips.GetDescriptionOnly(
            currentlyItem.internalName.Split('_', 2)[^1].ToLower(), false);
        // A blank description hides its line so no empty row takes space.
        _currentlyItemDescription.gameObject.SetActive(!_currentlyItemDescription.text.IsNullOrWhitespace());
        // Runs after the name text is set because PrepGemName appends to it.
        PrepGemName(_currentlyItemName, currentlyItem);
        _currentlyItemStats.text = CheckItemStats(currentlyItem, true);
        _currentlyItemRarityType.text =
            FormatTextWithColor(GetActualRarityIndicator(currentlyItem), ItemRarityColors.GetRarityColor(currentlyItem));
        _currentlyItemRarityType.text += $" - {currentlyItem.eSlot.ToString().HumanizeString()}";
        UpdateClassInfo(currentlyItem, _currentlyItemClassReq);

        if (equippedItem != null) {
            ToggleEquipedItem(true);
            _equipedItemName.text = PrepareItemName(equippedItem)
                .AddColor(ItemRarityColors.GetRarityColor(equippedItem));
            PrepGemName(_equipedItemName, equippedItem);
            _equipedItemDescription.text =
                Tooltips.GetDescriptionOnly(equippedItem.internalName.Split('_', 2)[^1].ToLower(), false);
            _equipedItemDescription.gameObject.SetActive(!_equipedItemDescription.text.IsNullOrWhitespace());
            _equipedItemStats.text = CheckItemStats(equippedItem, true);
            _equipedItemRarityType.text =
                FormatTextWithColor(GetActualRarityIndicator(equippedItem), ItemRarityColors.GetRarityColor(equippedItem));
            _equipedItemRarityType.text += $" - {equippedItem.eSlot.ToString().HumanizeString()}";
            UpdateClassInfo(equippedItem, _equipedItemClassReq);
        } else
            ToggleEquipedItem(false);

        // Rebuilding here makes the layout fit the texts just written instead of waiting for the
        // next layout pass.
        ResetLayoutSize();
    }


    /// <summary>
    /// Only the first requirement is shown. It is compared case-insensitively with the type of the
    /// active raider's first class, or "none" if that class list is null or empty; a match colors
    /// it green, anything else red. With no requirements the line is hidden.
    /// </summary>
    private void UpdateClassInfo(Item item, TMP_Text classText) {
        var itemReqs = item.requirements;

        if (itemReqs is not null && itemReqs.Count > 0) {
            classText.gameObject.SetActive(true);
            var firstPrimary = GameManager.PlayerRaiders.ActiveRaider.raiderData.classes?.FirstOrDefault()?.type
                .ToLower() ?? "none";
            var reqClass = item.requirements[0].FirstToUpperRestLower();
            classText.text = "Req. Class: " + reqClass.AddColor(firstPrimary.Equals(reqClass.ToLower())
                ? Color.green
                : Color.red);
        } else
            classText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows only the worn item: the hovered-item block and both description and class lines are
    /// hidden first, then the equipped block is refilled. Unlike DelayedUpdateItemInfo it runs at
    /// once, appends no gem suffix to the name, and labels rarity as the enum name plus " gear" for
    /// every item.
    /// </summary>
    public void UpdateEquippedInfo(Item equippedItem) {
        ToggleSelectedItem(false);
        _currentlyItemClassReq.gameObject.SetActive(false);
        _currentlyItemDescription.gameObject.SetActive(false);
        _equipedItemClassReq.gameObject.SetActive(false);
        _equipedItemDescription.gameObject.SetActive(false);
        if (equippedItem != null) {
            ToggleEquipedItem(true);
            _equipedItemName.text = PrepareItemName(equippedItem)
                .AddColor(ItemRarityColors.GetRarityColor(equippedItem));
            _equipedItemDescription.text =
                Tooltips.GetDescriptionOnly(equippedItem.internalName.Split('_', 2)[^1].ToLower(), false);
            _equipedItemDescription.gameObject.SetActive(!_equipedItemDescription.text.IsNullOrWhitespace());
            _equipedItemStats.text = CheckItemStats(equippedItem, true);

            _equipedItemRarityType.text = FormatTextWithColor($"{equippedItem.eRarity} gear",
                ItemRarityColors.GetRarityColor(equippedItem));

            _equipedItemRarityType.text += $" - {equippedItem.eSlot.ToString().HumanizeString()}";
            UpdateClassInfo(equippedItem, _equipedItemClassReq);
        } else
            ToggleEquipedItem(false);

        ResetLayoutSize();
    }

    /// <summary>
    /// Builds one line per stat that the item raises or that its socketed gem boosts, in the order
    /// strength, intelligence, agility, wisdom, luck, charm. Without gem sockets the gem pair
    /// defaults to an empty stat name and 0, so no gem text appears.
    /// </summary>
    private static string CheckItemStats(Item item, bool totalStatNeeded = false) {
        var pString = "";
        var (theStat, value) = item.gem_sockets?.GetStatValuePairFromGem() ?? ("", 0);
        var totalStat = totalStatNeeded ? GetTotalStatResultForItem(item) : new Stats(0);
        // The gem bonus reads "(+value)" in the gem's rarity color, or in gray when the rarity
        // string is exactly "common".
        var valueText = item.gem_sockets?.SOCKET_ONE is not null
            ? FormatTextWithColor($"(+{value.ToString()})", item.gem_sockets.SOCKET_ONE.rarity.Equals("common") ? new Color(0.6981132f, 0.6981132f, 0.6981132f, 1f) : ItemRarityColors.GetRarityColor(item.gem_sockets.SOCKET_ONE.rarity))
            : "";

        // With strength 5, a Strength gem worth 2 and totals requested: "+5 Strength (+2) (Total:
        // 18)". If only the gem gives strength, the line starts "(+2) Strength".
        if (item.stats.strength > 0 || theStat.Equals("Strength")) {
            pString += item.stats.strength > 0
                ? $"+{item.stats.strength} Strength {(theStat.Equals("Strength") ? valueText : "")}"
                : $"{valueText} Strength";
            pString += totalStatNeeded ? $" (Total: {totalStat.strength})\n" : "\n";
        }

        if (item.stats.intelligence > 0 || theStat.Equals("Intelligence")) {
            pString += item.stats.intelligence > 0
                ? $"+{item.stats.intelligence} Intelligence {(theStat.Equals("Intelligence") ? valueText : "")}"
                : $"{valueText} Intelligence";
            pString += totalStatNeeded ? $" (Total: {totalStat.intelligence})\n" : "\n";
        }

        if (item.stats.agility > 0 || theStat.Equals("Agility")) {
            pString += item.stats.agility > 0
                ? $"+{item.stats.agility} Agility {(theStat.Equals("Agility") ? valueText : "")}"
                : $"{valueText} Agility";
            pString += totalStatNeeded ? $" (Total: {totalStat.agility})\n" : "\n";
        }

        if (item.stats.wisdom > 0 || theStat.Equals("Wisdom")) {
            pString += item.stats.wisdom > 0
                ? $"+{item.stats.wisdom} Wisdom {(theStat.Equals("Wisdom") ? valueText : "")}"
                : $"{valueText} Wisdom";
            pString += totalStatNeeded ? $" (Total: {totalStat.wisdom})\n" : "\n";
        }

        if (item.stats.luck > 0 || theStat.Equals("Luck")) {
            pString += item.stats.luck > 0
                ? $"+{item.stats.luck} Luck {(theStat.Equals("Luck") ? valueText : "")}"
                : $"{valueText} Luck";
            pString += totalStatNeeded ? $" (Total: {totalStat.luck})\n" : "\n";
        }

        if (item.stats.charm > 0 || theStat.Equals("Charm")) {
            pString += item.stats.charm > 0
                ? $"+{item.stats.charm} Charm {(theStat.Equals("Charm") ? valueText : "")}"
                : $"{valueText} Charm";
            pString += totalStatNeeded ? $" (Total: {totalStat.charm})\n" : "\n";
        }

        // Items with neither stats nor a gem bonus show their flavor text instead.
        if (pString != "") return pString;

        var words = item.flavor.Split(" ");
        var maxLengthBeforeReturn = 0;
        // Wraps flavor text about every 60 characters: a newline and a space go before a word
        // whenever the length divided by 60 has caught up with the count of breaks made. The
        // counter starts at 0, so the first word is already preceded by a newline; later breaks
        // come once the text reaches 60, 120 and so on.
        foreach (var currentWord in words) {
            if (pString.Length / 60 < maxLengthBeforeReturn)
                pString += $"{currentWord} ";
            else {
                pString += $"\n {currentWord} ";
                maxLengthBeforeReturn++;
            }
        }

        return pString;
    }

    /// <summary>
    /// Sums GetTotalStats of the active raider's items over nine slots, each only when its matching
    /// has-flag is set.
    /// </summary>
    public static Stats GetGearStatsForRaider() {
        var calculatedStat = new Stats(0);

        if (GameManager.PlayerRaiders.ActiveRaider.hasWeapon)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Main_Hand)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasDress)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Dress)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasKnickKnack)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.KnickKnack)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasNeck)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Neck)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasRing)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Finger)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasOffHand)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Off_Hand)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasHelmet)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Helmet)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasBoots)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Boots)?.GetTotalStats());

        if (GameManager.PlayerRaiders.ActiveRaider.hasBelt)
            calculatedStat.AddStatsAmount(
                GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Belt)?.GetTotalStats());
        return calculatedStat;
    }

    /// <summary>
    /// Sums the plain stats field of each flagged equipped item rather than GetTotalStats. With
    /// itemStats null the gear sum alone is returned. Otherwise the raider's base stats are added
    /// and only fields the item raises above zero are copied into a fresh Stats; the rest keep what
    /// a new Stats holds.
    /// </summary>
    public static Stats CheckTotalStat([CanBeNull] Stats itemStats) {
        var calculatedStat = new Stats();
        calculatedStat.ResetTo0();
        if (GameManager.PlayerRaiders.ActiveRaider.hasWeapon)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Main_Hand)
                .stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasDress)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Dress).stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasKnickKnack)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.KnickKnack)
                .stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasNeck)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Neck).stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasRing)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Finger).stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasOffHand)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Off_Hand)
                .stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasHelmet)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Helmet).stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasBoots)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Boots).stats);

        if (GameManager.PlayerRaiders.ActiveRaider.hasBelt)
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Belt).stats);

        var resultingStat = new Stats();

        if (itemStats != null) {
            calculatedStat.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.raiderData.stats);

            if (itemStats.strength > 0)
                resultingStat.strength = calculatedStat.strength;


            if (itemStats.intelligence > 0)
                resultingStat.intelligence = calculatedStat.intelligence;


            if (itemStats.charm > 0)
                resultingStat.charm = calculatedStat.charm;


            if (itemStats.luck > 0)
                resultingStat.luck = calculatedStat.luck;


            if (itemStats.agility > 0)
                resultingStat.agility = calculatedStat.agility;


            if (itemStats.wisdom > 0)
                resultingStat.wisdom = calculatedStat.wisdom;


            return resultingStat;
        }

        return calculatedStat;
    }


    /// <summary>
    /// Projects the raider's totals as if item were worn: all gear plus base stats, then, unless
    /// item is the one worn in its slot, the item's totals added and the worn item's subtracted.
    /// Strength example: gear 10 including a worn 4, base 5, candidate 7 gives 10 + 5 + 7 - 4 = 18.
    /// </summary>
    private static Stats GetTotalStatResultForItem(Item item) {
        var statChange = new Stats(0);
        statChange.AddStatsAmount(GetGearStatsForRaider());

        statChange.AddStatsAmount(GameManager.PlayerRaiders.ActiveRaider.raiderData.stats);

        var wornGear = GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(item.eSlot);
        if (item != wornGear) {
            statChange.AddStatsAmount(item.GetTotalStats());

            if (wornGear is not null) statChange.AddStatsAmount(wornGear.GetTotalStats().GetAsNegative());
        }

        return statChange;
    }

    /// <summary>
    /// Hides at once, unlike InvokeCloseWindow.
    /// </summary>
    public void MouseExitI() {
        CloseWindow();
    }

    /// <summary>
    /// CancelInvoke drops every pending Invoke on this component, including a queued close, open or
    /// the OnEnable rebuild, so entering the panel keeps it open.
    /// </summary>
    public void MouseEnterI() {
        CancelInvoke();
        OpenWindow();
    }

    /// <summary>
    /// The close is queued 0.1 seconds ahead, leaving time for MouseEnterI to cancel it.
    /// </summary>
    public void InvokeCloseWindow() {
        Invoke(nameof(CloseWindow), 0.1f);
    }

    public void InvokeOpenWindow() {
        Invoke(nameof(OpenWindow), 0.1f);
    }

    /// <summary>
    /// Only the canvas is disabled; the GameObject stays active, so coroutines and waits on
    /// activeSelf keep running.
    /// </summary>
    public void CloseWindow() {
        itemInfocanvas.enabled = false;
    }

    public void OpenWindow() {
        itemInfocanvas.enabled = true;
    }

    public void ResetLayoutSize() {
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemInfoRectTransform);
    }

    private void ToggleEquipedItem(bool enable) {
        _equipedItemTitle.gameObject.SetActive(enable);
        _equipedItemName.gameObject.SetActive(enable);
        _equipedItemStats.gameObject.SetActive(enable);
        _equipedItemRarityType.gameObject.SetActive(enable);
        _equipedItemDescription.gameObject.SetActive(enable);
        _equipedItemClassReq.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Leaves the description and class-requirement lines alone; those are set separately.
    /// </summary>
    private void ToggleSelectedItem(bool enable) {
        _currentlyItemTitle.gameObject.SetActive(enable);
        _currentlyItemName.gameObject.SetActive(enable);
        _currentlyItemStats.gameObject.SetActive(enable);
        _currentlyItemRarityType.gameObject.SetActive(enable);
    }
}
