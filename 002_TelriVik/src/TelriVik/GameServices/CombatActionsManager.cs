/*
 * Keeps one CombatActionData entry per combat action key, downloads its animation and icon
 * sprites, and then serves those sprites and the action's cost and targeting to callers.
 * AddNewCombatAction picks a key and a URL-building path from the action type. Each path records
 * sprite URLs and a frame size on the entry and starts the entry's DownloadSprites coroutine. A
 * shared counter rises when a download is queued and falls in each download's completion callback,
 * so AllActionsProcessed reports when every queued download has finished. Attacks are stored per
 * participant as "attack-{combatId}", and the getters rebuild that same key from an action type
 * and an actor id.
 */
using System;
using System.Collections.Generic;
using TelriVik.Data;
using Extensions;
using TelriVik.GameConstants;
using Gameplay.Combat;
using UnityEngine;



namespace TelriVik.GameServices
{
    public class CombatActionsManager : MonoBehaviour
    {
        /// <summary>
        /// Keyed by action type, or by "attack-{combatId}" for attacks; a run_away entry maps to
        /// null, so every reader uses null-conditional access on the value.
        /// </summary>
        private Dictionary<string, CombatActionData> _combatActionsData;
        /// <summary>
        /// Number of entries whose sprite download has started but not yet called back; it is
        /// incremented before each setup call and decremented in the DownloadSprites callback.
        /// </summary>
        private int _combatActionToProcess;

        /// <summary>
        /// Example: adding two downloadable actions raises the counter to 2, and after both
        /// callbacks it is 0 again; run_away never changes it.
        /// </summary>
        public bool AllActionsProcessed() => _combatActionToProcess is 0;

        /// <summary>
        /// Creates a fresh dictionary and zeroes the counter; every other member dereferences the
        /// dictionary, so this has to be called first.
        /// </summary>
        public void Initialize()
        {
            _combatActionsData = new Dictionary<string, CombatActionData>();
            _combatActionToProcess = 0;
        }

        /// <summary>
        /// Empties the cached actions so they are added and downloaded again next time; the
        /// pending-download counter is left as it is.
        /// </summary>
        public void ClearData()
        {
            _combatActionsData.Clear();
        }

        #region Getters
        /// <summary>
        /// Returns the downloaded animation frames, or null with an error log when the key was
        /// never added; a run_away entry returns null without logging.
        /// </summary>
        public Sprite[] GetCombatAnimation(string actionKey)
        {
            if(_combatActionsData.ContainsKey(actionKey))
            {
                return _combatActionsData[actionKey]?.AnimationSprites;
            }

            else
            {
                Debug.LogError($"{actionKey} animations not downloaded");
                return null;
            }
        }

        /// <summary>
        /// Unlike the other getters, this returns null silently for an unknown key, for run_away,
        /// or for an entry whose Icon is null.
        /// </summary>
        public Sprite GetCombatIcon(string actionKey)
        {
            if(_combatActionsData.ContainsKey(actionKey) && _combatActionsData[actionKey]?.Icon != null)
            {
                return _combatActionsData[actionKey].Icon;
            }

            return null;
        }

        /// <summary>
        /// Returns the entry's ResourceCost; an unknown key logs an error and yields 0, and a
        /// run_away entry also yields 0.
        /// </summary>
        public float GetCombatActionEnergy(string actionKey)
        {
            if(_combatActionsData.ContainsKey(actionKey))
            {
                return _combatActionsData[actionKey]?.ResourceCost ?? 0;
            }
            
            else
            {
                Debug.LogError($"{actionKey} has not been set up");
                return 0;
            }
        }
        
        public Enums.ETargetType GetActionTargetType(string actionType, string actorID)
        {
            // Rebuilds the storage key: actionType "attack" with actorID "7" gives "attack-7",
            // which matches the key AddNewCombatAction builds from combatId; any other type is
            // used unchanged.
            var key = actionType == Enums.ECombatActionType.attack.ToString() ? actionType + "-" + actorID : actionType;

            // Only a null actionType reaches this branch, because the attack comparison fails for
            // null and the key stays null; enemy is returned before the dictionary lookup.
            if (key is null)
            {
                return Enums.ETargetType.enemy;
            }
            
            // A run_away entry is stored with null data, so it falls back to enemy.
            if(_combatActionsData.ContainsKey(key))
            {
                return _combatActionsData[key]?.TargetType ?? Enums.ETargetType.enemy;
            }

            // An unknown key is logged and falls back to enemy, so callers always get a usable
            // target type.
            Debug.LogError($"{key} has not been set up");
            return Enums.ETargetType.enemy;
        }

        public Enums.ETargetScope GetActionTargetScope(string actionType, string actorID)
        {
            var key = actionType == Enums.ECombatActionType.attack.ToString() ? actionType + "-" + actorID : actionType;
            
            if(_combatActionsData.ContainsKey(key))
            {
                // An entry with null data (run_away) falls back to single scope; an unknown key is
                // logged below and also returns single.
                return _combatActionsData[key]?.TargetScope ?? Enums.ETargetScope.single;
            }
                        
            Debug.LogError($"{key} has not been set up");
            return Enums.ETargetScope.single;
        }
        
        /// <summary>
        /// Returns an action's optional secondary targeting as a pair of nullables; an unknown key
        /// logs an error and returns (null, null).
        /// </summary>
        public (Enums.ETargetType? secondaryTargetType, Enums.ETargetScope? secondaryTargetScope) GetSecondaryTargetTypeAndScope(string actionType, string actorID)
        {
            var key = actionType == Enums.ECombatActionType.attack.ToString() ? actionType + "-" + actorID : actionType;
            
            if(_combatActionsData.ContainsKey(key))
            {
                // A run_away entry is stored as null, so both parts are null for it.
                return (_combatActionsData[key]?.SecondaryTargetType, _combatActionsData[key]?.SecondaryTargetScope);
            }

            Debug.LogError($"{key} has not been set up");
            return (null, null);
        }
        #endregion

        #region Setters
        /// <summary>
        /// Registers an action and starts its sprite download once per key; a key that is already
        /// present returns at once, so repeated calls do not queue duplicate downloads. Attacks are
        /// never stored under the bare "attack" key, so the attack branch tests its own
        /// per-participant key.
        /// </summary>
        public void AddNewCombatAction(CombatAction action, ParticipantView participant)
        {
            if(_combatActionsData.ContainsKey(action.type))
            {
                return;
            }
            
            // run_away is stored with null data and no download, so it never touches the counter.
            if (action.type == Enums.ECombatActionType.run_away.ToString())
            {
                _combatActionsData.Add(action.type, null);
                return;
            }

            //If is an attack, we can repeat for slot type. So this ensures which animation needes to be downloaded
            if (action.type == Enums.ECombatActionType.attack.ToString())
            {
                // Each participant gets its own attack entry, because the animation and icon
                // depend on that participant's main-hand gear; a second attack from the same
                // participant is skipped.
                if (!_combatActionsData.ContainsKey($"attack-{participant.combatId}"))
                {
                    _combatActionToProcess++;
                    _combatActionsData.Add($"attack-{participant.combatId}", new CombatActionData(action));
                    SetUpAttackActionAnimation($"attack-{participant.combatId}", 
                                                                participant.GetEquippedSlotGearType(ESlot.Main_Hand), 
                                                                participant.GetEquippedItemInSlotInternalName(ESlot.Main_Hand));
                }
            }
            else if(action.type.Length > 5 && action.type.Substring(0, 6) == "status")
            {
                // Covers types whose first six characters are "status", e.g. "status_divine"; the
                // length test keeps Substring(0, 6) from throwing on shorter types.
                _combatActionToProcess++;
                _combatActionsData.Add(action.type, new CombatActionData(action));
                // Aura statuses get both an animation and an icon; other statuses only get an
                // icon.
                if (CheckIfIsAura(action.type))
                {
                    SetUpGenericActionAnimation(action.type);
                }
                else {
                    SetUpGenericEffectActionAnimation(action.type);
                }
            }
            
            //We don't upload the different bash weapon types, so they are hardcoded
            else if(action.type == Enums.ECombatActionType.rune_bash.ToString())
            {
                if(action.type.Contains("summon") || action.type.Contains("transform"))
                {
                    _combatActionToProcess++;
                    _combatActionsData.Add(action.type, new CombatActionData(action));
                    SetUpGenericActionAnimation(action.type);
                }

                else
                {
                    _combatActionToProcess++;
                    _combatActionsData.Add(action.type, new CombatActionData(action));
                    // rune_bash takes its animation from the participant's main-hand gear, like a
                    // basic attack, and its icon from its own key.
                    SetUpBashActionAnimation(action.type, 
                                                            participant.GetEquippedSlotGearType(ESlot.Main_Hand),
                                                            participant.GetEquippedItemInSlotInternalName(ESlot.Main_Hand));
                }
                
            }

            else
            {
                // Every other type, such as abilities, runes, potions and mob attacks, gets its
                // URLs from the hardcoded tables below, keyed by the type name.
                _combatActionToProcess++;
                _combatActionsData.Add(action.type, new CombatActionData(action));
                SetUpGenericActionAnimation(action.type);
            }
        }
        
        /// <summary>
        /// A hypothetical gear type "axe" gives RAIDER_ATTACK_AXE.png under the Battle folder; a
        /// gear type equal to the lower-case form EnumToLowerString gives for EGearType.None gives
        /// RAIDER_ATTACK_BASIC.png.
        /// </summary>
        private void SetUpAttackActionAnimation(string actionKey, string gearType, string internalName)
        {   
            var gearTypeUrl = gearType == Enums.EGearType.None.EnumToLowerString() ? "BASIC" : gearType.ToUpper();

            var actionSpriteUrl = AssetsConstants.Battle + $"RAIDER_ATTACK_{gearTypeUrl}.png";
            var iconSpriteUrl = AssetsConstants.Icon + $"{internalName}_ICON.png";
            // ESlot.None.ToString().ToLower() is "none". An item name equal to it swaps the gear
            // animation for ATTACK_SLASH_1.png and sets no icon URL. A null item name passes this
            // test and gets the gear animation with a null icon URL.
            if(internalName != ESlot.None.ToString().ToLower())
            {
                _combatActionsData[actionKey].SetSpritesURL(actionSpriteUrl, internalName is not null ? iconSpriteUrl : null);
            }
            else
            {
                actionSpriteUrl = AssetsConstants.Battle + $"ATTACK_SLASH_1.png";
                _combatActionsData[actionKey].SetAnimationSpriteURL(actionSpriteUrl);
            }
            // Attack keys are not in HardcodedCustomSpriteSize's table, so attacks always use the
            // default 64x64 frame.
            _combatActionsData[actionKey].SetCustomSpriteFrameSize(HardcodedCustomSpriteSize(actionKey));
            // The callback lowers the shared counter when this entry's download finishes; that is
            // what lets AllActionsProcessed return true.
            StartCoroutine(_combatActionsData[actionKey].DownloadSprites(() =>
            {
                _combatActionToProcess--;
            }));
        }
        
        /// <summary>
        /// Sets the animation and icon URLs from the hardcoded tables; for a mob attack key the
        /// icon URL is null, because HardcodedIconURL has no rule for it.
        /// </summary>
        private void SetUpGenericActionAnimation(string actionKey)
        {
            _combatActionsData[actionKey].SetSpritesURL(HardcodedSpriteSheetURL(actionKey), HardcodedIconURL(actionKey));
            _combatActionsData[actionKey].SetCustomSpriteFrameSize(HardcodedCustomSpriteSize(actionKey));
            StartCoroutine(_combatActionsData[actionKey].DownloadSprites(() =>
            {
                _combatActionToProcess--;
            }));
        }

        /// <summary>
        /// Sets only the icon URL, so a non-aura status downloads an icon and no animation; the
        /// counter is still decremented when it completes.
        /// </summary>
        private void SetUpGenericEffectActionAnimation(string actionKey)
        {
            _combatActionsData[actionKey].SetIconSpriteURL(HardcodedIconURL(actionKey));
            StartCoroutine(_combatActionsData[actionKey].DownloadSprites(() =>
            {
                _combatActionToProcess--;
            }));
        }

        /// <summary>
        /// Uses the same gear-based animation as an attack, but the icon comes from the action key,
        /// so rune_bash gives RUNE_BASH_ICON.png under the Icon folder; there is no fallback for an
        /// item named "none".
        /// </summary>
        private void SetUpBashActionAnimation(string actionKey, string gearType, string internalName)
        {
            var gearTypeUrl = gearType == Enums.EGearType.None.EnumToLowerString() ? "BASIC" : gearType.ToUpper();
            
            var actionSpriteUrl = AssetsConstants.Battle + $"RAIDER_ATTACK_{gearTypeUrl}.png";
            var iconSpriteUrl = AssetsConstants.Icon + $"{actionKey.ToUpper()}_ICON.png";
            
            _combatActionsData[actionKey].SetSpritesURL(actionSpriteUrl, iconSpriteUrl);
            _combatActionsData[actionKey].SetCustomSpriteFrameSize(HardcodedCustomSpriteSize(actionKey));
            
            StartCoroutine(_combatActionsData[actionKey].DownloadSprites(() =>
            {
                _combatActionToProcess--;
            }));
        }
        #endregion

        #region Hardcoded values
        /// <summary>
        /// Maps an action key to its sprite-sheet URL. The ten listed abilities live in the
        /// Abilities folder with an ABILITY_ prefix, e.g. "brace" gives ABILITY_BRACE.png, and both
        /// health potions share a single heal effect.
        /// </summary>
        private static string HardcodedSpriteSheetURL(string actionKey)
        {
            switch (actionKey)
            {
                case "battle_cry":
                case "brace":
                case "counterattack":
                case "draining_strike":
                case "imbue_weapon":
                case "magic_armor":
                case "magic_missiles":
                case "sharp_eyes":
                case "sneak":
                case "sure_strike":
                    return AssetsConstants.Abilities + $"ABILITY_{actionKey.ToUpper()}.png";
                case "basic_health_potion":
                case "minor_health_potion":
                    return AssetsConstants.Battle + "EFFECT_ITEM_MINOR_HEAL.png";
                
                // The talent abilities, the listed runes, defend, the damage potions and the
                // summon/transform keys all share the one return below: the upper-cased key under
                // Battle, e.g. "rune_blind" gives RUNE_BLIND.png.
                case "ability_talent_barbarian_berserker_bloodthirst" or "ability_talent_barbarian_berserker_reckless_attack" or "ability_talent_barbarian_berserker_slayer" or
                    "ability_talent_barbarian_juggernaut_feel_no_pain" or "ability_talent_barbarian_juggernaut_calloused_hide" or "ability_talent_barbarian_juggernaut_grodan_conditioning" or
                    "ability_talent_barbarian_warlord_fury" or "ability_talent_barbarian_warlord_howl" or "ability_talent_barbarian_warlord_shieldbreaker" or
                    "ability_talent_druid_aurora_moons_blessing" or "ability_talent_druid_aurora_spirit_needle" or
                    "ability_talent_druid_beast_master_wolf_spirit" or "ability_talent_druid_beast_master_summon_falcon" or
                    "ability_talent_druid_nature_natures_salve" or "ability_talent_druid_nature_willows_embrace" or
                    "ability_talent_knight_defender_grit" or
                    "ability_talent_knight_hero_charge" or "ability_talent_knight_hero_sigil_of_valor" or
                    "ability_talent_knight_vanguard_rend" or "ability_talent_knight_vanguard_siphoning_strike" or
                    "ability_talent_paladin_desecrated_dark_shackles" or "ability_talent_paladin_desecrated_umbral_mist" or "ability_talent_paladin_desecrated_drain_essence" or
                    "ability_talent_paladin_eclipse_boon_of_titans" or "ability_talent_paladin_eclipse_edge_of_twilight" or "ability_talent_paladin_eclipse_pray" or
                    "ability_talent_paladin_hallowed_blessed_shield" or "ability_talent_paladin_hallowed_smite" or "ability_talent_paladin_hallowed_lightmending" or
                    "ability_talent_rogue_assassin_lethal_antidote" or "ability_talent_rogue_assassin_razorstorm" or "ability_talent_rogue_assassin_venomous_coating" or
                    "ability_talent_rogue_duelist_exploit" or "ability_talent_rogue_duelist_lacerate" or
                    "ability_talent_rogue_trapper_net_trap" or "ability_talent_rogue_trapper_smoke_bomb" or "ability_talent_rogue_trapper_snatch" or 
                    "ability_talent_wizard_arcane_spellblade" or
                    "ability_talent_wizard_alteration_mirage" or "ability_talent_wizard_alteration_silence" or 
                    "ability_talent_wizard_destruction_magic_blast" or "ability_talent_wizard_destruction_pyrokinesis":
                    
                case "rune_blind" or "rune_enflame" or "rune_escape_artist" or "rune_ice_barrier" or "rune_stone_skin" or "rune_thorns":
                    
                case "defend":
                case "basic_damage_potion":
                case "minor_damage_potion":
                    
                case "summon_caster" or "summon_target" or"transform_caster" or "transform_target":
                    return AssetsConstants.Battle + $"{actionKey.ToUpper()}.png";
                
                default:
                    // An unlisted key containing "ability", "rune" or "status" follows the same
                    // Battle rule; anything else is treated as a mob attack, e.g. "bite" gives
                    // MOB_ATTACK_BITE.png under MobAttacks.
                    if (actionKey.Contains("ability") || actionKey.Contains("rune") || actionKey.Contains("status"))
                    {
                        return AssetsConstants.Battle + $"{actionKey.ToUpper()}.png";
                    }
                    return AssetsConstants.MobAttacks + $"MOB_ATTACK_{actionKey.ToUpper()}.png";
            }
        } 
        
        /// <summary>
        /// Maps an action key to its icon URL, or returns null when no rule matches.
        /// </summary>
        private static string HardcodedIconURL(string actionKey)
        {
            switch (actionKey)
            {
                case "battle_cry":
                case "brace":
                case "counterattack":
                case "draining_strike":
                case "imbue_weapon":
                case "magic_armor":
                case "magic_missiles":
                case "sharp_eyes":
                case "sneak":
                case "sure_strike":
                    return AssetsConstants.Icon + $"ABILITY_{actionKey.ToUpper()}_ICON.png";
                
                // These keys use the upper-cased key under Icon, with no _ICON suffix.
                case "amber_amber_amber":
                case "diamond_diamond_diamond":
                case "emerald_emerald_emerald":
                case "garnet_garnet_garnet":
                case "onyx_onyx_onyx":
                case "sapphire_sapphire_sapphire":
                case "blessed_waistband":
                case "cragged_buckle":
                case "kings_girdle":
                case "prophetic_cincture":
                case "sash_of_sorcery":
                case "studded_strap":
                    return AssetsConstants.Icon + $"{actionKey.ToUpper()}.png";
                
                // Potion icons come from the Currencies folder and keep the key's case, e.g.
                // "minor_health_potion" gives minor_health_potion_bridge.png.
                case "basic_damage_potion":
                case "minor_damage_potion":
                case "basic_health_potion":
                case "minor_health_potion":
                    return AssetsConstants.Currencies + $"{actionKey}_bridge.png";
                
                // damage_buff reuses the basic damage potion's icon.
                case "damage_buff":
                    return AssetsConstants.Currencies + "basic_damage_potion_bridge.png";

                case "defend" or
                    //Berserker
                    "ability_talent_barbarian_berserker_bloodthirst" or "ability_talent_barbarian_berserker_reckless_attack" or "ability_talent_barbarian_berserker_slayer" or
                    //Juggernaut
                    "ability_talent_barbarian_juggernaut_feel_no_pain" or "ability_talent_barbarian_juggernaut_calloused_hide" or "ability_talent_barbarian_juggernaut_grodan_conditioning" or
                    //Warlord
                    "ability_talent_barbarian_warlord_fury" or "ability_talent_barbarian_warlord_howl" or "ability_talent_barbarian_warlord_shieldbreaker" or
                    //Aurora
                    "ability_talent_druid_aurora_moons_blessing" or "ability_talent_druid_aurora_spirit_needle" or
                    //Beast Master
                    "ability_talent_druid_beast_master_wolf_spirit" or "ability_talent_druid_beast_master_summon_falcon" or
                    //Nature
                    "ability_talent_druid_nature_natures_salve" or "ability_talent_druid_nature_willows_embrace" or
                    //Defender
                    "ability_talent_knight_defender_grit" or
                    //Hero
                    "ability_talent_knight_hero_charge" or "ability_talent_knight_hero_sigil_of_valor" or
                    //Vanguard
                    "ability_talent_knight_vanguard_rend" or "ability_talent_knight_vanguard_siphoning_strike" or
                    //Desecrated
                    "ability_talent_paladin_desecrated_dark_shackles" or "ability_talent_paladin_desecrated_umbral_mist" or "ability_talent_paladin_desecrated_drain_essence" or
                    //Eclipse
                    "ability_talent_paladin_eclipse_boon_of_titans" or "ability_talent_paladin_eclipse_edge_of_twilight" or "ability_talent_paladin_eclipse_pray" or
                    //Hallowed
                    "ability_talent_paladin_hallowed_blessed_shield" or "ability_talent_paladin_hallowed_smite" or "ability_talent_paladin_hallowed_lightmending" or
                    //Assassin
                    "ability_talent_rogue_assassin_lethal_antidote" or "ability_talent_rogue_assassin_razorstorm" or "ability_talent_rogue_assassin_venomous_coating" or
                    //Duelist
                    "ability_talent_rogue_duelist_exploit" or "ability_talent_rogue_duelist_lacerate" or
                    //Trapper
                    "ability_talent_rogue_trapper_net_trap" or "ability_talent_rogue_trapper_smoke_bomb" or "ability_talent_rogue_trapper_snatch" or 
                    //Arcane
                    "ability_talent_wizard_arcane_spellblade" or
                    //Alteration
                    "ability_talent_wizard_alteration_mirage" or "ability_talent_wizard_alteration_silence" or 
                    //Destruction
                    "ability_talent_wizard_destruction_magic_blast" or "ability_talent_wizard_destruction_pyrokinesis":
                    return AssetsConstants.Icon + $"{actionKey.ToUpper()}.png";
                
                default:
                    // The "ability"/"status" test runs before the "rune" test, so a key containing
                    // both "ability" and "rune" gets no _ICON suffix; a plain "rune_x" gives
                    // RUNE_X_ICON.png.
                    if (actionKey.Contains("ability") || actionKey.Contains("status"))
                    {
                        return AssetsConstants.Icon + $"{actionKey.ToUpper()}.png";
                    }

                    if (actionKey.Contains("rune"))
                    {
                        return AssetsConstants.Icon + $"{actionKey.ToUpper()}_ICON.png";
                    }
                    
                    // Keys that match no rule, such as mob attacks, have no icon URL.
                    return null;
            }
        } 
        
        /// <summary>
        /// Converts trait names in order with the ToEnum extension; a null list yields an empty
        /// list rather than null.
        /// </summary>
        private static List<Enums.ETraits> TraitsStringsToEnums(List<string> traitsList)
        {
            var traits = new List<Enums.ETraits>();

            if(traitsList is null)
            {
                return traits;
            }

            foreach (var t in traitsList)
            {
                var value = t.ToEnum<Enums.ETraits>();
                traits.Add(value);
            }

            return traits;
        }

        /// <summary>
        /// Looks up actionKey among the first raider participant's actions in the current dungeon
        /// response; it returns the first match with a non-null energy cost, cast to int, or 0 when
        /// none matches.
        /// </summary>
        private int HardcodedEnergy(string actionKey)
        {
            foreach (var action in GameManager.Dungeon.CurrentResponse.raiderParticipants[0].actions)
            {
                if (action.type == actionKey && action.energyCost != null)
                {
                    return (int)action.energyCost;
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Frame size set on each entry through SetCustomSpriteFrameSize: the listed runes have
        /// their own sizes, e.g. rune_ice_barrier uses 32x32, and every other key, attacks
        /// included, uses 64x64.
        /// </summary>
        private static Vector2 HardcodedCustomSpriteSize(string actionKey)
        {
            switch (actionKey)
            {
                case "rune_blind":
                    return new Vector2(48, 64);
                
                case "rune_enflame":
                case "rune_thorns":
                    return new Vector2(64, 64);
                
                case "rune_escape_artist":
                    return new Vector2(32, 48);
                
                case "rune_ice_barrier":
                    return new Vector2(32, 32);
                    
                case "rune_stone_skin":
                    return new Vector2(32, 48);

                default:
                    var vector = new Vector2(64, 64);
                    return vector;
            }
        }

        /// <summary>
        /// Only these three statuses count as auras and get a full animation download in
        /// AddNewCombatAction.
        /// </summary>
        private bool CheckIfIsAura(string actionType) => actionType is "status_divine" or "status_corrupted" or "status_resolute";
        
        #endregion
    }
}
