/*
 * Turns an ability key string into display data: a readable name, a trait group, a description
 * ending in its cooldown line, and an energy cost. The four getters switch over the same nine keys
 * and do not depend on each other. A new ability key therefore has to be added to every switch, or
 * the getters that lack it return their default. The equipped flag is stored alongside the key and
 * counted elsewhere to find how many abilities a raider has equipped.
 */
using System;
using TelriVik.Data;
using Enums;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Abilities
{
    /// <summary>
    /// Lower-case, underscore-separated key that each switch matches exactly, so "Brace" or "brace
    /// " falls through to the default.
    /// </summary>
    public string ability;
    /// <summary>
    /// Counted by LoadedRaider.GetNumAbilitiesEquipped.
    /// </summary>
    public bool equipped;

    public string GetName()
    {
        switch (ability)
        {

            case "battle_cry":
                return "Battle Cry";
            case "brace":
                return "Brace";
            case "counterattack":
                return "Counterattack";
            case "imbue_weapon":
                return "Imbue Weapon";
            case "magic_armor":
                return "Magic Armor";
            case "magic_missiles":
                return "Magic Missiles";
            case "sharp_eyes":
                return "Sharp Eyes";
            case "sneak":
                return "Sneak";
            case "sure_strike":
                return "Sure Strike";
            default:
                // Unknown keys, including null, give an empty name rather than an exception.
                return "";
        }
    }

    /// <summary>
    /// The nine keys split evenly into three groups: utility has battle_cry, imbue_weapon and
    /// sharp_eyes; defensive has brace, magic_armor and sneak; offensive has counterattack,
    /// magic_missiles and sure_strike.
    /// </summary>
    public string GetTrait()
    {
        switch (ability)
        {

            case "battle_cry":
                return "utility";
            case "brace":
                return "defensive";
            case "counterattack":
                return "offensive";
            case "imbue_weapon":
                return "utility";
            case "magic_armor":
                return "defensive";
            case "magic_missiles":
                return "offensive";
            case "sharp_eyes":
                return "utility";
            case "sneak":
                return "defensive";
            case "sure_strike":
                return "offensive";
            default:
                return "";
        }
    }

    /// <summary>
    /// Each text puts its cooldown after a newline, so a label shows it on a separate line.
    /// </summary>
    public string GetDescription()
    {
        switch (ability)
        {
            case "battle_cry":
                return "An ancestral battle cry meant to intimidate, shouting out in battle will turn the tides of war by lowering enemy damage resistance for three turns.\nCooldown: 4 Turns";
            case "brace":
                return "Years of being battered ceaselessly has prepared you for impact. Brace yourself to take 40% less damage for up to two turns. Getting hit while active restores 20 energy points and removes the buff.\nCooldown: 3 Turns";
            case "counterattack":
                return "Watch your enemy's every move in preparation for their attack to hit, and counter at the last second, resisting for 25% and striking back for 25%.\nCooldown: 3 Turns";
            case "imbue_weapon":
                return "Endow your weapon with magical abilities that increase the target's basic attack by 45% for the next 3 turns.\nCooldown: 3 Turns";
            case "magic_armor":
                return "Imbue your gear with magical energy for armor power equal to 20% of your maximum HP. This armor decays over time, losing 30% of the initial armor gained per turn.\nCooldown: 5 Turns";
            case "magic_missiles":
                return "Channel a deep, explosive magic for three hits, each with subsequently decreasing hit rate and increasing in damage from 50% on first hit to 75% on final hit.\nCooldown: 4 Turns";
            case "sharp_eyes":
                return "Overcome your prey with the eye of the predator, increasing hit chance by 15% and crit damage by 30% for the next two crits.\nCooldown: 4 Turns";
            case "sneak":
                return "Slinking in the shadows increases evade and crit rate by 20% until you are hit. With each passing turn, decrease evade by 5% and increase crit rate by 5% until hit.\nCooldown: 4 Turns";
            case "sure_strike":
                return "Garner all focus for a guaranteed hit on target with 125% damage.\nCooldown: 4 Turns";
            default:
                return "";
        }
    }

    /// <summary>
    /// The cost comes back as text, so a caller doing arithmetic has to parse it, for example "25"
    /// for magic_missiles.
    /// </summary>
    public string GetEnergyNeeded()
    {
        switch (ability)
        {

            case "battle_cry":
                return "15";
            case "brace":
                return "15";
            case "counterattack":
                return "25";
            case "imbue_weapon":
                return "15";
            case "magic_armor":
                return "30";
            case "magic_missiles":
                return "25";
            case "sharp_eyes":
                return "15";
            case "sneak":
                return "20";
            case "sure_strike":
                return "30";
            default:
                // The fallback here is "0" rather than the empty string the other getters use, so
                // an unknown key still parses as a number.
                return "0";
        }
    }
}
