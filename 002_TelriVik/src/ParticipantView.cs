/*
 * Provides a read-only view of one combat participant: stats, equipped items, effects, actions and
 * identity fields. Its helpers look up equipped items by slot, build sound file paths from gear
 * and action types, list ability and talent action types, and report whether an action is off
 * cooldown. Slot lookups compare the lowercased item slot with the slot's EnumToLowerString and
 * take the first match. When nothing matches or no items are listed, they fall back to the None
 * gear type's text.
 */
using System.Collections.Generic;
using TelriVik.Data;
using Extensions;
using Newtonsoft.Json;

public class ParticipantView
{
    public readonly string combatId, type, name;
    public readonly ActiveStats activeStats;
    public readonly List<Item> equippedItems;
    public readonly List<EffectView> effects;
    public readonly List<CombatAction> actions;
    public readonly bool isNPC;
    public readonly int tokenId, level;
    public readonly string lineage;
    public readonly Avatar avatar;

    public readonly List<string> classes;
    public readonly string subType;
    public readonly string imageId;
    public readonly string secret;
    public readonly string summonerId;

    public bool HasSlotEquipped(ESlot slotType)
    {
        if (equippedItems == null)
        {
            return false;
        }

        foreach (Item item in equippedItems)
        {
            if (item.slot.ToLower() == slotType.EnumToLowerString())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the gearType of the first item in the slot, using the same scan as HasSlotEquipped.
    /// </summary>
    public string GetEquippedSlotGearType(ESlot slot)
    {
        if (equippedItems == null)
        {
            return Enums.EGearType.None.EnumToLowerString();
        }

        foreach (Item item in equippedItems)
        {
            if (item.slot.ToLower() == slot.EnumToLowerString())
            {
                return item.gearType;
            }
        }

        return Enums.EGearType.None.EnumToLowerString();
    }
    /// <summary>
    /// Uses the same scan again but returns the item's internalName. The fallback is still the None
    /// gear type's text, not an item name.
    /// </summary>
    public string GetEquippedItemInSlotInternalName(ESlot slot)
    {
        if (equippedItems == null)
        {
            return Enums.EGearType.None.EnumToLowerString();
        }

        foreach (Item item in equippedItems)
        {
            if (item.slot.ToLower() == slot.EnumToLowerString())
            {
                return item.internalName;
            }
        }

        return Enums.EGearType.None.EnumToLowerString();
    }
    /// <summary>
    /// Raiders get a sound based on their main-hand gear type. For example, gearType "sword" gives
    /// RAIDER_ATTACK_SWORD.mp3 in the battle sounds folder under AssetBucket.
    /// </summary>
    public string GetAttackSound()
    {
        if (type == "raider")
        {
            string gearType = GetEquippedSlotGearType(ESlot.Main_Hand);
            if (gearType != "none")
            {
                return TelriVik.GameConstants.AssetsConstants.AssetBucket + "battle/sounds/RAIDER_ATTACK_" + gearType.ToUpper() + ".mp3";
            }
        }
        else if (actions[0].type != "attack")
        {
            // Non-raiders use their first action: any type other than "attack" picks MOB_ATTACK_
            // plus that type, uppercased. actions must therefore hold at least one entry.
            return TelriVik.GameConstants.AssetsConstants.AssetBucket + "battle/sounds/MOB_ATTACK_" + actions[0].type.ToUpper() + ".mp3";
        }

        // Reached by raiders with no main-hand gear and by non-raiders whose first action is
        // "attack". NPCs get swing2.wav; everyone else gets swing.wav.
        return isNPC
            ? TelriVik.GameConstants.AssetsConstants.AssetBucket + "battle/sounds/swing2.wav"
            : TelriVik.GameConstants.AssetsConstants.AssetBucket + "battle/sounds/swing.wav";
    }

    /// <summary>
    /// Keeps each action type that is a name defined in ECombatActionAbility, matched
    /// case-sensitively. Duplicates are kept here and dropped later by GetAbilitiesSounds.
    /// </summary>
    public string[] GetAllUniqueAbilities()
    {
        List<string> abilitiesType = new List<string>();
        foreach (var action in actions)
        {
            if (System.Enum.IsDefined(typeof(Enums.ECombatActionAbility), action.type))
            {
                abilitiesType.Add(action.type);
            }
        }

        return abilitiesType.ToArray();
    }

    public List<string> GetAllUniqueTalents()
    {
        List<string> talentsType = new List<string>();
        foreach (var action in actions)
        {
            // The Length check keeps Substring(0, 15) in range. For example, "ability_talent_x"
            // has 16 characters and passes, and each talent type is added only once.
            if (action.type.Length > 14 && (action.type.Substring(0, 15) == "ability_talent_") && !talentsType.Contains(action.type))
            {
                talentsType.Add(action.type);
            }
        }

        return talentsType;
    }

    public Dictionary<string, string> GetAbilitiesSounds()
    {
        string[] abilitiesType = GetAllUniqueAbilities();
        List<string> talentsType = GetAllUniqueTalents();
        Dictionary<string, string> soundsPath = new Dictionary<string, string>();
        foreach (string ability in abilitiesType)
        {
            // Abilities are added first, so a type that is also a talent keeps its ability path in
            // the abilities sound folder. Talents use the battle sound folder, and each file name
            // is the uppercased type.
            if (!soundsPath.ContainsKey(ability))
            {
                soundsPath.Add(ability, "https://storage.example/game-assets/abilities/sounds/ABILITY_" + ability.ToUpper() + ".mp3");
            }
        }

        foreach (string talent in talentsType)
        {
            if (!soundsPath.ContainsKey(talent))
            {
                soundsPath.Add(talent, "https://storage.example/game-assets/battle/sounds/" + talent.ToUpper() + ".mp3");
            }
        }

        return soundsPath;
    }

    /// <summary>
    /// Returns true when the action is ready (cooldownRemaining at or below
    /// zero), and false when it is cooling down or not found.
    /// </summary>
    public bool IsActionReady(string key)
    {
        for (int i = 0; i < actions.Count; i++)
        {
            // The first action with this type decides the result.
            if (actions[i].type == key)
            {
                return actions[i].cooldownRemaining > 0 ? false : true;
            }
        }

        return false;
    }

    #region INTERNAL USE

    override public string ToString()
    {
        var obj = "combatId : " + combatId +
        "\n type : " + type +
        "\n name : " + name +
        "\n activeStats : " + activeStats +
        "\n equippedItems : " + equippedItems +
        "\n effects : " + effects +
        "\n actions : " + actions +
        "\n isNPC : " + isNPC +
        "\n secret : " + secret +
        "\n tokenId : " + tokenId +
        "\n level : " + level +
        "\n lineage : " + lineage +
        "\n avatar : " + avatar +
        "\n subType : " + subType +
        "\n imageId : " + imageId;

        return obj;
    }
    #endregion
}
