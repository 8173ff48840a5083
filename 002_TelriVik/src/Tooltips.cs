/*
 * Holds a fixed, in-memory table of display text for abilities, their upgrades, status effects,
 * runes, items, potions, the defend action and gem set bonuses, and hands pieces of it out as
 * strings. Each entry is keyed by a lowercase snake_case identifier. The table is built once, when
 * the type is first used, and is only read after that: nothing in the class adds, removes or edits
 * entries. Each static lookup method takes a key, looks it up in that one shared dictionary, and
 * returns either a composed block of text, a single field, or an empty string when the key is
 * missing. Only GetTalentName lowercases its key first; the other lookups compare the key exactly
 * as passed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps no instance state: the table and all five lookup methods are static, so callers use the
/// type name directly and no object is needed. Keys fall into a few families: long
/// ability_talent_&lt;class&gt;_&lt;tree&gt;_&lt;ability&gt; keys, short ability keys, upgrade keys
/// named after the upgrade alone (such as haymaker or shatter), status_ keys, rune_ keys, item keys
/// such as cragged_buckle, potion keys, defend, and triple gem keys such as onyx_onyx_onyx. Many
/// abilities appear under both a long and a short key as separate objects, so editing one copy
/// leaves the other unchanged; fury, grit and moya_plant already differ between their two keys.
/// </summary>
public class Tooltips
{
    /// <summary>
    /// Record of the text pieces for one entry. It is nested with no access modifier, which makes
    /// it private to Tooltips, so no caller ever receives a TooltipInfo; the public methods return
    /// strings taken from it instead. Any property an entry's initializer leaves out keeps the
    /// default value for string, which is null. That null is exactly what the single-field lookups
    /// hand back for such an entry, while GetDescription turns it into nothing inside its
    /// concatenation.
    /// </summary>
    class TooltipInfo
    {
        /// <summary>
        /// Display title of the entry. GetTalentName returns it unchanged, and GetDescription puts
        /// it first, ahead of the body and the extra info. Upgrade entries carry the base ability
        /// name, a dash and the upgrade name, for example "Howl - Bellow" under key bellow, while
        /// base entries hold only the ability name, for example "Howl" under both howl and
        /// ability_talent_barbarian_warlord_howl. Apostrophes are written as \' in the literals,
        /// which in C# is just an ordinary apostrophe character.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Main body text. It may contain its own \n line breaks, and every lookup returns these
        /// unchanged; none of them wrap or trim the text. The status_ entries and the triple gem
        /// set entries set no Description, so GetDescriptionOnly returns null for them, and in
        /// GetDescription that section comes out empty between the separators.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Short line of rule numbers, such as target, resource cost or gain, cooldown, duration,
        /// or the word Passive. Only GetDescription reads it, and there it forms the last section.
        /// Entries without it include the statuses, runes, items, potions, defend and set bonuses.
        /// For those entries the string GetDescription returns ends with its second "\n\n"
        /// separator and nothing after it.
        /// </summary>
        public string AdditionalInfo { get; set; }
        /// <summary>
        /// Text for the positive effect the entry places, read only through
        /// GetBuffEffectDescription. Entries for plain damage or utility abilities, such as
        /// magic_missiles, sure_strike or hushwinds, leave it unset. For those keys that method
        /// returns null even though the key exists, which is different from the empty string it
        /// returns for an unknown key.
        /// </summary>
        public string BuffEffect { get; set; }
        /// <summary>
        /// Text for the negative effect placed on the target, read only through
        /// GetDebuffEffectDescription. Some entries fill both this and BuffEffect, for example
        /// howl, provoke or drain_essence, so the two effects can be looked up separately. Others,
        /// such as status_bleed or status_stun, fill only this one. An entry that leaves it unset
        /// gives null on a hit.
        /// </summary>
        public string DebuffEffect { get; set; }

        /// <summary>
        /// Overrides the default, which would return the type name, so that printing or
        /// concatenating a TooltipInfo object directly produces no text at all. The public methods
        /// never format the object itself; they always build their strings from its properties.
        /// </summary>
        public override string ToString() {
            return "";
        }
    }
        
    /// <summary>
    /// The single lookup table shared by every method. The collection initializer calls Add once
    /// per entry while the type is being initialized, and Add throws on a key that is already
    /// present. Every key must therefore be distinct, or static initialization fails and each later
    /// use of Tooltips throws TypeInitializationException. The dictionary uses the default string
    /// comparer, which is ordinal and case-sensitive, so "brace" matches but "Brace" does not.
    /// readonly only stops the field from being reassigned; the dictionary itself stays mutable,
    /// though no code here changes it.
    /// </summary>
    static readonly Dictionary<string, TooltipInfo> TooltipInfos = new Dictionary<string, TooltipInfo>(){
        {"battle_cry", new TooltipInfo(){
            Name = "Battle Cry",
            Description = "Lower enemy damage resistance for 3 Turns",
            AdditionalInfo = "Cost: 15 Energy - Cooldown: 4 Turns",
            BuffEffect = "Defense increased by 30%.", 
            DebuffEffect = "Lower damage resistance by 30%."
        }},
        {"brace", new TooltipInfo(){
            Name = "Brace",
            Description = "Take 60% less damage and cannot receive critical hits for up to two Turns\nIf hit while active, Energy is restored and brace is removed.",
            AdditionalInfo = "Cost: 15 Energy - Cooldown: 3 Turns",
            BuffEffect = "Take 60% less damage and cannot receive critical hits.\nIf hit while active, 20 Energy is restored and brace is removed.", 
        }},
        {"counterattack", new TooltipInfo(){
            Name = "Counterattack",
            Description = "Resist your opponent's next hit by 25%\nand strike back for a guaranteed 25%.",
            AdditionalInfo = "Cost: 25 Energy - Cooldown: 3 Turns",
            BuffEffect = "Resist an opponent's next hit by 25%\nand strike back for a guaranteed 25%.", 
        }},
        {"imbue_weapon", new TooltipInfo(){
            Name = "Imbue Weapon",
            Description = "Increase damage by 45% for 3 Turns",
            AdditionalInfo = "Cost: 15 Energy - Cooldown: 3 Turns",
            BuffEffect = "Increase damage by 45%."
        }},
        {"magic_armor", new TooltipInfo(){
            Name = "Magic Armor",
            Description = "Gain armor equal to 20% of your maximum HP. This armor decays over time, \nlosing 30% of initial armor gained per turn.",
            AdditionalInfo = "Cost: 30 Energy - Cooldown: 5 Turns",
            BuffEffect = "Gain armor equal to 20% of maximum HP. This armor decays over time,\nlosing 30% of initial armor gained per turn.", 
        }},
        {"magic_missiles", new TooltipInfo(){
            Name = "Magic Missiles",
            Description = "Cast 3 missiles with subsequent decreasing hit rate and increasing\ndamage: 50% - 60% - 75% damage.",
            AdditionalInfo = "Cost: 25 Energy - Cooldown: 4 Turns",
        }},
        {"sharp_eyes", new TooltipInfo(){
            Name = "Sharp Eyes",
            Description = "Increase hit chance by 15% and crit damage by 30% for the next two crits.",
            AdditionalInfo = "Cost: 15 Energy - Cooldown: 4 Turns",
            BuffEffect = "Increase Hit chance by 15% and crit damage by 30% for the next crits.", 
        }},
        {"sneak", new TooltipInfo(){
            Name = "Sneak",
            Description = "Increase parry and crit rate by 20%.\nEach turn, decrease parry by 5%, and\nincrease crit rate by 5% until hit.",
            AdditionalInfo = "Cost: 20 Energy - Cooldown: 4 Turns",
            BuffEffect = "Increase parry and crit rate by 20%.\nEach turn, decrease parry by 5%, and increase crit rate by 5% until hit.", 
        }},
        {"sure_strike", new TooltipInfo(){
            Name = "Sure Strike",
            Description = "Guaranteed hit on target for 125% damage even if the target \nis using sneak\nand reduce their next Energy gain by 5.",
            AdditionalInfo = "Cost: 30 Energy - Cooldown: 4 Turns",
        }},
        {"ability_talent_barbarian_berserker_reckless_attack", new TooltipInfo(){
            Name = "Reckless Attack",
            Description = "Expend 3% of your life total to deal 175% damage to the target.",
            AdditionalInfo = "Target: Enemy - Cost: 3% of life total - Cooldown: 3 Turns"
        }},
        {"reckless_attack", new TooltipInfo(){
            Name = "Reckless Attack",
            Description = "Expend 3% of your life total to deal 175% damage to the target.",
            AdditionalInfo = "Target: Enemy - Cost: 3% of life total - Cooldown: 3 Turns"
        }},
        {"ability_talent_barbarian_berserker_slayer", new TooltipInfo(){
            Name = "Slayer",
            Description = "Deal 180% damage. If the target is low on health, increase the damage:\n- Below 25% HP, deal 215% damage\n- Below 10% HP, deal 250% damage",
            AdditionalInfo = "Target: Enemy - Cost: 20 Rage - Cooldown: 5 Turns"
        }},
        {"slayer", new TooltipInfo(){
            Name = "Slayer",
            Description = "Deal 180% damage. If the target is low on health, increase the damage:\n- Below 25% HP, deal 215% damage\n- Below 10% HP, deal 250% damage",
            AdditionalInfo = "Target: Enemy - Cost: 20 Rage - Cooldown: 5 Turns"
        }},
        {"ability_talent_barbarian_berserker_bloodthirst", new TooltipInfo(){
            Name = "Bloodthirst",
            Description = "Deal 100% damage. Gain a 33% lifesteal for this attack and the next 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 15 Rage - Cooldown: 6 Turns",
            BuffEffect = "Take 33% of damage dealt back as health."
        }},
        {"haymaker", new TooltipInfo(){
            Name = "Reckless Attack - Haymaker",
            Description = "Expend 3% of your life total to deal 250% damage and stun on target.",
            AdditionalInfo = "Target: Enemy - Cost: 3% of life total - Cooldown: 5 Turns"
        }},
        {"cleave", new TooltipInfo(){
            Name = "Reckless Attack - Cleave",
            Description = "Expend 3% of your life total to deal 175% damage and inflict bleed on target.",
            AdditionalInfo = "Target: Enemy - Cost: 3% of life total - Cooldown: 2 Turns"
        }},
        {"blood_drinker", new TooltipInfo(){
            Name = "Slayer - Blood Drinker",
            Description = "Deal 180% damage. If the target is low on health, increase the damage:\n- Below 25% HP, deal 215% damage\n- Below 10% HP, deal 250% damage\nIf the target is defeated, restore 10% of your HP.",
            AdditionalInfo = "Target: Enemy - Cost: 20 Rage - Cooldown: 5 Turns"
        }},
        {"slaughter", new TooltipInfo(){
            Name = "Slayer - Slaughter",
            Description = "Deal 180% damage. If the target is low on health, increase the damage:\n- Below 25% HP, deal 215% damage\n- Below 10% HP, deal 250% damage",
            AdditionalInfo = "Target: Enemy - Cost: 15 Rage - Cooldown: 4 Turns"
        }},
        {"wild_swing", new TooltipInfo(){
            Name = "Bloodthirst - Wild Swing",
            Description = "Deal 130% damage. Gain a 33% lifesteal for this attack and the next 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 15 Rage - Cooldown: 6 Turns",
            BuffEffect = "Take 33% of damage dealt back as health."
        }},
        {"insatiable", new TooltipInfo(){
            Name = "Bloodthirst - Insatiable",
            Description = "Deal 100% damage. Gain a 70% lifesteal for this attack and the next 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 15 Rage - Cooldown: 6 Turns",
            BuffEffect = "Take 70% of damage dealt back as health."
        }},
        {"ability_talent_barbarian_warlord_howl", new TooltipInfo(){
            Name = "Howl",
            Description = "Lower enemy hit chance by 35%. Lower physical damage of all enemies by 10%.\nIncrease physical damage of user and allies by 10%.",
            AdditionalInfo = "Duration: 3 Turns - Target: Self, Allies, and Enemy - Cost: 20 Rage - Cooldown: 4 Turns",
            BuffEffect = "Increase physical damage by 10%.",
            DebuffEffect = "Decrease hit chance by 35% and damage by 10%."
        }},
        {"howl", new TooltipInfo(){
            Name = "Howl",
            Description = "Lower enemy hit chance by 35%. Lower physical damage of all enemies by 10%.\nIncrease physical damage of user and allies by 10%.",
            AdditionalInfo = "Duration: 3 Turns - Target: Self, Allies, and Enemy - Cost: 20 Rage - Cooldown: 4 Turns",
            BuffEffect = "Increase physical damage by 10%.",
            DebuffEffect = "Decrease hit chance by 35% and damage by 10%."
        }},
        {"ability_talent_barbarian_warlord_fury", new TooltipInfo(){
            Name = "Fury",
            Description = "Start adventures with 15 Rage.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "Start adventures with 15 Rage."
        }},
        {"fury", new TooltipInfo(){
            Name = "Fury",
            Description = "Start adventures with 15 Rage.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "Gain 2 Rage at the beginning of each turn."
        }},
        {"ability_talent_barbarian_warlord_shieldbreaker", new TooltipInfo(){
            Name = "Shieldbreaker",
            Description = "Deal 100% damage; if target is shielded, destroy the shield and deal 130% damage instead.",
            AdditionalInfo = "Target: Enemy - Cost: 15 Rage - Cooldown: 8 Turns",
            BuffEffect = "Start adventures with 15 Rage."
        }},
        {"echo", new TooltipInfo(){
            Name = "Howl - Echo",
            Description = "Lower enemy hit chance by 35%. Lower physical damage of all enemies by 10%.\nIncrease physical damage of user and allies by 10%.",
            AdditionalInfo = "Duration: 4 Turns - Target: Self, Allies, and Enemy - Cost: 20 Rage - Cooldown: 4 Turns",
            BuffEffect = "Increase physical damage by 10%.",
            DebuffEffect = "Decrease hit chance by 35% and damage by 10%."
        }},
        {"bellow", new TooltipInfo(){
            Name = "Howl - Bellow",
            Description = "Lower enemy hit chance by 40%. Lower physical damage of all enemies by 15%.\nIncrease physical damage of user and allies by 15%.",
            AdditionalInfo = "Duration: 3 Turns - Target: Self, Allies, and Enemy - Cost: 15 Rage - Cooldown: 4 Turns",
            BuffEffect = "Increase physical damage by 15%.",
            DebuffEffect = "Decrease hit chance by 40% and damage by 15%."
        }},
        {"rampage", new TooltipInfo(){
            Name = "Fury - Rampage",
            Description = "Gain 2 Rage at the beginning of each turn.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "Gain 2 Rage at the beginning of each turn."
        }},
        {"burning_anger", new TooltipInfo(){
            Name = "Fury - Burning Anger",
            Description = "Start adventures with 25 Rage.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "Start adventures with 25 Rage."
        }},
        {"pieced_together", new TooltipInfo(){
            Name = "Shieldbreaker - Pieced Together",
            Description = "Deal 100% damage; if target is shielded, destroy the shield and deal 130% damage instead.\nGain 10% of the broken shield as your own.",
            AdditionalInfo = "Target: Enemy - Cost: 15 Rage - Cooldown: 9 Turns"
        }},
        {"shatter", new TooltipInfo(){
            Name = "Shieldbreaker - Shatter",
            Description = "Deal 100% damage; if target is shielded, destroy the shield and deal 130% damage instead.",
            AdditionalInfo = "Target: Enemy - Cost: 12 Rage - Cooldown: 7 Turns"
        }},
        {"ability_talent_barbarian_juggernaut_feel_no_pain", new TooltipInfo(){
            Name = "Feel No Pain",
            Description = "While below 30% HP, have a 60% chance to ignore 25% of all damage.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "While below 30% HP, have a 60% chance to ignore 25% of all damage."
        }},
        {"feel_no_pain", new TooltipInfo(){
            Name = "Feel No Pain",
            Description = "While below 30% HP, have a 60% chance to ignore 25% of all damage.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "While below 30% HP, have a 60% chance to ignore 25% of all damage."
        }},
        {"ability_talent_barbarian_juggernaut_calloused_hide", new TooltipInfo(){
            Name = "Calloused Hide",
            Description = "Gain a shield worth 10% of total Strength and Agility and 10% of all damage taken (max. 40% total HP).",
            AdditionalInfo = "Target: Self - Cost: 18 Rage - Cooldown: 8 Turns",
            BuffEffect = "Shield is worth 10% of total Strength and Agility and 10% of all damage taken with a maximum of 40% of total HP."
        }},
        {"ability_talent_barbarian_juggernaut_grodan_conditioning", new TooltipInfo(){
            Name = "Gro\'dan Conditioning",
            Description = "Enter a defensive stance, channeling for 2 turns. Reduce all damage by 75% while channeling and\ndeal all damage that would have been dealt back to the chosen opponent at the end of the channel.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Rage - Cooldown: 6 Turns",
            BuffEffect = "Reduce all damage by 75% while channeling."
        }},
        {"just_a_scratch", new TooltipInfo(){
            Name = "Feel No Pain - Just a Scratch",
            Description = "While below 45% HP, have a 60% chance to ignore 25% of all damage.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "While below 45% HP, have a 60% chance to ignore 25% of all damage."
        }},
        {"menace", new TooltipInfo(){
            Name = "Feel No Pain - Menace",
            Description = "While below 30% HP, have a 60% chance to ignore 25% of all damage and\nincrease parry chance by 20%.",
            AdditionalInfo = "Target: Self - Passive",
            BuffEffect = "While below 30% HP, have a 60% chance to ignore 25% of all damage and increase parry chance by 20%."
        }},
        {"war_scars", new TooltipInfo(){
            Name = "Calloused Hide - War Scars",
            Description = "Gain a shield worth 10% of total Strength and Agility and 10% of all damage taken (max. 60% total HP).",
            AdditionalInfo = "Target: Self - Cost: 18 Rage - Cooldown: 8 Turns",
            BuffEffect = "Shield is worth 10% of total Strength and Agility and 10% of all damage taken with a maximum of 60% of total HP."
        }},
        {"battle_ready", new TooltipInfo(){
            Name = "Calloused Hide - Battle Ready",
            Description = "Gain a shield worth 12.5% of total Strength and Agility and 15% of all damage taken (max. 40% total HP).",
            AdditionalInfo = "Target: Self - Cost: 18 Rage - Cooldown: 8 Turns",
            BuffEffect = "Shield is worth 12.5% of total Strength and Agility and 15% of all damage taken with a maximum of 40% of total HP."
        }},
        {"thick_skin", new TooltipInfo(){
            Name = "Gro\'dan Conditioning - Thick Skin",
            Description = "Enter a defensive stance, channeling for 2 turns. Reduce all damage by 90% while channeling and\ndeal all damagethat would have been dealt back to the chosen opponent at the end of the channel.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Rage - Cooldown: 6 Turns",
            BuffEffect = "Reduce all damage by 90% while channeling."
        }},
        {"endured_pain", new TooltipInfo(){
            Name = "Gro\'dan Conditioning - Endured Pain",
            Description = "Enter a defensive stance, channeling for 3 turns. Reduce all damage by 75% while channeling and\ndeal all damage that would have been dealt back to the chosen opponent at the end of the channel.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Rage - Cooldown: 6 Turns",
            BuffEffect = "Reduce all damage by 75% while channeling."
        }},
        {"ability_talent_druid_nature_natures_salve", new TooltipInfo(){
            Name = "Nature's Salve",
            Description = "Apply a salve that heals 15% of max HP over 3 Turns",
            AdditionalInfo = "Target: Self or Ally - Cost: 5 Spirit - Cooldown: 5 Turns",
            BuffEffect = "Heals 5% of max health each turn."
        }},
        {"natures_salve", new TooltipInfo(){
            Name = "Nature's Salve",
            Description = "Apply a salve that heals 15% of max HP over 3 Turns",
            AdditionalInfo = "Target: Self or Ally - Cost: 5 Spirit - Cooldown: 5 Turns",
            BuffEffect = "Heal 5% of max health each turn."
        }},
        {"nourish", new TooltipInfo(){
            Name = "Nature's Salve - Nourish",
            Description = "Apply a salve that heals 10% of max HP immediately and another 10% over 2 Turns",
            AdditionalInfo = "Target: Self or Ally - Cost: 6 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Heal 5% of max health each turn."
        }},
        {"kettle_root_sap", new TooltipInfo(){
            Name = "Nature's Salve - Kettle Root Sap",
            Description = "Apply a salve that heals 15% of max HP over 3 Turns\nCleanse burn, poison, and bleed from the target on cast.",
            AdditionalInfo = "Target: Self or Ally - Cost: 6 Spirit - Cooldown: 5 Turns",
            BuffEffect = "Heal 5% of max health each turn."
        }},
        {"ability_talent_druid_nature_willows_embrace", new TooltipInfo(){
            Name = "Willow's Embrace",
            Description = "Increase target's Damage and Crit Chance by 20% for 3 Turns",
            AdditionalInfo = "Target: Self or Ally - Cost: 2 Spirit - Cooldown: 5 Turns",
            BuffEffect = "Increase Damage and Crit Chance by 20%."
        }},
        {"willows_embrace", new TooltipInfo(){
            Name = "Willow's Embrace",
            Description = "Increase target's Damage and Crit Chance by 20% for 3 Turns",
            AdditionalInfo = "Target: Self or Ally - Cost: 2 Spirit - Cooldown: 5 Turns",
            BuffEffect = "Increase Damage and Crit Chance by 20%."
        }},
        {"ancient_wisdom", new TooltipInfo(){
            Name = "Willow\' Embrace - Ancient Wisdom",
            Description = "Increase target's Damage and Crit Chance by 30% for 3 Turns",
            AdditionalInfo = "Target: Self or Ally - Cost: 2 Spirit - Cooldown: 4 Turns",
            BuffEffect = "Increase Damage and Crit Chance by 20%."
        }},
        {"watchers_protection", new TooltipInfo(){
            Name = "Willow\'s Embrace - Watcher\'s Protection",
            Description = "Increase target's Damage and Crit Chance by 20% for 3 Turns\nRemove fear, disarm, sleep, and silence from target on cast.",
            AdditionalInfo = "Target: Self or Ally - Cost: 2 Spirit - Cooldown: 4 Turns",
            BuffEffect = "Damage and Crit Chance increased by 20%."
        }},
        {"ability_talent_druid_nature_moya_plant", new TooltipInfo(){
            Name = "Moya Plant",
            Description = "Summon a Moya Plant that restores 1 Spirit to its controller\nat the end of each of their turns.\nThe plant can withstand 2 hits before withering.",
            AdditionalInfo = "Target: Ally Minion - Cost: 2 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Moya Plant restores 1 Spirit at the end of each of the controller\'s turns. Withers after 1 hit."
        }},
        {"moya_plant", new TooltipInfo(){
            Name = "Moya Plant",
            Description = "Summon a Moya Plant that restores 1 Spirit to its controller\nat the end of each of their turns.\nThe plant can withstand 2 hits before withering.",
            AdditionalInfo = "Target: Ally Minion - Cost: 2 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Moya Plant restores 1 Spirit at the end of each of the controller\'s turns. Withers after 2 hits."
        }},
        {"resilient_roots", new TooltipInfo(){
            Name = "Moya Plant - Resilient Roots",
            Description = "Summon a Moya Plant that restores 1 Spirit to its controller\nat the end of each of their turns.\nThe plant can withstand 3 hits before withering.",
            AdditionalInfo = "Target: Ally Minion - Cost: 2 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Moya Plant restores 1 Spirit at the end of each of the controller\'s turns. Withers after 3 hits."
        }},
        {"fertile_soil", new TooltipInfo(){
            Name = "Moya Plant - Fertile Soil",
            Description = "Summon a Moya Plant that restores 1 Spirit to its controller\nat the end of each of their turns.\nThe plant can withstand 2 hits before withering.",
            AdditionalInfo = "Target: Ally Minion - Cost: 1 Spirit - Cooldown: 6 Turns",
            BuffEffect = "Moya Plant restores 1 Spirit at the end of each of the controller\'s turns. Withers after 2 hits."
        }},
        {"ability_talent_druid_beast_master_wolf_spirit", new TooltipInfo(){
            Name = "Wolf Spirit",
            Description = "Summon a wolf spirit with 80 + 50% of your Intelligence as HP to guard you.\nThe wolf spirit deals 25 + 25% of your Agility as damage on each turn for your normal hit chance.",
            AdditionalInfo = "Target: Self - Cost: 6 Spirit - Cooldown: 6 Turns"
        }},
        {"wolf_spirit", new TooltipInfo(){
            Name = "Wolf Spirit",
            Description = "Summon a wolf spirit with 80 + 50% of your Intelligence as HP to guard you.\nThe wolf spirit deals 25 + 25% of your Agility as damage on each turn for your normal hit chance.",
            AdditionalInfo = "Target: Self - Cost: 6 Spirit - Cooldown: 6 Turns"
        }},
        {"direwolf", new TooltipInfo(){
            Name = "Wolf Spirit - Direwolf",
            Description = "Summon a wolf spirit with 80 + 50% of your Intelligence as HP to guard you.\nThe wolf spirit deals 40 + 40% of your Agility as damage on each turn for your normal hit\nchance with a 25% chance to inflict bleed on each attack.",
            AdditionalInfo = "Target: Self - Cost: 6 Spirit - Cooldown: 6 Turns"
        }},
        {"wolf_pack", new TooltipInfo(){
            Name = "Wolf Spirit - Wolf Pack",
            Description = "Summon a wolf spirit with 110 + 125% of your Intelligence as HP to guard you.\nThe wolf spirit deals 25 + 25% of your Agility as damage on each turn for your normal\nhit chance with a 25% chance to inflict bleed on each attack.",
            AdditionalInfo = "Target: Self - Cost: 6 Spirit - Cooldown: 6 Turns"
        }},
        {"ability_talent_druid_beast_master_summon_falcon", new TooltipInfo(){
            Name = "Summon Falcon",
            Description = "Summon a falcon to the fight with 100 base HP and 25 base damage. For every point\nthe caster has in Intelligence and Agility, the falcon gains 0.8 HP and 0.4 damage.",
            AdditionalInfo = "Target: Self - Cost: 4 Spirit - Cooldown: 6 Turns"
        }},
        {"summon_falcon", new TooltipInfo(){
            Name = "Summon Falcon",
            Description = "Summon a falcon to the fight with 100 base HP and 25 base damage. For every point\nthe caster has in Intelligence and Agility, the falcon gains 0.8 HP and 0.4 damage.",
            AdditionalInfo = "Target: Self - Cost: 4 Spirit - Cooldown: 6 Turns"
        }},
        {"bird_of_prey", new TooltipInfo(){
            Name = "Summon Falcon - Bird of Prey",
            Description = "Summon a falcon to the fight with 150 base HP and 25 base damage. For every point\nthe caster has in Intelligence and Agility, the falcon gains 1 HP and 0.4 damage.",
            AdditionalInfo = "Target: Self - Cost: 4 Spirit - Cooldown: 6 Turns"
        }},
        {"sharp_talons", new TooltipInfo(){
            Name = "Summon Falcon - Sharp Talons",
            Description = "Summon a falcon to the fight with 100 base HP and 40 base damage. For every point\nthe caster has in Intelligence and Agility, the falcon gains 0.8 HP and 0.55 damage.",
            AdditionalInfo = "Target: Self - Cost: 4 Spirit - Cooldown: 6 Turns"
        }},
        {"ability_talent_druid_beast_master_aspect_of_the_monkey_sage", new TooltipInfo(){
            Name = "Aspect of the Monkey Sage",
            Description = "Take on the aspect of the monkey sage, increasing Crit Chance and Crit Damage by 35% for 7 turns. \nShifting out of this form reduces the bonus by half.",
            AdditionalInfo = "Target: Self - Cost: 3 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Crit Chance and Crit Damage are increased by 35%; if in another form, Crit Chance and Crit Damage are increased by 17.5%."
        }},
        {"aspect_of_the_monkey_sage", new TooltipInfo(){
            Name = "Aspect of the Monkey Sage",
            Description = "Take on the aspect of the monkey sage, increasing Crit Chance and Crit Damage by 35% for 7 turns. \nShifting out of this form reduces the bonus by half.",
            AdditionalInfo = "Target: Self - Cost: 3 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Crit Chance and Crit Damage are increased by 35%; if in another form, Crit Chance and Crit Damage are increased by 17.5%."
        }},
        {"stone_simian", new TooltipInfo(){
            Name = "Aspect of the Monkey Sage - Stone Simian",
            Description = "Take on the aspect of the monkey sage, increasing Crit Chance and Crit Damage by 35% and Defense by 10% for 7 turns. \nShifting out of this form reduces the bonuses by half.",
            AdditionalInfo = "Target: Self - Cost: 3 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Crit Chance and Crit Damage are increased by 35% and Defense by 10%; if in another form, Crit Chance and Crit Damage are increased by 17.5% and Defense by 5%."
        }},
        {"spirited_endurance", new TooltipInfo(){
            Name = "Aspect of the Monkey Sage - Spirited Endurance",
            Description = "Take on the aspect of the monkey sage, increasing Crit Chance and Crit Damage by 45% for 7 turns. \nShifting out of this form reduces the bonus by half.",
            AdditionalInfo = "Target: Self - Cost: 3 Spirit - Cooldown: 7 Turns",
            BuffEffect = "Crit Chance and Crit Damage are increased by 45%; if in another form, Crit Chance and Crit Damage are increased by 22.5%."
        }},
        {"ability_talent_druid_aurora_moons_blessing", new TooltipInfo(){
            Name = "Moon\'s Blessing",
            Description = "Target gains 50% increased hit chance and 15% damage for the next 3 attacks.",
            AdditionalInfo = "Gain +3 Spirit on cast - Target: Self or Ally - Cost: 4 Spirit - Cooldown: 4 Turns",
            BuffEffect = "Increase hit chance by 50% and damage by 15%."
        }},
        {"moons_blessing", new TooltipInfo(){
            Name = "Moon\'s Blessing",
            Description = "Target gains 50% increased hit chance and 15% damage for the next 3 attacks.",
            AdditionalInfo = "Gain +3 Spirit on cast - Target: Self or Ally - Cost: 4 Spirit - Cooldown: 4 Turns",
            BuffEffect = "Increase hit chance by 50% and damage by 15%."
        }},
        {"twin_moons", new TooltipInfo(){
            Name = "Moon\'s Blessing - Twin Moons",
            Description = "Target gains 50% increased hit chance and 15% damage for the next 3 attacks.",
            AdditionalInfo = "Gain +4 Spirit on cast - Target: Self or Ally - Cost: 4 Spirit - Cooldown: 4 Turns",
            BuffEffect = "Increase hit chance by 50% and damage by 15%."
        }},
        {"long_night", new TooltipInfo(){
            Name = "Moon\'s Blessing - Long Night",
            Description = "Target gains 50% increased hit chance and 15% damage for the next 5 attacks.\nGain +3 Spirit on cast.",
            AdditionalInfo = "Target: Self or Ally - Cost: 4 Spirit - Cooldown: 4 Turns",
            BuffEffect = "Increase hit chance by 50% and damage by 15%."
        }},
        {"ability_talent_druid_aurora_spirit_needle", new TooltipInfo(){
            Name = "Spirit Needle",
            Description = "Deal 80% damage, and gain 1 Spirit on cast.",
            AdditionalInfo = "Target: Enemy - Cost: 0 Spirit - Cooldown: 3 Turns"
        }},
        {"spirit_needle", new TooltipInfo(){
            Name = "Spirit Needle",
            Description = "Deal 80% damage, and gain 1 Spirit on cast.",
            AdditionalInfo = "Target: Enemy - Cost: 0 Spirit - Cooldown: 3 Turns"
        }},
        {"soul_spike", new TooltipInfo(){
            Name = "Spirit Needle - Soul Spike",
            Description = "Deal 125% damage, and gain 1 Spirit on cast.",
            AdditionalInfo = "Target: Enemy - Cost: 0 Spirit - Cooldown: 2 Turns"
        }},
        {"piercing_light", new TooltipInfo(){
            Name = "Spirit Needle - Piercing Light",
            Description = "Deal 80% damage, and gain 1 Spirit\non cast. Blind the target for 1 turn.",
            AdditionalInfo = "Target: Enemy - Cost: 0 Spirit - Cooldown: 3 Turns"
        }},
        {"ability_talent_druid_aurora_hushwinds", new TooltipInfo(){
            Name = "Hushwinds",
            Description = "Silence the enemy for 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 2 Spirit - Cooldown: 5 Turns"
        }},
        {"hushwinds", new TooltipInfo(){
            Name = "Hushwinds",
            Description = "Silence the enemy for 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 2 Spirit - Cooldown: 5 Turns"
        }},
        {"spirit_whisper", new TooltipInfo(){
            Name = "Hushwinds - Spirit Whisper",
            Description = "Silence the enemy for 2 turns. Gain 1 Spirit.",
            AdditionalInfo = "Target: Enemy - Cost: 2 Spirit - Cooldown: 5 Turns"
        }},
        {"shared_secret", new TooltipInfo(){
            Name = "Hushwinds - Shared Secret",
            Description = "Silence the enemy for 3 turns. Become silenced for 1 turn.",
            AdditionalInfo = "Target: Enemy - Cost: 2 Spirit - Cooldown: 5 Turns"
        }},
        {"ability_talent_rogue_assassin_venomous_coating", new TooltipInfo(){
            Name = "Venomous Coating",
            Description = "Your attacks that apply on-hit effects apply poison every other strike.\nVenomous Coating may apply up to 5 stacks of poison to a target.",
            AdditionalInfo = "Passive",
            BuffEffect = "Attacks that apply on-hit effects apply poison every other strike.\nThis may apply up to 5 stacks of poison to a target."
        }},
        {"venomous_coating", new TooltipInfo(){
            Name = "Venomous Coating",
            Description = "Your attacks that apply on-hit effects apply poison every other strike.\nVenomous Coating may apply up to 5 stacks of poison to a target.",
            AdditionalInfo = "Passive",
            BuffEffect = "Attacks that apply on-hit effects apply poison every other strike.\nThis may apply up to 5 stacks of poison to a target."
        }},
        {"ability_talent_rogue_assassin_lethal_antidote", new TooltipInfo(){
            Name = "Lethal Antidote",
            Description = "Remove all poison from target and deal 5x poison damage to\nthem for each stack removed.",
            AdditionalInfo = "Target: Enemy - Cost: 25 Energy - Cooldown: 10 Turns"
        }},
        {"lethal_antidote", new TooltipInfo(){
            Name = "Lethal Antidote",
            Description = "Remove all poison from target and deal 5x poison damage to\nthem for each stack removed.",
            AdditionalInfo = "Target: Enemy - Cost: 25 Energy - Cooldown: 10 Turns"
        }},
        {"ability_talent_rogue_assassin_razorstorm", new TooltipInfo(){
            Name = "Razorstorm",
            Description = "Inflict bleed on all enemies for 3 turns.",
            AdditionalInfo = "Target: Enemies - Cost: 12 Energy - Cooldown: 5 Turns"
        }},
        {"razorstorm", new TooltipInfo(){
            Name = "Razorstorm",
            Description = "Inflict bleed on all enemies for 3 turns.",
            AdditionalInfo = "Target: Enemies - Cost: 12 Energy - Cooldown: 5 Turns"
        }},
        {"potent_poison", new TooltipInfo(){
            Name = "Venomous Coating - Potent Poison",
            Description = "Your attacks that apply on-hit effects apply poison every other strike.\nVenomous Coating may apply up to 5 stacks of poison to a target.\nEvery third attack that would apply poison applies 2 stacks instead.",
            AdditionalInfo = "Passive",
            BuffEffect = "Attacks that apply on-hit effects apply poison every other strike.\nThis may apply up to 5 stacks of poison to a target. Every third attack that would apply poison applies 2 stacks instead."
        }},
        {"serpent_fang", new TooltipInfo(){
            Name = "Venomous Coating - Serpent Fang",
            Description = "Your attacks that apply on-hit effects apply poison every other strike.\nVenomous Coating may apply up to 7 stacks of poison to a target.",
            AdditionalInfo = "Passive",
            BuffEffect = "Attacks that apply on-hit effects apply poison every other strike. Venomous Coating may apply up to 7 stacks of poison to a target."
        }},
        {"eradicate", new TooltipInfo(){
            Name = "Lethal Antidote - Eradicate",
            Description = "Remove all poison from target and deal 5x poison damage to them\nfor each stack removed.",
            AdditionalInfo = "Target: Enemy - Cost: 20 Energy - Cooldown: 7 Turns"
        }},
        {"hemlock", new TooltipInfo(){
            Name = "Lethal Antidote - Hemlock",
            Description = "Remove all poison from target and deal 5x poison damage to them\nfor each stack removed. Poison the target again with half of the amount removed.",
            AdditionalInfo = "Target: Enemy - Cost: 25 Energy - Cooldown: 10 Turns"
        }},
        {"deep_cuts", new TooltipInfo(){
            Name = "Razorstorm - Deep Cuts",
            Description = "Inflict bleed on all enemies for 5 turns.",
            AdditionalInfo = "Target: Enemies - Cost: 12 Energy - Cooldown: 5 Turns"
        }},
        {"razor_burn", new TooltipInfo(){
            Name = "Razorstorm - Razor Burn",
            Description = "Inflict bleed on all enemies for 3 turns, with an \nadditional burn for 2 turns.",
            AdditionalInfo = "Target: Enemies - Cost: 12 Energy - Cooldown: 5 Turns"
        }},
        {"ability_talent_rogue_duelist_lacerate", new TooltipInfo(){
            Name = "Lacerate",
            Description = "Deal 160% damage and reduce enemy\'s defense by 10% for the next attack.",
            AdditionalInfo = "Target: Self and Enemy - Cost: 15 Energy - Cooldown: 1 turn.",
            DebuffEffect = "Reduce defense by 10% for opponent\'s next attack."
        }},
        {"lacerate", new TooltipInfo(){
            Name = "Lacerate",
            Description = "Deal 160% damage and reduce enemy\'s defense by 10% for the next attack.",
            AdditionalInfo = "Target: Self and Enemy - Cost: 15 Energy - Cooldown: 1 turn.",
            DebuffEffect = "Reduce defense by 10% for opponent\'s next attack."
        }},
        {"ability_talent_rogue_duelist_sharpened_senses", new TooltipInfo(){
            Name = "Sharpened Senses",
            Description = "Gain Strength and Intelligence each equal to 10% of total Agility.",
            AdditionalInfo = "Passive",
            BuffEffect = "Gain Strength and Intelligence each equal to 10% of total Agility."
        }},
        {"sharpened_senses", new TooltipInfo(){
            Name = "Sharpened Senses",
            Description = "Gain Strength and Intelligence each equal to 10% of total Agility.",
            AdditionalInfo = "Passive",
            BuffEffect = "Gain Strength and Intelligence each equal to 10% of total Agility."
        }},
        {"ability_talent_rogue_duelist_exploit", new TooltipInfo(){
            Name = "Exploit",
            Description = "Deal 160% damage to target and mark them. \nIf the target is already marked, deal 225% damage without marking them.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 4 Turns"
        }},
        {"exploit", new TooltipInfo(){
            Name = "Exploit",
            Description = "Deal 160% damage to target and mark them. \nIf the target is already marked, deal 225% damage without marking them.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 4 Turns"
        }},
        {"double_cut", new TooltipInfo(){
            Name = "Lacerate - Double Cut",
            Description = "Deal two attacks in one turn for 100% damage each and reduce enemy\'s defense\nby 10% for the next attack. Both attacks apply on-hit effects.",
            AdditionalInfo = "Target: self and Enemy - Cost: 20 Energy - Cooldown: 1 turn.",
            DebuffEffect = "Reduce defense by 10% for opponent\'s next attack."
        }},
        {"reprise", new TooltipInfo(){
            Name = "Lacerate - Reprise",
            Description = "Deal 160% damage and reduce enemy\'s defense by 25% for the next attack.",
            AdditionalInfo = "Target: self and Enemy - Cost: 10 Energy - Cooldown: 1 turn.",
            DebuffEffect = "Reduce defense by 25% for opponent\'s next attack."
        }},
        {"combat_training", new TooltipInfo(){
            Name = "Sharpened Senses - Combat Training",
            Description = "Gain Strength equal to 30% of total Agility.",
            AdditionalInfo = "Passive",
            BuffEffect = "Gain Strength equal to 30% of total Agility."
        }},
        {"adventurers_insight", new TooltipInfo(){
            Name = "Sharpened Senses - Adventurer\'s Insight",
            Description = "Gain Intelligence equal to 30% of total Agility.",
            AdditionalInfo = "Passive",
            BuffEffect = "Gain Intelligence equal to 30% of total Agility."
        }},
        {"striking_weaknesses", new TooltipInfo(){
            Name = "Exploit - Striking Weaknesses",
            Description = "Deal 160% damage to target and mark them. \nIf the target is already marked, deal 225% damage without marking them. \nThen if the target was given a debuff from the rogue last turn, deal an additional 30% damage.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 4 Turns"
        }},
        {"flesh_wounds", new TooltipInfo(){
            Name = "Exploit - Flesh Wounds",
            Description = "Deal 160% damage to target, mark them, and inflict bleed for 3 turns. \nIf the target is already marked, deal 225% damage without marking them.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 4 Turns"
        }},
        {"ability_talent_rogue_trapper_net_trap", new TooltipInfo(){
            Name = "Net Trap",
            Description = "Trap enemy and lower their defense by 50% for 3 turns.\nEnemy will always receive a crit on the first following attack.\nThe initial cast of the net deals 70% of your basic attack damage.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 5 Turns",
            DebuffEffect = "Trapped, reducing defense by 50%. Cannot parry while trapped."
        }},
        {"net_trap", new TooltipInfo(){
            Name = "Net Trap",
            Description = "Trap enemy and lower their defense by 50% for 3 turns.\nEnemy will always receive a crit on the first following attack.\nThe initial cast of the net deals 70% of your basic attack damage.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 5 Turns",
            DebuffEffect = "Trapped, reducing defense by 50%. Cannot parry while trapped."
        }},
        {"ability_talent_rogue_trapper_smoke_bomb", new TooltipInfo(){
            Name = "Smoke Bomb",
            Description = "Blind target for 1 turn. Dodge the first attack or ability\non your next turn.",
            AdditionalInfo = "Target: Enemy - Cost: 12 Energy - Cooldown: 5 Turns",
            BuffEffect = "Dodge the first attack or ability on next turn."
        }},
        {"smoke_bomb", new TooltipInfo(){
            Name = "Smoke Bomb",
            Description = "Blind target for 1 turn. Dodge the first attack or ability\non your next turn.",
            AdditionalInfo = "Target: Enemy - Cost: 12 Energy - Cooldown: 5 Turns",
            BuffEffect = "Dodge the first attack or ability on next turn."
        }},
        {"ability_talent_rogue_trapper_snatch", new TooltipInfo(){
            Name = "Snatch",
            Description = "Grab the target\'s rune and cast it immediately on the target if offensive or self if defensive. \nIf the target already used their rune but it hasn\'t been snatched, this ability can still cast the rune. \nIf the target does not have a rune or it has already been snatched, this ability will deal a basic attack. \nThe rune is immediately returned to the owner exhausted.",
            AdditionalInfo = "Target: Enemy - Cost: 18 Energy - Cooldown: 6 Turns"
        }},
        {"snatch", new TooltipInfo(){
            Name = "Snatch",
            Description = "Grab the target\'s rune and cast it immediately on the target if offensive or self if defensive. \nIf the target already used their rune but it hasn\'t been snatched, this ability can still cast the rune. \nIf the target does not have a rune or it has already been snatched, this ability will deal a basic attack. \nThe rune is immediately returned to the owner exhausted.",
            AdditionalInfo = "Target: Enemy - Cost: 18 Energy - Cooldown: 6 Turns"
        }},
        {"chains", new TooltipInfo(){
            Name = "Net Trap - Chains",
            Description = "Trap enemy and lower their defense and parry chance by 50% for 4 turns.\nEnemy will always receive a crit on the first following attack.\nThe initial cast of the net deals 70% of your basic attack damage.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 6 Turns",
            DebuffEffect = "Trapped, reducing defense by 50%. Cannot parry while trapped."
        }},
        {"barbs", new TooltipInfo(){
            Name = "Net Trap - Barbs",
            Description = "Trap enemy and lower their defense and parry chance by 50% for 3 turns.\nEnemy will always receive a crit on the first following attack.\nThe initial cast of the net deals 70% of your basic attack damage, and another 70% when it decays.",
            AdditionalInfo = "Target: Enemy - Cost: 10 Energy - Cooldown: 5 Turns",
            DebuffEffect = "Trapped, reducing defense by 50%. Cannot parry while trapped."
        }},
        {"toxic_fumes", new TooltipInfo(){
            Name = "Smoke Bomb - Toxic Fumes",
            Description = "Blind target for 1 turn, and poison them twice.\nDodge the first attack or ability on your next turn.",
            AdditionalInfo = "Target: Enemy - Cost: 14 Energy - Cooldown: 5 Turns",
            BuffEffect = "Dodge the first attack or ability on next turn."
        }},
        {"evasive_maneuvers", new TooltipInfo(){
            Name = "Smoke Bomb - Evasive Maneuvers",
            Description = "Blind target for 1 turn. Dodge the first two attacks\nor abilities on your next two turns.",
            AdditionalInfo = "Target: Enemy - Cost: 14 Energy - Cooldown: 5 Turns",
            BuffEffect = "Dodge the first two attacks or abilities on next two turns."
        }},
        {"phantom_cast", new TooltipInfo(){
            Name = "Snatch - Phantom Cast",
            Description = "Grab the target\'s rune and cast it immediately on the target if offensive or self if defensive. \nAutomatically cast the rune again after 7 turns. \nIf the target does not have a rune or it has already been snatched, this ability will deal a basic attack. \nThe rune is immediately returned to the owner exhausted.",
            AdditionalInfo = "Target: Enemy - Cost: 18 Energy - Cooldown: 6 Turns",
            BuffEffect = "The previously snatched rune will automatically cast again."
        }},
        {"deft_hands", new TooltipInfo(){
            Name = "Snatch - Deft Hands",
            Description = "Grab the target\'s rune and cast it immediately on the target if offensive or self if defensive. \nIf the target already used their rune but it hasn\'t been snatched, this ability can still cast the rune. \nIf the target does not have a rune or it has already been snatched, this ability will deal a basic attack. \nThe rune is immediately returned to the owner exhausted.",
            AdditionalInfo = "Target: Enemy - Cost: 15 Energy - Cooldown: 4 Turns"
        }},
        {"ability_talent_wizard_destruction_magic_blast", new TooltipInfo(){
            Name = "Magic Blast",
            Description = "Deal 200% damage.",
            AdditionalInfo = "Target: Enemy - Cost: 35 Mana - Cooldown: 3 Turns",
            DebuffEffect = "Next casted ability increased by 1 turn."
        }},
        {"magic_blast", new TooltipInfo(){
            Name = "Magic Blast",
            Description = "Deal 200% damage.",
            AdditionalInfo = "Target: Enemy - Cost: 35 Mana - Cooldown: 3 Turns",
            DebuffEffect = "Next casted ability increased by 1 turn."
        }},
        {"wild_magic", new TooltipInfo(){
            Name = "Magic Blast - Wild Magic",
            Description = "Deal 250% damage.",
            AdditionalInfo = "Target: Enemy - Cost: 60 Mana - Cooldown: 3 Turns",
            DebuffEffect = "Next casted ability increased by 1 turn."
        }},
        {"magic_residue", new TooltipInfo(){
            Name = "Magic Blast - Magic Residue",
            Description = "Deal 200% damage.",
            AdditionalInfo = "Target: Enemy - Cost: 35 Mana - Cooldown: 2 Turns"
        }},
        {"ability_talent_wizard_destruction_pyrokinesis", new TooltipInfo(){
            Name = "Pyrokinesis",
            Description = "Deal 190% damage, and burn the target for 3 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 45 Mana - Cooldown: 4 Turns"
        }},
        {"pyrokinesis", new TooltipInfo(){
            Name = "Pyrokinesis",
            Description = "Deal 190% damage, and burn the target for 3 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 45 Mana - Cooldown: 4 Turns"
        }},
        {"smolder", new TooltipInfo(){
            Name = "Pyrokinesis - Smolder",
            Description = "Deal 190% damage, and burn the target for 5 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 35 Mana - Cooldown: 4 Turns"
        }},
        {"scorch", new TooltipInfo(){
            Name = "Pyrokinesis - Scorch",
            Description = "Deal 222% damage, and burn the target for 3 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 35 Mana - Cooldown: 4 Turns"
        }},
        {"ability_talent_wizard_destruction_zap", new TooltipInfo(){
            Name = "Zap",
            Description = "Deal 150% damage and apply a stack of static.",
            AdditionalInfo = "Target: Enemy - Cost: 40 Mana - Cooldown: 3 Turns"
        }},
        {"zap", new TooltipInfo(){
            Name = "Zap",
            Description = "Deal 150% damage and apply 1 stack of static.",
            AdditionalInfo = "Target: Enemy - Cost: 40 Mana - Cooldown: 3 Turns"
        }},
        {"bolt", new TooltipInfo(){
            Name = "Zap - Bolt",
            Description = "Deal 200% damage and apply 1 stack of static.",
            AdditionalInfo = "Target: Enemy - Cost: 40 Mana - Cooldown: 3 Turns"
        }},
        {"shock", new TooltipInfo(){
            Name = "Zap - Shock",
            Description = "Deal 150% damage and apply 2 stacks of static.",
            AdditionalInfo = "Target: Enemy - Cost: 40 Mana - Cooldown: 3 Turns"
        }},
        {"ability_talent_wizard_alteration_silence", new TooltipInfo(){
            Name = "Silence",
            Description = "Silence the enemy for 2 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 50 Mana - Cooldown: 4 Turns"
        }},
        {"silence", new TooltipInfo(){
            Name = "Silence",
            Description = "Silence the enemy for 2 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 50 Mana - Cooldown: 4 Turns"
        }},
        {"gag_order", new TooltipInfo(){
            Name = "Silence - Gag Order",
            Description = "Silence the enemy for 2 turns and deal 35% damage at\nthe beginning of each of your enemy\'s turns while they are silenced.",
            AdditionalInfo = "Target: Enemy - Cost: 65 Mana - Cooldown: 4 Turns",
            DebuffEffect = "Takes 35% damage\nat the start of each turn."
        }},
        {"syncopate", new TooltipInfo(){
            Name = "Silence - Syncopate",
            Description = "Silence the enemy for 3 Turns",
            AdditionalInfo = "Target: Enemy - Cost: 65 Mana - Cooldown: 5 Turns"
        }},
        {"ability_talent_wizard_alteration_mirage", new TooltipInfo(){
            Name = "Mirage",
            Description = "Summon a mirror illusion that deals 40% damage each turn.\nThe illusion will disappear after being hit 2 times. For each active illusion, the caster\nhas a 10% chance to dodge incoming attacks.",
            AdditionalInfo = "Target: Ally Minion - Cost: 60 Mana - Cooldown: 8 Turns",
            BuffEffect = "For each active illusion, the caster has a 10% chance to dodge incoming attacks."
        }},
        {"mirage", new TooltipInfo(){
            Name = "Mirage",
            Description = "Summon a mirror illusion that deals 40% damage each turn.\nThe illusion will disappear after being hit 2 times. For each active illusion, the caster\nhas a 10% chance to dodge incoming attacks.",
            AdditionalInfo = "Target: Ally Minion - Cost: 60 Mana - Cooldown: 8 Turns",
            BuffEffect = "For each active illusion, the caster has a 10% chance to dodge incoming attacks."
        }},
        {"durable_duplicate", new TooltipInfo(){
            Name = "Mirage - Durable Duplicate",
            Description = "Summon a mirror illusion that deals 40% damage each turn.\nThe illusion will disappear after being hit 5 times. For each active illusion,\nthe caster has a 10% chance to dodge incoming attacks.",
            AdditionalInfo = "Target: Ally Minion - Cost: 60 Mana - Cooldown: 8 Turns",
            BuffEffect = "For each active illusion, the caster has a 10% chance to dodge incoming attacks."
        }},
        {"triplicate", new TooltipInfo(){
            Name = "Mirage - Triplicate",
            Description = "Summon two mirror illusions that each deal 20% damage each\nturn. An illusion will disappear after being hit twice. For each active illusion, the\ncaster has a 10% chance to dodge incoming attacks.",
            AdditionalInfo = "Target: Ally Minion x2 - Cost: 70 Mana - Cooldown: 9 Turns",
            BuffEffect = "For each active illusion, the caster has a 10% chance to dodge incoming attacks."
        }},
        {"ability_talent_wizard_alteration_muddled_dreams", new TooltipInfo(){
            Name = "Muddled Dreams",
            Description = "Put the target to sleep for 2 turns. The caster sleeps for 1 turn.",
            AdditionalInfo = "Target: Enemy - Cost: 100 Mana - Cooldown: 8 Turns"
        }},
        {"muddled_dreams", new TooltipInfo(){
            Name = "Muddled Dreams",
            Description = "Put the target to sleep for 2 turns. The caster sleeps for 1 turn.",
            AdditionalInfo = "Target: Enemy - Cost: 100 Mana - Cooldown: 8 Turns"
        }},
        {"wide_awake", new TooltipInfo(){
            Name = "Wide Awake",
            Description = "Put the target to sleep for 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 120 Mana - Cooldown: 8 Turns"
        }},
        {"stasis", new TooltipInfo(){
            Name = "Stasis",
            Description = "Put two targets to sleep for 2 turns. The caster sleeps for 2 turns.",
            AdditionalInfo = "Target: Enemy - Cost: 140 Mana - Cooldown: 8 Turns"
        }},
        {"ability_talent_wizard_arcane_meditation", new TooltipInfo(){
            Name = "Meditation",
            Description = "At the start of each of your turns, recover 5% of your Intelligence as Mana.",
            AdditionalInfo = "Passive",
            BuffEffect = "Recovers 5% of caster\'s Intelligence as Mana at the start of each of the turn."
        }},
        {"meditation", new TooltipInfo(){
            Name = "Meditation",
            Description = "At the start of each of your turns, recover 5% of your Intelligence as Mana.",
            AdditionalInfo = "Passive",
            BuffEffect = "Recovers 5% of caster\'s Intelligence as Mana at the start of each of the turn."
        }},
        {"deep_thinking", new TooltipInfo(){
            Name = "Meditation - Deep Thinking",
            Description = "At the start of each of your turns, recover 7.5% of your Intelligence as Mana.",
            AdditionalInfo = "Passive",
            BuffEffect = "Recovers 7.5% of caster\'s Intelligence as Mana at the start of each of this caster\'s turn."
        }},
        {"inner_focus", new TooltipInfo(){
            Name = "Meditation - Inner Focus",
            Description = "At the start of each of your turns, recover 2.5% of your Intelligence as Mana.\nReduce all cooldowns by 1 turn.",
            AdditionalInfo = "Passive",
            BuffEffect = "Recovers 2.5% of caster\'s Intelligence as Mana at the start of each of this caster\'s turn."
        }},
        {"ability_talent_wizard_arcane_spellblade", new TooltipInfo(){
            Name = "Spellblade",
            Description = "Increase basic attack damage by 0.5% for every 1 point in Intelligence\nfor the next 5 basic attacks.",
            AdditionalInfo = "Target: Self - Cost: 40 Mana - Cooldown: 7 Turns",
            BuffEffect = "Increase basic attack damage by 0.5% for every 1 point in Intelligence."
        }},
        {"spellblade", new TooltipInfo(){
            Name = "Spellblade",
            Description = "Increase basic attack damage by 0.5% for every 1 point in Intelligence\nfor the next 5 basic attacks.",
            AdditionalInfo = "Target: Self - Cost: 40 Mana - Cooldown: 7 Turns",
            BuffEffect = "Increase basic attack damage by 0.5% for every 1 point in Intelligence."
        }},
        {"runic_edge", new TooltipInfo(){
            Name = "Spellblade - Runic Edge",
            Description = "Increase basic attack damage by 0.75% for every 1 point in Intelligence\nfor the next 5 basic attacks.",
            AdditionalInfo = "Target: Self - Cost: 40 Mana - Cooldown: 7 Turns",
            BuffEffect = "Increase basic attack damage by 0.75% for every 1 points in Intelligence."
        }},
        {"mana_leech", new TooltipInfo(){
            Name = "Spellblade - Mana Leech",
            Description = "Increase basic attack damage by 0.5% for every 1 point in Intelligence\nfor the next 5 basic attacks. These basic attacks return 25% of damage dealt as Mana.",
            AdditionalInfo = "Target: Self - Cost: 40 Mana - Cooldown: 7 Turns",
            BuffEffect = "Increase basic attack damage by 0.5% for every 1 point in Intelligence; return 25% basic attack damage as mana."
        }},
        {"ability_talent_wizard_arcane_runic_invocation", new TooltipInfo(){
            Name = "Runic Invocation",
            Description = "Refresh your rune to use it again. \nThis can only be done on the same rune once per battle.",
            AdditionalInfo = "Target: Self - Cost: 100 Mana - Cooldown: 14 Turns"
        }},
        {"runic_invocation", new TooltipInfo(){
            Name = "Runic Invocation",
            Description = "Refresh your rune to use it again. \nThis can only be done on the same rune once per battle.",
            AdditionalInfo = "Target: Self - Cost: 100 Mana - Cooldown: 14 Turns"
        }},
        {"alchemic_gift", new TooltipInfo(){
            Name = "Alchemic Gift",
            Description = "Refresh your rune or an ally\'s rune to use it again. \nThis can only be done on the same rune once per battle.",
            AdditionalInfo = "Target: Self or Ally - Gain: 100 Mana - Cooldown: 14 Turns"
        }},
        {"refresh", new TooltipInfo(){
            Name = "Refresh",
            Description = "Refresh your rune to use it again.",
            AdditionalInfo = "Target: Self - Gain: 100 Mana - Cooldown: 14 Turns"
        }},
        {"ability_talent_knight_vanguard_siphoning_strike", new TooltipInfo(){
            Name = "Siphoning Strike",
            Description = "Deal 115% damage and heal for 15% of the damage dealt.",
            AdditionalInfo = "Target: Enemy - Gain: 15 Resolve - Cooldown: 5 Turns"
        }},
        {"siphoning_strike", new TooltipInfo(){
            Name = "Siphoning Strike",
            Description = "Deal 115% damage and heal for 15% of the damage dealt.",
            AdditionalInfo = "Target: Enemy - Gain: 15 Resolve - Cooldown: 5 Turns"
        }},
        {"valorous_strike", new TooltipInfo(){
            Name = "Siphoning Strike - Valorous Strike",
            Description = "Deal 140% damage and heal for 20% of damage dealt.",
            AdditionalInfo = "Target: Enemy - Gain: 15 Resolve - Cooldown: 5 Turns"
        }},
        {"silencing_strike", new TooltipInfo(){
            Name = "Siphoning Strike - Silencing Strike",
            Description = "Deal 115% damage and heal for 15% of damage dealt.\nSilence the target for 1 turn.",
            AdditionalInfo = "Target: Enemy - Gain: 15 Resolve - Cooldown: 5 Turns"
        }},
        {"ability_talent_knight_vanguard_rend", new TooltipInfo(){
            Name = "Rend",
            Description = "Deal 130% damage, and shred 10% of target\'s\nphysical defense for 3 Turns",
            AdditionalInfo = "Target: Enemy - Gain: 14 Resolve - Cooldown: 6 Turns",
            DebuffEffect = "Decrease defense by 10%"
        }},
        {"rend", new TooltipInfo(){
            Name = "Rend",
            Description = "Deal 130% damage, and shred 10% of target\'s\nphysical defense for 3 Turns",
            AdditionalInfo = "Target: Enemy - Gain: 14 Resolve - Cooldown: 6 Turns",
            DebuffEffect = "Decrease defense by 10%"
        }},
        {"rive", new TooltipInfo(){
            Name = "Rend - Rive",
            Description = "Deal 130% damage, and shred 30% of target\'s\nphysical defense for 3 Turns",
            AdditionalInfo = "Target: Enemy - Gain: 15 Resolve - Cooldown: 6 Turns",
            DebuffEffect = "Decrease defense by 10%"
        }},
        {"sunder", new TooltipInfo(){
            Name = "Rend - Sunder",
            Description = "Deal 150% damage, and shred 10% of target\'s\nphysical defense for 4 Turns",
            AdditionalInfo = "Target: Enemy - Gain: 15 Resolve - Cooldown: 6 Turns",
            DebuffEffect = "Decrease defense by 10%"
        }},
        {"ability_talent_knight_vanguard_initiate", new TooltipInfo(){
            Name = "Initiate",
            Description = "Attack a random target for 60% damage at the start of the fight before any other actions are taken.",
            AdditionalInfo = "Passive"
        }},
        {"initiate", new TooltipInfo(){
            Name = "Initiate",
            Description = "Attack a random target for 60% damage at the start of the fight before any other actions are taken.",
            AdditionalInfo = "Passive"
        }},
        {"back_off", new TooltipInfo(){
            Name = "Initiate - Back Off",
            Description = "Attack a random target for 60% damage at the start of the fight before any other actions are taken and gain 10 Resolve.",
            AdditionalInfo = "Passive"
        }},
        {"tactical_advantage", new TooltipInfo(){
            Name = "Initiate - Tactical Advantage",
            Description = "Attack a random target for 80% damage at the start of the fight before any other actions are taken.",
            AdditionalInfo = "Passive"
        }},
        {"ability_talent_knight_hero_charge", new TooltipInfo(){
            Name = "Charge",
            Description = "Deal 50% damage and stun the target for 1 turn.",
            AdditionalInfo = "Target: Enemy - Gain: 20 Resolve - Cooldown: 7 Turns"
        }},
        {"charge", new TooltipInfo(){
            Name = "Charge",
            Description = "Deal 50% damage and stun the target for 1 turn.",
            AdditionalInfo = "Target: Enemy - Gain: 20 Resolve - Cooldown: 7 Turns"
        }},
        {"shoulder_bash", new TooltipInfo(){
            Name = "Charge - Shoulder Bash",
            Description = "Deal 25% damage and stun the target for 2 Turns",
            AdditionalInfo = "Target: Enemy - Gain: 20 Resolve - Cooldown: 7 Turns"
        }},
        {"unstoppable", new TooltipInfo(){
            Name = "Charge - Unstoppable",
            Description = "Deal 50% damage and stun the target for 1 turn.",
            AdditionalInfo = "Target: Enemy - Gain: 20 Resolve - Cooldown: 5 Turns"
        }},
        {"ability_talent_knight_hero_sigil_of_valor", new TooltipInfo(){
            Name = "Sigil of Valor",
            Description = "Gain valor, and heal for 5% of max HP.",
            AdditionalInfo = "Target: Self - Gain: 7 Resolve - Cooldown: 4 Turns"
        }},
        {"sigil_of_valor", new TooltipInfo(){
            Name = "Sigil of Valor",
            Description = "Gain valor, and heal for 5% of max HP.",
            AdditionalInfo = "Target: Self - Gain: 7 Resolve - Cooldown: 4 Turns"
        }},
        {"knightly_cadence", new TooltipInfo(){
            Name = "Sigil of Valor - Knightly Cadence",
            Description = "Gain valor, and heal for 5% of max HP.",
            AdditionalInfo = "Target: Self - Gain: 7 Resolve - Cooldown: 3 Turns"
        }},
        {"steadfast", new TooltipInfo(){
            Name = "Sigil of Valor - Steadfast",
            Description = "Gain valor, and heal for 7% of max HP.",
            AdditionalInfo = "Target: Self - Gain: 8 Resolve - Cooldown: 4 Turns"
        }},
        {"ability_talent_knight_hero_heroic_slash", new TooltipInfo(){
            Name = "Heroic Slash",
            Description = "Deal 90% damage to target and gain valor.",
            AdditionalInfo = "Target: Enemy - Gain: 7 Resolve - Cooldown: 4 Turns"
        }},
        {"heroic_slash", new TooltipInfo(){
            Name = "Heroic Slash",
            Description = "Deal 90% damage to target and gain valor.",
            AdditionalInfo = "Target: Enemy - Gain: 7 Resolve - Cooldown: 4 Turns"
        }},
        {"steady_blade", new TooltipInfo(){
            Name = "Heroic Slash - Steady Blade",
            Description = "Deal 90% damage to target and gain valor.",
            AdditionalInfo = "Target: Enemy - Gain: 7 Resolve - Cooldown: 3 Turns"
        }},
        {"heavy_swing", new TooltipInfo(){
            Name = "Heroic Slash - Heavy Swing",
            Description = "Deal 125% damage to target and gain valor.",
            AdditionalInfo = "Target: Enemy - Gain: 8 Resolve - Cooldown: 4 Turns"
        }},
        {"ability_talent_knight_defender_grit", new TooltipInfo(){
            Name = "Grit",
            Description = "Gain a shield worth 60% of total Strength. Increase Defense and Wisdom\nby 10% while the shield is up.",
            AdditionalInfo = "Target: Self - Gain: 12 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Increase Defense and Wisdom by 10% while this shield is active. \nShield total is worth 130% of total Raider Strength."
        }},
        {"grit", new TooltipInfo(){
            Name = "Grit",
            Description = "Gain a shield worth 60% of total Strength. Increase Defense and Crit Resist by\n10% while the shield is up.",
            AdditionalInfo = "Target: Self - Gain: 12 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Increase Defense and Crit Resist by 10% while this shield is active. \nShield total is worth 130% of total Raider Strength."
        }},
        {"rock_and_a_hard_place", new TooltipInfo(){
            Name = "Grit - Rock and a Hard Place",
            Description = "Gain a shield worth 85% of total Strength. Increase Defense and Crit Resist\nby 15% while the shield is up.",
            AdditionalInfo = "Target: Self - Gain: 12 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Increase Defense and Crit Resist by 15% while this shield is active. \nShield total is worth 160% of total Raider Strength."
        }},
        {"retaliation", new TooltipInfo(){
            Name = "Grit - Retaliation",
            Description = "Gain a shield worth 60% of total Strength. Increase parry chance by 25% and reflect\nall parry damage to opponent and increase Defense and Crit Resist by 10% while the shield is up.",
            AdditionalInfo = "Target: Self - Gain: 12 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Increase parry chance by 25% and reflect all parry damage to opponent and increase Defense and Crit Resist by 10% while the shield is up. Shield total is worth 130% of total Raider Strength."
        }},
        {"ability_talent_knight_defender_revitalize", new TooltipInfo(){
            Name = "Revitalize",
            Description = "Regenerate 1% of max HP each turn.",
            AdditionalInfo = "Passive",
            BuffEffect = "Regenerate 1% of max HP each turn"
        }},
        {"revitalize", new TooltipInfo(){
            Name = "Revitalize",
            Description = "Regenerate 1% of max HP each turn.",
            AdditionalInfo = "Passive",
            BuffEffect = "Regenerate 1% of max HP each turn"
        }},
        {"steel_soul", new TooltipInfo(){
            Name = "Revitalize - Steel Soul",
            Description = "Regenerate 1% of max HP each turn. Increase Defense by 5%.",
            AdditionalInfo = "Passive",
            BuffEffect = "Regenerate 1% of max HP each turn. Also, increase Defense by 5%."
        }},
        {"tenacity", new TooltipInfo(){
            Name = "Revitalize - Tenacity",
            Description = "Regenerate 2.5% of max HP each turn.",
            AdditionalInfo = "Passive",
            BuffEffect = "Regenerate 2.5% of max HP each turn."
        }},
        {"ability_talent_knight_defender_provoke", new TooltipInfo(){
            Name = "Provoke",
            Description = "Taunt all enemies for 1 turn.",
            AdditionalInfo = "Target: Enemies - Gain: 8 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Enemies with the taunt debuff must attack this target if using offensive moves.",
            DebuffEffect = "Attacks and offensive abilities must attack targets with the taunt buff active."
        }},
        {"provoke", new TooltipInfo(){
            Name = "Provoke",
            Description = "Taunt all enemies for 1 turn.",
            AdditionalInfo = "Target: Enemies - Gain: 8 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Enemies with the taunt debuff must attack this target if using offensive moves.",
            DebuffEffect = "Attacks and offensive abilities must attack targets with the taunt buff active."
        }},
        {"words_cut_deeper", new TooltipInfo(){
            Name = "Provoke - Words Cut Deeper",
            Description = "Taunt all enemies for 2 turns.",
            AdditionalInfo = "Target: Enemies - Gain: 8 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Enemies with the taunt debuff must attack this target if using offensive moves.",
            DebuffEffect = "Attacks and offensive abilities must attack targets with the taunt buff active."
        }},
        {"intimidation_technique", new TooltipInfo(){
            Name = "Provoke - Intimidation Technique",
            Description = "Taunt all enemies for 1 turn and gain 30% increased defense while taunting.",
            AdditionalInfo = "Target: Enemies - Gain: 8 Resolve - Cooldown: 6 Turns",
            BuffEffect = "Enemies with the taunt debuff must attack this target if using offensive moves. \nGain 30% increased defense while taunting.",
            DebuffEffect = "Attacks and offensive abilities must attack targets with the taunt buff active."
        }},
        {"ability_talent_paladin_hallowed_blessed_shield", new TooltipInfo(){
            Name = "Blessed Shield",
            Description = "Create a shield worth 70% of total Strength and 70% of total Intelligence\n(if Divine, increase shield to 90% of total Strength and 90% of total Intelligence).",
            AdditionalInfo = "Target: Self - Gain: 5 Divinity - Cooldown: 5 Turns",
            BuffEffect = "Shield total is worth 70% of total of caster\'s Strength and Intelligence (if Divine, increase shield to 90% of total user Strength and Intelligence)."
        }},
        {"blessed_shield", new TooltipInfo(){
            Name = "Blessed Shield",
            Description = "Create a shield worth 70% of total Strength and 70% of total Intelligence\n(if Divine, increase shield to 90% of total Strength and 90% of total Intelligence).",
            AdditionalInfo = "Target: Self - Gain: 5 Divinity - Cooldown: 5 Turns",
            BuffEffect = "Shield total is worth 70% of total of caster\'s Strength and Intelligence (if Divine, increase shield to 90% of total user Strength and Intelligence)."
        }},
        {"fortify", new TooltipInfo(){
            Name = "Blessed Shield - Fortify",
            Description = "Create a shield worth 90% of total Strength and 90% of total Intelligence\n(if Divine, increase shield to 110% of total Strength and 110% of total Intelligence).",
            AdditionalInfo = "Target: Self - Gain: 5 Divinity - Cooldown: 4 Turns",
            BuffEffect = "Shield total is worth 90% of total caster\'s Strength and Intelligence (if Divine, increase shield to 110% of total caster\'s Strength and Intelligence)."
        }},
        {"radiant_light", new TooltipInfo(){
            Name = "Blessed Shield - Radiant Light",
            Description = "Create a shield worth 70% of total Strength and 70% of total Intelligence\n(if Divine, increase shield to 90% of total Strength and 90% of total Intelligence).\nThe shield reflects 35% of the same type of damage to opponent.",
            AdditionalInfo = "Target: Self - Gain: 5 Divinity - Cooldown: 4 Turns",
            BuffEffect = "Shield total is worth 70% of total caster\'s Strength and Intelligence (if Divine, increase shield to 90% of total caster\'s Strength and Intelligence). The shield reflects 35% of the same type of damage back to opponent."
        }},
        {"ability_talent_paladin_hallowed_smite", new TooltipInfo(){
            Name = "Smite",
            Description = "Deal 130% damage\n(if Divine, increase damage to 150%).",
            AdditionalInfo = "Target: Enemy - Gain: 7 Divinity - Cooldown: 5 Turns"
        }},
        {"smite", new TooltipInfo(){
            Name = "Smite",
            Description = "Deal 130% damage\n(if Divine, increase damage to 150%).",
            AdditionalInfo = "Target: Enemy - Gain: 7 Divinity - Cooldown: 5 Turns"
        }},
        {"sear", new TooltipInfo(){
            Name = "Smite - Sear",
            Description = "Deal 150% damage\nand burns the target for 1 turn (if Divine, increase damage to 175%).",
            AdditionalInfo = "Target: Enemy - Gain: 7 Divinity - Cooldown: 5 Turns"
        }},
        {"luminescence", new TooltipInfo(){
            Name = "Smite - Luminescence",
            Description = "Deal 150% damage\nand blinds the target for 1 turn (if Divine, increase damage to 175%).",
            AdditionalInfo = "Target: Enemy - Gain: 7 Divinity - Cooldown: 5 Turns"
        }},
        {"ability_talent_paladin_hallowed_lightmending", new TooltipInfo(){
            Name = "Lightmending",
            Description = "Heal the target for 50 health plus 125% of caster\'s Intelligence (if Divine, give the target a shield worth 75% of caster\'s Strength).",
            AdditionalInfo = "Target: Self or Ally - Gain: 5 Divinity - Cooldown: 8 Turns",
            BuffEffect = "Shield is worth 75% of caster\'s Strength."
        }},
        {"illuminated", new TooltipInfo(){
            Name = "Lightmending - Illuminated",
            Description = "Heal the target for 50 health plus 150% of caster\'s Intelligence (if Divine, give the target a shield worth 125% of caster\'s Strength).",
            AdditionalInfo = "Target: Self or Ally - Gain: 5 Divinity - Cooldown: 8 Turns",
            BuffEffect = "Shield is worth 125% of caster\'s Strength."
        }},
        {"true_light", new TooltipInfo(){
            Name = "Lightmending - True Light",
            Description = "Heal the target for 50 health plus 125% of caster\'s Intelligence (if Divine, give the target a shield worth 75% of caster\'s Strength).",
            AdditionalInfo = "Target: Self or Ally - Gain: 8 Divinity - Cooldown: 6 Turns",
            BuffEffect = "Shield is worth 75% of caster\'s Strength."
        }},
        {"ability_talent_paladin_eclipse_edge_of_twilight", new TooltipInfo(){
            Name = "Edge of Twilight",
            Description = "Deal 120% damage\n(if Divine, burn the target for 1 turn; if Corrupted, blind the target for 1 turn).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Divinity or Corruption (current facing alignment) - Cooldown: 3 Turns"
        }},
        {"edge_of_twilight", new TooltipInfo(){
            Name = "Edge of Twilight",
            Description = "Deal 120% damage\n(if Divine, burn the target for 1 turn; if Corrupted, blind the target for 1 turn).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Divinity or Corruption (current facing alignment) - Cooldown: 3 Turns"
        }},
        {"nightfall", new TooltipInfo(){
            Name = "Edge of Twilight - Nightfall",
            Description = "Deal 135% damage and blind the target\nfor 1 turn (if Corrupted, increase damage bonuses to 150% and blind the target for 2 turns).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Divinity or Corruption (current facing alignment) - Cooldown: 3 Turns"
        }},
        {"break_of_dawn", new TooltipInfo(){
            Name = "Edge of Twilight - Break of Dawn",
            Description = "Deal 135% damage and burn the target\nfor 1 turn (if Divine, increase damage to 150% and burn the target for 2 turns).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Divinity or Corruption (current facing alignment) - Cooldown: 3 Turns"
        }},
        {"ability_talent_paladin_eclipse_boon_of_titans", new TooltipInfo(){
            Name = "Boon of Titans",
            Description = "Increase a target\'s damage by 15% for 3 turns (if Divine,\nheal for 7% of total HP. (if Corrupted, increase the buff to increase target\'s Stength\nand Intelligence by 25% for 4 turns).",
            AdditionalInfo = "Target: Self or Ally - Gain: 8 Divinity or Corruption (current facing alignment) - Cooldown: 5 Turns",
            BuffEffect = "Increase damage by 15% (if Corrupted, increase by 25%)."
        }},
        {"boon_of_titans", new TooltipInfo(){
            Name = "Boon of Titans",
            Description = "Increase a target\'s damage by 15% for 3 turns (if Divine, heal\nfor 7% of total HP. If Corrupted, increase the buff to increase target\'s Stength and\nIntelligence by 25% for 4 turns).",
            AdditionalInfo = "Target: Self or Ally - Gain: 8 Divinity or Corruption (current facing alignment) - Cooldown: 5 Turns",
            BuffEffect = "Increase damage by 15% (if Corrupted, increase by 25%)."
        }},
        {"balaneas_gift", new TooltipInfo(){
            Name = "Boon of Titans - Balaneas\' Gift",
            Description = "Increase a target\'s damage by 15% for 3 turns and heal\nfor 7% of total HP (if Divine, heal for 12% of total HP).",
            AdditionalInfo = "Target: Self or Ally - Gain: 8 Divinity or Corruption (current facing alignment) - Cooldown: 5 Turns",
            BuffEffect = "Increase damage by 15%."
        }},
        {"will_of_eos", new TooltipInfo(){
            Name = "Boon of Titans - Will of Eos",
            Description = "Increase a target\'s damage by 30% for 4 turns\n(if Corrupted, increase the buff duration to 5 turns).",
            AdditionalInfo = "Target: Self or Ally - Gain: 8 Divinity or Corruption (current facing alignment) - Cooldown: 5 Turns",
            BuffEffect = "Increase damage by 30%."
        }},
        {"ability_talent_paladin_eclipse_pray", new TooltipInfo(){
            Name = "Pray",
            Description = "Gain 15 points toward current facing alignment. If neutral, randomly assign alignment. If already aligned, do not lose points towards alignment for 2 turns.",
            AdditionalInfo = "Target: Self - Gain: 15 Divinity or Corruption (current facing alignment) - Cooldown: 6 Turns",
            BuffEffect = "(Divine/Corrupted status only) Do not lose points towards alignment."
        }},
        {"devote", new TooltipInfo(){
            Name = "Pray - Devote",
            Description = "Gain 20 Divinity. If already Divine, do not lose points towards Divinity for 3 turns.",
            AdditionalInfo = "Target: Self - Gain: 20 Divinity - Cooldown: 6 Turns",
            BuffEffect = "(Divine only) Do not divinity."
        }},
        {"renounce", new TooltipInfo(){
            Name = "Pray - Renounce",
            Description = "Gain 20 Corruption. If already Corrupted, do not lose points towards Corruption for 3 turns.",
            AdditionalInfo = "Target: Self - Gain: 20 Corruption - Cooldown: 6 Turns",
            BuffEffect = "(Corrupted status only) Do not lose corruption."
        }},
        {"ability_talent_paladin_desecrated_dark_shackles", new TooltipInfo(){
            Name = "Dark Shackles",
            Description = "Deal 125% damage over 3 turns\n(if Corrupted, increase the damage to 150% damage).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 6 Turns",
            DebuffEffect = "Every turn deal 41% damage (if Corrupted, increase damage to 50%)."
        }},
        {"dark_shackles", new TooltipInfo(){
            Name = "Dark Shackles",
            Description = "Deal 125% damage over 3 turns\n(if Corrupted, increase the damage to 150% damage).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 6 Turns",
            DebuffEffect = "Every turn deal 41% damage (if Corrupted, increase damage to 50%)."
        }},
        {"chainmasters_grudge", new TooltipInfo(){
            Name = "Dark Shackles - Chainmaster\'s Grudge",
            Description = "Deal 125% damage over 3 turns\nand disarm the target for 1 turn (if Corrupted, increase the damage to 150%\nand mark the target).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 5 Turns"
        }},
        {"suppressing_shadows", new TooltipInfo(){
            Name = "Dark Shackles - Suppressing Shadows",
            Description = "Deal 125% damage over 3 turns\nand stun the target for 1 turn (if Corrupted, increase the damage to 150% damage\nand silence the target on decay).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 6 Turns",
            DebuffEffect = "Every turn deal 41% damage (if Corrupted, increase damage to 50%)."
        }},
        {"ability_talent_paladin_desecrated_umbral_mist", new TooltipInfo(){
            Name = "Umbral Mist",
            Description = "Deal 40% damage to all enemies\n(if Corrupted, increase damage to 55%).",
            AdditionalInfo = "Target: Enemies - Gain: 6 Corruption - Cooldown: 6 Turns"
        }},
        {"umbral_mist", new TooltipInfo(){
            Name = "Umbral Mist",
            Description = "Deal 40% damage to all enemies\n(if Corrupted, increase damage to 55%).",
            AdditionalInfo = "Target: Enemies - Gain: 6 Corruption - Cooldown: 6 Turns"
        }},
        {"necrotic_fumes", new TooltipInfo(){
            Name = "Umbral Mist - Necrotic Fumes",
            Description = "Deal 40% damage to all enemies and poison all enemies twice\n(if Corrupted, increase damage to 55% and poison all enemies four times).",
            AdditionalInfo = "Target: Enemies - Gain: 6 Corruption - Cooldown: 6 Turns"
        }},
        {"voices_in_the_fog", new TooltipInfo(){
            Name = "Umbral Mist - Voices in the Fog",
            Description = "Deal 40% damage to all enemies and apply fear to all enemies for 1 turn\n(if Corrupted, increase damage to 55% and apply fear to all enemies for 2 turns).",
            AdditionalInfo = "Target: Enemies - Gain: 6 Corruption - Cooldown: 6 Turns"
        }},
        {"ability_talent_paladin_desecrated_drain_essence", new TooltipInfo(){
            Name = "Drain Essence",
            Description = "Deal 175% damage to target and take 10% of their damage for 3 turns (if Corrupted, increase damage to 200%).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 7 Turns",
            BuffEffect = "Increase damage by 10% of drained target\'s damage.",
            DebuffEffect = "Decrease damage by 10%."
        }},
        {"fracture", new TooltipInfo(){
            Name = "Drain Essence - Fracture",
            Description = "Deal 200% damage to target and take 10% of their damage for 3 turns (if Corrupted, increase damage to 250%).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 7 Turns",
            BuffEffect = "Increase damage by 10% of drained target\'s damage.",
            DebuffEffect = "Decrease damage by 10%."
        }},
        {"great_disparity", new TooltipInfo(){
            Name = "Drain Essence - Great Disparity",
            Description = "Deal 175% damage to target and take 15% of their damage for 5 turns (if Corrupted, increase damage to 200%).",
            AdditionalInfo = "Target: Enemy - Gain: 5 Corruption - Cooldown: 7 Turns",
            BuffEffect = "Increase damage by 15% of drained target\'s damage.",
            DebuffEffect = "Decrease damage by 15%."
        }},
        {"status_bleed", new TooltipInfo(){
            Name = "Bleeding",
            DebuffEffect = "Losing 3% of current health per stack of bleed."
        }},
        {"status_burn", new TooltipInfo(){
            Name = "Burned",
            DebuffEffect = "Losing 3% of maximum health per stack of burn."
        }},
        {"status_corrupted", new TooltipInfo(){
            Name = "Corrupted",
            BuffEffect = "Gained bonus when using Corrupted aligned abilities.\nBuff decays after reaching neutral alignment."
        }},
        {"status_disarm", new TooltipInfo(){
            Name = "Disarmed",
            DebuffEffect = "Cannot use basic attack."
        }},
        {"status_divine", new TooltipInfo(){
            Name = "Divine",
            BuffEffect = "Gained bonus when using Divine aligned abilities.\nBuff decays after reaching neutral alignment."
        }},
        {"status_fear", new TooltipInfo(){
            Name = "Fearing",
            DebuffEffect = "Cannot target enemy."
        }},
        {"status_mark", new TooltipInfo(){
            Name = "Marked",
            DebuffEffect = "Will take 50% extra damage from next damaging attack."
        }},
        {"status_poison", new TooltipInfo(){
            Name = "Poisoned",
            DebuffEffect = "Losing 0.75% of maximum health per stack of poison."
        }},
        {"status_resolute", new TooltipInfo(){
            Name = "Resolute",
            BuffEffect = "Damage, Defense and Crit Resist increased by 33%.\nShield is worth 10% of max HP."
        }},
        {"status_sleep", new TooltipInfo(){
            Name = "Sleeping",
            DebuffEffect = "Cannot use any actions."
        }},
        {"status_static", new TooltipInfo(){
            Name = "Static",
            DebuffEffect = "3 stacks of Static will result in a 1-turn Stun."
        }},
        {"status_silence", new TooltipInfo(){
            Name = "Silenced",
            DebuffEffect = "Cannot cast abilities or use consumables."
        }},
        {"status_stun", new TooltipInfo(){
            Name = "Stunned",
            DebuffEffect = "Channeling interrupted. Cannot cast abilities."
        }},
        {"status_taunt", new TooltipInfo(){
            Name = "Taunted",
            DebuffEffect = "Will automatically target the enemy who placed the taunt."
        }},
        {"status_valor", new TooltipInfo(){
            Name = "Valor",
            BuffEffect = "Damage, Defense and Crit Resist increased."
        }},
        {"rune_bash", new TooltipInfo(){
            Name = "Bash",
            Description = "Execute a powerful strike, guaranteed to hit."
        }},
        {"rune_blind", new TooltipInfo(){
            Name = "Blind",
            Description = "Land strikes on your opponent more accurately for 2 Turns",
            BuffEffect = "Hit chance increased.",
            DebuffEffect = "Decrease parry chance and hit chance by 1% for every stat point caster has in Luck. Crit chance is reduced to 0."
        }},
        {"rune_enflame", new TooltipInfo(){
            Name = "Enflame",
            Description = "Scorch your opponent with improved damage, and a chance to leave a nasty burn for 3 Turns"
        }},
        {"rune_escape_artist", new TooltipInfo(){
            Name = "Escape Artist",
            Description = "Increase parry chance for 3 Turns During this period also get a guaranteed dodge.",
            BuffEffect = "Increase parry chance by 30% and gain a 25% boost each to Agility and Charm."
        }},
        {"rune_ice_barrier", new TooltipInfo(){
            Name = "Ice Barrier",
            Description = "Gain a shield with a base value of 50 plus 1 for every stat point in Intelligence.",
            BuffEffect = "Shield has a base value of 50 plus 1 for every stat point in Intelligence."
        }},
        {"rune_stone_skin", new TooltipInfo(){
            Name = "Stone Skin",
            Description = "Summon your inner strength to become more resistant to attacks for 3 Turns",
            BuffEffect = "Increase defense by 50% of total Strength."
        }},
        {"rune_thorns", new TooltipInfo(){
            Name = "Thorns",
            Description = "Cover yourself in thorns to reflect a portion of incoming damage for 3 hits",
            BuffEffect = "Increase defense by 30%. When hit, 20% of the damage is instead applied to the attacker."
        }},
        {"blessed_waistband", new TooltipInfo(){
            Name = "Blessed Waistband",
            Description = "Gain 1 point towards your current affinity each turn (0 if neutral).",
            BuffEffect = "Gain 1 point towards your current affinity each turn (0 if neutral)."
        }},
        {"cragged_buckle", new TooltipInfo(){
            Name = "Cragged Buckle",
            Description = "Gain 3 Rage each turn.",
            BuffEffect = "Gain 3 Rage each turn."
        }},
        {"kings_girdle", new TooltipInfo(){
            Name = "King\'s Girdle",
            Description = "Lose 2 Resolve each turn.",
            BuffEffect = "Lose 2 Resolve each turn."
        }},
        {"prophetic_cincture", new TooltipInfo(){
            Name = "Prophetic Cincture",
            Description = "Gain an additional 1 Spirit at the start of every other turn.",
            BuffEffect = "Gain an additional 1 Spirit at the start of every other turn."
        }},
        {"sash_of_sorcery", new TooltipInfo(){
            Name = "Sash of Sorcery",
            Description = "Gain 2.5% of missing Mana each turn.",
            BuffEffect = "Gain 2.5% of missing Mana each turn."
        }},
        {"studded_strap", new TooltipInfo(){
            Name = "Studded Strap",
            Description = "Gain 3 Energy each turn.",
            BuffEffect = "Gain 3 Energy each turn."
        }},
        {"minor_damage_potion", new TooltipInfo(){
            Name = "Minor Damage Potion",
            Description = "Increase your damage by 25% for 6 Turns"
        }},
        {"basic_damage_potion", new TooltipInfo(){
            Name = "Basic Damage Potion",
            Description = "Increase your damage by 33% for 6 Turns"
        }},
        {"minor_health_potion", new TooltipInfo(){
            Name = "Minor Health Potion",
            Description = "Heals for 70HP."
        }},
        {"basic_health_potion", new TooltipInfo(){
            Name = "Basic Health Potion",
            Description = "Heals for 200HP."
        }},
        {"defend", new TooltipInfo(){
            Name = "Defend",
            Description = "Defend and receive a 5% bonus to defense for the turn."
        }},
        {"amber_amber_amber", new TooltipInfo(){
            Name = "3x Amber Set Bonus",
            BuffEffect = "Shields received are 10% more effective."
        }},
        {"diamond_diamond_diamond", new TooltipInfo(){
            Name = "3x Diamond Set Bonus",
            BuffEffect = "When this Raider\'s health first falls below 50%, they become untargetable by enemies for 2 turns."
        }},
        {"emerald_emerald_emerald", new TooltipInfo(){
            Name = "3x Emerald Set Bonus",
            BuffEffect = "At the end of your turn, recover 2% of your max health."
        }},
        {"garnet_garnet_garnet", new TooltipInfo(){
            Name = "3x Garnet Set Bonus",
            BuffEffect = "This Raider gains 10% increased health."
        }},
        {"onyx_onyx_onyx", new TooltipInfo(){
            Name = "3x Onyx Set Bonus",
            BuffEffect = "Resist 10% of all damage from incoming enemy abilities."
        }},
        {"sapphire_sapphire_sapphire", new TooltipInfo(){
            Name = "3x Sapphire Set Bonus",
            BuffEffect = "This Raider\'s abilities deal 10% increased damage."
        }},
   };
   
    /// <summary>
    /// Builds the full tooltip block: Name, a blank line, Description, a blank line, then
    /// AdditionalInfo, with each "\n\n" pair producing one empty line between sections. String
    /// concatenation treats a null operand as empty, so entries missing fields still yield a
    /// string. For "defend" the result is "Defend\n\nDefend and receive a 5% bonus to defense for
    /// the turn.\n\n", and for "status_bleed" it is "Bleeding" followed by four newline characters.
    /// A missing key is logged and answered with an empty string.
    /// </summary>
    public static string GetDescription(string key)
    {
        // TryGetValue checks for the key and fetches the entry in a single hash lookup. The key is
        // compared exactly, so it must already be in the stored lowercase snake_case form; unlike
        // GetTalentName, this method does not lowercase it. A null key makes the dictionary throw
        // ArgumentNullException instead of reaching the log line below.
        if (TooltipInfos.TryGetValue(key, out var toolTipInfo))
        {
            // For "brace" this gives "Brace", two newlines, the two-line description with its own
            // inner \n, two newlines, then "Cost: 15 Energy - Cooldown: 3 Turns". The separators
            // are added even when the neighbouring field is null, so the section layout stays
            // fixed for every entry.
            return toolTipInfo.Name + "\n\n" + toolTipInfo.Description + "\n\n" + toolTipInfo.AdditionalInfo;
        }
        // Reached only when the key is not in the table. Debug.Log writes an ordinary info-level
        // entry to the Unity console, not a warning or an error. The message includes the key
        // exactly as passed, so a wrong letter case or a misspelling shows up in the text. The
        // word talent appears in the message whatever kind of key was looked up.
        Debug.Log("No talent found in TooltipInfos that matches key of " + key);
        // A hit always returns at least the four separator newlines, so an empty result from this
        // method means the key was not found. Callers can use that as a miss check, and they can
        // still concatenate or display the result without a null check.
        return "";
    }
    
    /// <summary>
    /// Returns just the Description field, without the title or the extra info, so the caller gets
    /// the body alone. Logging on a miss is opt-in through shouldLogError, which defaults to false,
    /// so a call that passes only the key writes nothing to the console. On a hit the stored string
    /// comes back as is, which is null for entries that set no Description, such as any status_
    /// key. On a miss the result is an empty string.
    /// </summary>
    public static string GetDescriptionOnly(string key, bool shouldLogError = false)
    {
        // Same exact, case-sensitive match as in GetDescription: the key is not lowercased, and a
        // null key throws from TryGetValue before the logging choice is reached.
        if (TooltipInfos.TryGetValue(key, out var toolTipInfo))
        {
            // No separators or title are added; the text comes back with only its own embedded \n
            // breaks. For "hushwinds" the result is "Silence the enemy for 2 turns.", and for
            // "brace" it is two lines joined by a single \n.
            return toolTipInfo.Description;
        }
        // The miss is written to the log only when the caller passed true; the empty string
        // returned below is the same whether or not anything was logged.
        if (shouldLogError)
        {
            // Uses the same message text as GetDescription, so a miss looks the same in the
            // console whichever of the two methods reported it.
            Debug.Log("No talent found in TooltipInfos that matches key of " + key);
        }
        // Empty string for an unknown key, which differs from the null returned for a known key
        // whose Description is unset. A caller that treats both cases as having no text needs a
        // check that covers both, such as string.IsNullOrEmpty.
        return "";
    }
        
    /// <summary>
    /// Returns the BuffEffect text of an entry and never logs. There are three outcomes: the stored
    /// text for a key such as "imbue_weapon" ("Increase damage by 45%."); null for a known key that
    /// sets no BuffEffect, such as "magic_missiles"; and an empty string for an unknown key. The
    /// key is matched exactly, so "Imbue_Weapon" falls into the last case.
    /// </summary>
    public static string GetBuffEffectDescription(string key)
    {
        // ContainsKey followed by the indexer looks the key up twice. The indexer cannot throw
        // KeyNotFoundException here, because the check has just passed and no code in this class
        // removes entries. A null key still throws ArgumentNullException from ContainsKey.
        if (TooltipInfos.ContainsKey(key))
        {
            // Paired keys do not always agree on this field. "fury" returns "Gain 2 Rage at the
            // beginning of each turn.", while "ability_talent_barbarian_warlord_fury" returns
            // "Start adventures with 15 Rage.", so the key a caller passes decides which text is
            // shown.
            return TooltipInfos[key].BuffEffect;
        }
        // Unknown keys end here silently, including known names passed in a different letter case.
        return "";
    }    
    
    /// <summary>
    /// Counterpart of GetBuffEffectDescription for the DebuffEffect field: stored text on a hit,
    /// null when the entry sets none, an empty string on a miss, and never a log line. For
    /// "status_poison" it returns "Losing 0.75% of maximum health per stack of poison."; for
    /// "brace", which has only a buff text, it returns null.
    /// </summary>
    public static string GetDebuffEffectDescription(string key)
    {
        // Same double lookup and exact-case rule as the buff lookup, with the same
        // ArgumentNullException for a null key.
        if (TooltipInfos.ContainsKey(key))
        {
            // For "howl" this gives "Decrease hit chance by 35% and damage by 10%.", while the
            // buff lookup on the same key gives "Increase physical damage by 10%.", so one key can
            // feed both the negative and the positive line.
            return TooltipInfos[key].DebuffEffect;
        }
        // Empty string for an unknown key; a known key without a DebuffEffect returned null above
        // instead.
        return "";
    }
        
    /// <summary>
    /// Returns only the display title for a key, and is the one lookup that lowercases its input,
    /// so "Brace", "BRACE" and "brace" all give "Brace". It works for every entry in the table, not
    /// only abilities: "status_stun" gives "Stunned" and "rune_thorns" gives "Thorns". A miss
    /// returns an empty string without logging. A null key throws NullReferenceException from the
    /// ToLower call before the dictionary is reached.
    /// </summary>
    public static string GetTalentName(string key)
    {
        // ToLower follows the current culture's casing rules. It runs once here and again below,
        // so one hit builds two new strings and performs two dictionary lookups. Only letter case
        // is changed: a key written with spaces or hyphens in place of underscores still misses.
        if (TooltipInfos.ContainsKey(key.ToLower()))
        {
            // The title is returned as stored. For upgrade keys it includes the base ability, so
            // "shatter" gives "Shieldbreaker - Shatter", while
            // "ability_talent_barbarian_warlord_shieldbreaker" gives "Shieldbreaker".
            return TooltipInfos[key.ToLower()].Name;
        }
        // Reached for keys that are still unknown after lowercasing; nothing is logged, unlike
        // GetDescription.
        return "";
    }
}
