/*
 * Turns combat data into player-facing log text. Extension methods on the state response find a
 * main-hand weapon, either for the participant whose turn it is, taken from
 * CombatManager.Instance, or for the first member of party2 in the response. Extension methods on
 * ChangeView parse string codes (talent, action type, effect type) into enums with ToEnum. They
 * map each known value to a fixed phrase or to a sentence built from the actor and target names,
 * and return an empty string for anything unmapped. A static pool of heal quips supplies random
 * flavour lines.
 */
using System.Collections.Generic;
using TelriVik.Data;
using Gameplay.Combat;
using UnityEngine;


namespace Extensions
{
    public static class CombatLogHelper
    {
        /// <summary>
        /// Pool of seven heal quips read only by GetRandomHealString, which picks uniformly, so
        /// entries can be added or removed without touching any other code.
        /// </summary>
        private static readonly List<string> HealStrings = new List<string>
        {
            "Mmm, mmm, good!",
            "Now that's what I call fast and fresh.",
            "My power is growing! Or is that something else?",
            "I'm back, baby!",
            "Your attacks never bothered me, anyway.",
            "I'm really more of a rye guy...",
            "Things were starting to look grim..."
        };


        /// <summary>
        /// The response argument only makes this callable as an extension; the actor is whatever
        /// participant CombatManager reports for the current turn, not anything read from the
        /// response.
        /// </summary>
        public static bool ActorHasWeaponEquipped(this InstanceEventGetStateResponse response)
        {
            var actor = CombatManager.Instance.GetParticipantViewForCurrentTurn();
            // No current-turn participant counts as having no weapon, so this returns false rather
            // than reading equippedItems.
            if (actor == null) return false;
            // Returns true at the first main-hand item, so later items are not inspected.
            foreach (var item in actor.equippedItems)
            {
                // Slot strings are compared in lower case: ESlot.Main_Hand becomes "main_hand"
                // through EnumToLowerString, and the comparison is case-sensitive, so a slot
                // stored in any other casing would not match.
                if (item.slot == ESlot.Main_Hand.EnumToLowerString())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same slot test as ActorHasWeaponEquipped, but returns the first main-hand item itself,
        /// or null when none is equipped.
        /// </summary>
        public static Item ActorEquippedWeapon(this InstanceEventGetStateResponse response)
        {
            // Precondition: a current-turn participant must exist, since actor.equippedItems is
            // read directly; ActorHasWeaponEquipped can be called first to confirm it.
            var actor = CombatManager.Instance.GetParticipantViewForCurrentTurn();
            foreach (var item in actor.equippedItems)
            {
                if (item.slot == ESlot.Main_Hand.EnumToLowerString())
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the two methods above, this reads the opponent from the response rather than from
        /// CombatManager.
        /// </summary>
        public static Item OpponentEquippedWeapon(this InstanceEventGetStateResponse response)
        {
            // The opponent is taken to be the first entry of party2, so party2 must hold at least
            // one participant; other members of that party are never examined.
            var opponent = response.eventData.party2[0];
            foreach (var item in opponent.equippedItems)
            {
                if (item.slot == ESlot.Main_Hand.EnumToLowerString())
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the clause describing an attack's extra effect. A supplied subtalent takes
        /// priority: if its parsed value matches the talent table, that sentence is returned at
        /// once and the action type is never looked at. Otherwise the change's action type picks
        /// the clause, and an action type with no case yields an empty string.
        /// </summary>
        public static string GetAdditionalAttackEffectText(this ChangeView change, string targetName, string classSubTalentType = null)
        {
            // Starts empty, so each action-type case below contributes exactly one phrase to the
            // result.
            var effectText = "";
            // A null subtalent skips the talent table entirely and goes straight to the action
            // type.
            if (classSubTalentType != null)
            {
                // ToEnum ignores case; for text that names no talent it logs a warning and yields
                // the enum's default value, which then goes through the switch like any other
                // value.
                var subTalent = classSubTalentType.ToEnum<Enums.EClassTalent>();
                // Logged on every call that passes a subtalent, whether or not it matches a case.
                Debug.Log("GetAdditional: subTalent: " + subTalent);
                // Talents with no case here fall out of the switch and continue to the action-type
                // lookup below instead of returning.
                switch (subTalent)
                {
                    case Enums.EClassTalent.sear:
                        return "sending a burning blast of retribution down on their enemy.";
                    case Enums.EClassTalent.luminescence:
                        return "sending a blinding blast of retribution down on their enemy.";
                    case Enums.EClassTalent.balaneas_gift:
                        return "calling upon the help of the Titans to heal and increase power.";
                    case Enums.EClassTalent.will_of_eos:
                        return "calling upon the help of the Titans to further increase power.";
                    case Enums.EClassTalent.necrotic_fumes:
                        return "spreading a thick mist to choke and poison all enemies on the field.";
                    case Enums.EClassTalent.voices_in_the_fog:
                        return "spreading a thick mist to choke all enemies on the field and cast fear on them.";
                    // knightly_cadence and steadfast, like several neighbouring pairs
                    // (steady_blade and heavy_swing, smolder and scorch, and others), return
                    // identical text, so a wording change has to be made in each case of the pair.
                    case Enums.EClassTalent.knightly_cadence:
                        return "marking their body with a sigil to increase their power.";
                    case Enums.EClassTalent.steadfast:
                        return "marking their body with a sigil to increase their power.";
                    case Enums.EClassTalent.steady_blade:
                        return "gaining valor for their brave efforts.";
                    case Enums.EClassTalent.heavy_swing:
                        return "gaining valor for their brave efforts.";
                    case Enums.EClassTalent.words_cut_deeper:
                        return "forcing all enemies to target them when using offensive attacks and abilities.";
                    case Enums.EClassTalent.intimidation_technique:
                        return "forcing all enemies to target them when using offensive attacks and abilities.";
                    case Enums.EClassTalent.smolder:
                        return "using fire magic to burn and deal damage.";
                    case Enums.EClassTalent.scorch:
                        return "using fire magic to burn and deal damage.";
                    case Enums.EClassTalent.bolt:
                        return "dealing direct damage with a shock.";
                    // shock and bolt are separate cases; only shock's clause describes a double
                    // hit.
                    case Enums.EClassTalent.shock:
                        return "shocking them twice.";
                    case Enums.EClassTalent.durable_duplicate:
                        return "summoning a mirror image to attack and confuse opponents.";
                    case Enums.EClassTalent.triplicate:
                        return "summoning a mirror image to attack and confuse opponents.";
                    case Enums.EClassTalent.wide_awake:
                        return "putting their enemy to sleep.";
                    case Enums.EClassTalent.stasis:
                        return "putting their enemies to sleep and falling asleep in the process.";
                    case Enums.EClassTalent.runic_edge:
                        return "augmenting their basic attacks with magic.";
                    case Enums.EClassTalent.mana_leech:
                        return
                            "augmenting their basic attacks with magic and stealing back some of their opponent's life force as mana whenever the blade hits.";
                    case Enums.EClassTalent.alchemic_gift:
                        return "preparing their rune so it can be cast again.";
                    case Enums.EClassTalent.refresh:
                        return "preparing their rune so it can be cast again.";
                    case Enums.EClassTalent.spirit_whisper:
                        return "silencing the enemy and gaining more spirit.";
                    case Enums.EClassTalent.piercing_light:
                        return "calling upon nature to deal a piercing shot that blinds their opponent.";
                    case Enums.EClassTalent.watchers_protection:
                        return "using nature to increase their power and remove fear, disarm, sleep, and silence.";
                }
            }

            // Reached when no subtalent was passed or when it matched none of the talent cases; a
            // null actionType becomes the enum default without a warning.
            var type = change.actionType.ToEnum<Enums.ECombatActionType>();
            switch (type)
            {
                // The only case that names the target and branches. With targetName "Goblin" and
                // additionalEffectAdded true the result is "Goblin has been burned this turn and
                // for an additional 2 more turns!"; with false it is "Goblin managed to avoid
                // getting burned!".
                case Enums.ECombatActionType.rune_enflame:
                    // The trailing space separates the name from whichever phrase the flag selects
                    // next.
                    effectText += targetName + " ";
                    effectText += change.additionalEffectAdded
                        ? "has been burned this turn and for an additional 2 more turns!"
                        : "managed to avoid getting burned!";
                    break;
                
                // Each remaining case appends one fixed clause and ignores targetName; several
                // repeat sentences from the talent table above, so wording edits may need making
                // in both switches.
                case Enums.ECombatActionType.ability_talent_paladin_hallowed_smite:
                    effectText += "sending a blast of retribution down on their enemy.";
                    break;
                case Enums.ECombatActionType.ability_talent_barbarian_berserker_slayer:
                    effectText += "aiming for a deadly strike.";
                    break;
                case Enums.ECombatActionType.ability_talent_druid_nature_willows_embrace:
                    effectText += "using nature to increase their power.";
                    break;
                case Enums.ECombatActionType.ability_talent_druid_nature_moya_plant:
                    effectText += "summoning a moya plant to give them spirit each turn.";
                    break;
                case Enums.ECombatActionType.ability_talent_druid_beast_master_summon_falcon:
                    effectText += "bringing a friend to the battle.";
                    break;
                case Enums.ECombatActionType.ability_talent_druid_beast_master_aspect_of_the_monkey_sage:
                    effectText += "transforming into the monkey sage form.";
                    break;
                case Enums.ECombatActionType.ability_talent_druid_aurora_spirit_needle:
                    effectText += "calling upon nature to deal a piercing shot at their opponent.";
                    break;
                case Enums.ECombatActionType.ability_talent_druid_aurora_hushwinds:
                    effectText += "silencing the enemy.";
                    break;
                case Enums.ECombatActionType.ability_talent_paladin_eclipse_edge_of_twilight:
                    effectText += "dealing a mix of magical and physical damage.";
                    break;
                case Enums.ECombatActionType.ability_talent_paladin_hallowed_lightmending:
                    effectText += "healing them with holy magic";
                    break;
                case Enums.ECombatActionType.ability_talent_paladin_eclipse_boon_of_titans:
                    effectText += "calling upon the help of the Titans to increase power";
                    break;
                case Enums.ECombatActionType.ability_talent_paladin_eclipse_pray:
                    effectText += "leaning further into their alignment";
                    break;
                case Enums.ECombatActionType.ability_talent_paladin_desecrated_drain_essence:
                    effectText += "sapping some of their strength and intelligence";
                    break;
                case Enums.ECombatActionType.ability_talent_paladin_desecrated_umbral_mist:
                    effectText += "spreading a thick mist to choke all enemies on the field";
                    break;
                case Enums.ECombatActionType.ability_talent_knight_vanguard_siphoning_strike:
                    effectText += "recovering some of the damage as health";
                    break;
                case Enums.ECombatActionType.ability_talent_knight_hero_charge:
                    effectText += "stunning their opponent after a merciless attack.";
                    break;
                case Enums.ECombatActionType.ability_talent_knight_defender_grit:
                    effectText += "creating a shield of protection that boosts Luck and Wisdom.";
                    break;
                case Enums.ECombatActionType.ability_talent_knight_hero_sigil_of_valor:
                    effectText += "marking their body with a sigil to increase their power.";
                    break;
                case Enums.ECombatActionType.ability_talent_knight_hero_heroic_slash:
                    effectText += "gaining valor for their brave efforts.";
                    break;
                case Enums.ECombatActionType.ability_talent_wizard_alteration_mirage:
                    effectText += "summoning a mirror image to attack and confuse opponents.";
                    break;
                case Enums.ECombatActionType.ability_talent_wizard_alteration_muddled_dreams:
                    effectText += "putting their enemy to sleep and falling asleep in the process.";
                    break;
                case Enums.ECombatActionType.ability_talent_wizard_arcane_spellblade:
                    effectText += "augmenting their basic attacks with magic.";
                    break;
                case Enums.ECombatActionType.ability_talent_wizard_arcane_runic_invocation:
                    effectText += "preparing their rune so it can be cast again.";
                    break;
                case Enums.ECombatActionType.ability_talent_wizard_destruction_pyrokinesis:
                    effectText += "using fire magic to burn and deal damage.";
                    break;
                case Enums.ECombatActionType.ability_talent_wizard_destruction_zap:
                    effectText += "shocking them.";
                    break;
            }

            // Empty when the action type has no case, so callers can append the result
            // unconditionally.
            return effectText;
        }

        /// <summary>
        /// Describes an effect. A non-null subtalentType replaces the change's own effect type as
        /// the lookup key. The buff checks below still read change.effect.traits, so for those
        /// cases change.effect must be present even when a subtalent is passed.
        /// </summary>
        public static string GetEffectDescription(this ChangeView change, string subtalentType = null)
        {
            // Parsed once up front so a single switch serves both the subtalent and the
            // effect-type paths.
            Enums.EEffectType type;
            if (subtalentType != null)
            {
                // The subtalent name is parsed as an effect type, not a talent, so it must match
                // an EEffectType member name, case ignored, to produce text.
                type = subtalentType.ToEnum<Enums.EEffectType>();
            }
            else
            {
                // Without a subtalent, change.effect must be non-null because its type string is
                // read here.
                type = change.effect.type.ToEnum<Enums.EEffectType>();
            }

            switch (type)
            {
                // Turn and hit counts in these texts are fixed words, not read from the effect, so
                // a balance change to a duration also needs its string edited.
                case Enums.EEffectType.battle_cry:
                    return
                        "intimidating their foe into lowering their defenses and increasing their own defenses for 3 turns";
                case Enums.EEffectType.brace:
                    return "steadying their defenses for 2 turns";
                case Enums.EEffectType.counterattack:
                    return "gets ready to take an extra jab at their opponent";
                case Enums.EEffectType.imbue_weapon:
                    return "imbuing their weapon with magic for 3 hits";
                case Enums.EEffectType.magic_armor:
                    return "bolstering their defense and increasing damage";
                case Enums.EEffectType.sharp_eyes:
                    return "allowing them to identify lapses in their foe's armor twice";
                case Enums.EEffectType.sneak:
                    return
                        "disappearing into the shadows to become unhittable for 1 attack attempt (except for Sure Strike, Enflame, and Bash) and with increased parry and crit";
                case Enums.EEffectType.sure_strike:
                    return "guaranteed to hit and opponent gains less energy points on their next attack";
                case Enums.EEffectType.rune_blind:
                    return "reducing the enemy's hit chance and increasing their own for 4 turns";
                case Enums.EEffectType.rune_enflame:
                    return "burning them for 2 turns";
                case Enums.EEffectType.rune_escape_artist:
                    return "increasing evasion chance for 3 turns";
                case Enums.EEffectType.rune_ice_barrier:
                    return "creating a shield around them";
                case Enums.EEffectType.rune_stone_skin:
                    return "increasing resistance to attacks for 2 turns";
                case Enums.EEffectType.rune_thorns:
                    return "increasing resistance to attacks and reflecting some damage for 3 hits";
                case Enums.EEffectType.ability_talent_druid_aurora_moons_blessing:
                    return
                        "focusing their attacks to hit harder and more accurately and gaining a boost of spirit";
                case Enums.EEffectType.ability_talent_druid_beast_master_wolf_spirit:
                    // Wolf spirit has text only for its buff side: when the traits do not include
                    // the buff trait name, an empty string is returned and nothing is added to the
                    // log.
                    if (change.effect.traits.Contains(Enums.ETraits.buff.ToString()))
                        return "summoning the spirit of the wolf to guard them";
                    // Returning here rather than breaking keeps a non-buff wolf spirit from
                    // reaching any other text.
                    return "";
                case Enums.EEffectType.ability_talent_druid_nature_natures_salve:
                    return "applying a salve that heals over the next 3 turns";
                case Enums.EEffectType.nourish:
                    return "receiving a burst of healing and some more healing over the next 2 turns";
                case Enums.EEffectType.kettle_root_sap:
                    return "applying a salve that heals over the next 3 turns and cleansing burns, poisons, and bleeds";
                    
                // Same buff-only rule as wolf spirit; howl and echo differ only in stating 3 or 4
                // turns.
                case Enums.EEffectType.ability_talent_barbarian_warlord_howl:
                    if (change.effect.traits.Contains(Enums.ETraits.buff.ToString()))
                        return
                            "lowering enemy hit chance and physical damage and increasing yours and allies' damage for 3 turns";
                    return "";
                    
                case Enums.EEffectType.echo:
                    if (change.effect.traits.Contains(Enums.ETraits.buff.ToString()))
                        return
                            "lowering enemy hit chance and physical damage and increasing yours and allies' damage for 4 turns";
                    return "";
                case Enums.EEffectType.ability_talent_rogue_trapper_net_trap:
                    return "trapping them and lowering their defenses and parry for 3 turns";
                // chains repeats the net trap text with a 4-turn duration instead of 3.
                case Enums.EEffectType.chains:
                    return "trapping them and lowering their defenses and parry for 4 turns";
                case Enums.EEffectType.ability_talent_rogue_duelist_lacerate:
                    return "creating an opening and reducing their defense for the next attack";
                case Enums.EEffectType.ability_talent_wizard_destruction_magic_blast:
                    return "increasing the target's next casted ability cooldown by 1 turn";
                case Enums.EEffectType.ability_talent_wizard_alteration_silence:
                    return "stifling their abilities for the next 3 turns";
                // gag_order extends the silence text with damage at the start of each of the next
                // 3 turns.
                case Enums.EEffectType.gag_order:
                    return "stifling their abilities and damaging them at the start of their next 3 turns";
                case Enums.EEffectType.syncopate:
                    return "stifling their abilities for the next 4 turns";


                // Blessed shield and fortify share one sentence; radiant light adds damage
                // reflection.
                case Enums.EEffectType.ability_talent_paladin_hallowed_blessed_shield:
                    return "creating a shield to block attacks";
                case Enums.EEffectType.fortify:
                    return "creating a shield to block attacks";
                case Enums.EEffectType.radiant_light:
                    return "creating a radiant shield that reflects some damage back to the opponent";
                // These three phrases start with "which", so they read as a clause attached to
                // text the caller has already written.
                case Enums.EEffectType.ability_talent_paladin_desecrated_dark_shackles:
                    return "which deals hybrid damage over the next few turns";
                case Enums.EEffectType.chainmasters_grudge:
                    return "which deals hybrid damage over the next few turns";
                case Enums.EEffectType.suppressing_shadows:
                    return "which deals hybrid damage over the next few turns";
                // Three effect types fall through to one shared block and all give the same dodge
                // text.
                case Enums.EEffectType.ability_talent_wizard_alteration_mirage:
                case Enums.EEffectType.durable_duplicate:
                case Enums.EEffectType.triplicate:
                {
                    return "increasing their chance to dodge incoming attacks";
                }
            }

            // Reached for any type without a case, so callers get an empty string rather than
            // null.
            return "";
        }

        /// <summary>
        /// Builds a complete sentence of the form "&lt;actor&gt; &lt;verb&gt; &lt;target&gt;,
        /// &lt;consequence&gt;." from the change's effect type. It takes no subtalent override, so
        /// change.effect must be non-null. status_channel and statuses without a case give an empty
        /// string.
        /// </summary>
        public static string GetStatusEffectDescription(this ChangeView change, string targetName, string actorName)
        {
            // The status code is parsed the same way as in GetEffectDescription, case ignored,
            // with the default value on unknown text.
            var type = change.effect.type.ToEnum<Enums.EEffectType>();
            switch (type)
            {
                // Example: actorName "Knight" and targetName "Goblin" give "Knight stunned Goblin,
                // causing them to lose their focus for casting abilities."
                case Enums.EEffectType.status_stun:

                    return actorName + " stunned " + targetName + ", causing them to lose their focus for casting abilities.";
                // Channel returns an explicit empty string, the same result as an unlisted status,
                // so it adds no sentence to the log.
                case Enums.EEffectType.status_channel:
                    return "";
                case Enums.EEffectType.status_burn:

                    return actorName + " burned " + targetName + ", causing them to lose health by burns.";
                case Enums.EEffectType.status_disarm:

                    return actorName + " disarmed " + targetName +
                           ", causing them to be unable to use their basic attack.";
                case Enums.EEffectType.status_fear:

                    return actorName + " inflicted fear on " + targetName +
                           ", causing them to be unable to make offensive attacks.";
                case Enums.EEffectType.status_poison:

                    return actorName + " poisoned " + targetName + ", causing them to lose health by poisoning.";
                case Enums.EEffectType.status_silence:

                    return actorName + " silenced " + targetName +
                           ", causing them to be unable to cast abilities or use consumables.";
                case Enums.EEffectType.status_bleed:

                    return actorName + " inflicted bleed on " + targetName +
                           ", causing them to lose health by blood loss.";
                case Enums.EEffectType.status_sleep:

                    return actorName + " inflicted sleep on " + targetName +
                           ", causing them to fall into a deep sleep.";
                // Describes a single stack; how many stacks lead to a stun is not part of this
                // text.
                case Enums.EEffectType.status_static:

                    return actorName + " added a stack of static to " + targetName +
                           ", bringing them an inch closer to being stunned.";
                case Enums.EEffectType.status_blind:

                    return actorName + " blinded " + targetName + ", causing them to have reduced accuracy.";
                case Enums.EEffectType.status_mark:

                    return actorName + " marked " + targetName + ", causing them to take extra damage when targeted.";
                case Enums.EEffectType.status_taunt:

                    // Here "them" after "target" refers back to the actor, who becomes the forced
                    // target.
                    return actorName + " taunted " + targetName +
                           ", causing them to automatically target them with all offensive abilities.";
            }

            // Empty for statuses without a case, so callers can check for an empty result to skip
            // the line.
            return "";
        }

        public static string GetRandomHealString()
        {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Count - 1, here 0 to 6, and never overruns the list.
            return HealStrings[Random.Range(0, HealStrings.Count)];
        }
    }
}
