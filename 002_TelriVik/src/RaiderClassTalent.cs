/*
 * Holds one talent's serialized state (id, tier, cost, rank and the released and unlocked flags)
 * and turns an uppercase, underscore-separated talent id into a display name. ActualName first
 * looks the id up in a fixed table of names that need apostrophes or particular spelling, and
 * otherwise falls back to culture title-casing with underscores replaced by spaces.
 */
using System;
using System.Globalization;
using UnityEngine.Serialization;

/// <summary>
/// Model Class for a talent, contains a number of properties
/// </summary>
[System.Serializable]
public class RaiderClassTalent
{
    public string id;
    public TalentType type;
    public int tier;
    public int cost;
    public int rank;
    public bool released;
    public bool unlocked;

    /// <summary>
    /// Main is the first member, so a talent whose type is never assigned in serialized data reads
    /// as Main, not None; only the constructor defaults to None.
    /// </summary>
    public enum TalentType
    {
        Main,
        Sub,
        None
    }
    
    /// <summary>
    /// The defaults of cost 1 and rank 0 describe a talent that costs one point and has not been
    /// ranked up.
    /// </summary>
    public RaiderClassTalent(string talentId = "No Name", int talentTier = 0, TalentType talentType = TalentType.None, int talentCost = 1, int talentRank = 0, bool isReleased = false, bool isUnlocked = false)
    {
        id = talentId;
        tier = talentTier;
        type = talentType;
        cost = talentCost;
        rank = talentRank;
        released = isReleased;
        unlocked = isUnlocked;
    }

    /// <summary>
    /// Talent IDs in game are uppercase strings with '_' instead of spaces. This function converts them to titlecase (ie capital letters at start of words) with spaces
    /// </summary>
    /// <param name="talentType"></param>
    /// <returns></returns>
    public static string ActualName(string talentType)
    {
        switch (talentType)
        {
            case "NATURES_SALVE":
                return "Nature's Salve";
            case "JUST_A_SCRATCH":
                return "Just a Scratch";
            case "MOONS_BLESSING":
                return "Moon's Blessing";
            case "CHAINMASTERS_GRUDGE":
                return "Chainmaster's Grudge";
            case "ROCK_AND_A_HARD_PLACE":
                return "Rock and a Hard Place";
            case "BREAK_OF_DAWN":
                return "Break of Dawn";
            case "EDGE_OF_TWILIGHT":
                return "Edge of Twilight";
            case "FURYS_RISING":
                return "Fury's Rising";
            case "WILLOWS_EMBRACE":
                return "Willow's Embrace";
            case "BIRD_OF_PREY":
                return "Bird of Prey";
            case "ADVENTURERS_INSIGHT":
                return "Adventurer's Insight";
            case "SIGIL_OF_VALOR":
                return "Sigil of Valor";
            case "BOON_OF_TITANS":
                return "Boon of Titans";
            case "BALANEAS_GIFT":
                return "Balaneas' Gift";
            case "WILL_OF_EOS":
                return "Will of Eos";
            case "VOICES_IN_THE_FOG":
                return "Voices in the Fog";
            case "THROUGH_THE_VEIL":
                return "Through the Veil";
            case "VISIONS_OF_THE_HERO":
                return "Visions of the Hero";
            case "DROWN_IN_DARKNESS":
                return "Drown in Darkness";
            default:
                // This fallback lowercases, then title-cases with the device's current culture, so
                // its output can vary by locale, unlike RaiderClassData's fixed en-US TextInfo.
                // For example, "FROST" gives "Frost". A null id also lands here and throws at
                // ToLower.
                return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(talentType.ToLower()).Replace("_", " ");
        }
    }
}
