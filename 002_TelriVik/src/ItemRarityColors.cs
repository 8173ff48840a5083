/*
 * Maps item rarities to display colors for item and gem text; each of the three lookups returns
 * white when the rarity has no entry.
 */
using System.Collections.Generic;
using TelriVik.Data;
using Extensions;
using UnityEngine;

public static class ItemRarityColors {

    /// <summary>
    /// Public and mutable, so a change here affects every lookup below and each caller that reads
    /// colors through them.
    /// </summary>
    public static Dictionary<ERarity, Color> itemRarityColors = new() {
        { ERarity.Fodder, new Color(0.6981132f, 0.6981132f, 0.6981132f, 1f) },
        { ERarity.Common, Color.white },
        { ERarity.Uncommon, new Color(0.1750146f, 1f, 0.08018869f, 1f) }, // Green
        { ERarity.Rare, new Color(0.05098039f, 0.2882353f, 1f, 1f) }, // Blue
        { ERarity.Epic, new Color(1f, 0f, 0.8534627f, 1f) }, // Purple
        { ERarity.Legendary, new Color(1f, 0.9831489f, 0f, 1f) }, // Gold
        { ERarity.Mythic, new Color(0f, 0.79296875f, 1f, 1f) }, // Cyan
        { ERarity.Limited, new Color(0.608263f, 0f, 1f, 1f) }, // Red/Violet
        { ERarity.Placeholder, Color.gray }
    };

    public static Color GetRarityColor(Item currentItem) {
        return itemRarityColors.ContainsKey(currentItem.eRarity) ? itemRarityColors[currentItem.eRarity] : Color.white;
    }

    public static Color GetRarityColor(ERarity eRarity) {
        return itemRarityColors.ContainsKey(eRarity) ? itemRarityColors[eRarity] : Color.white;
    }

    /// <summary>
    /// The string is converted with ToEnum and then looked up the same way as the enum overload.
    /// </summary>
    public static Color GetRarityColor(string rarity) {
        return itemRarityColors.ContainsKey(rarity.ToEnum<ERarity>())
            ? itemRarityColors[rarity.ToEnum<ERarity>()]
            : Color.white;
    }
}
