/*
 * Holds one static lookup from four rarity values to the word used for gems of that rarity.
 */
using System.Collections.Generic;

internal static class GemStuff
{
    public static readonly Dictionary<ERarity, string> GemRarityMapping = new()
    {
        [ERarity.Common] = "Rough",
        [ERarity.Uncommon] = "Cut",
        [ERarity.Rare] = "Pristine",
        [ERarity.Epic] = "Enchanted"
    };
}
