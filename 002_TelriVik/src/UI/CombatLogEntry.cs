/*
 * Turns one combat event into a single line of rich text for a log entry, colouring names, amounts
 * and effect names through AddColor with the hex constants below. Start and end entries read party
 * and winner data straight from the event. Change entries resolve actor and target through the
 * participant dictionary supplied by CombatLog and find the acting participant in the dungeon's
 * current response. They then pick a weapon label and dispatch on the change type to the instant,
 * effect, item or message builder. A builder returns an empty string when a change should not be
 * shown, and the entry then destroys its own GameObject.
 */
using System.Collections.Generic;
using System.Globalization;
using Extensions;
using TMPro;
using UnityEngine;

namespace UI
{
    public class CombatLogEntry : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _entry;

        /// <summary>
        /// Hex colour strings with no leading hash sign, passed to AddColor.
        /// </summary>
        private const string _raiderColor = "4682B4"; // Steelblue
        private const string _enemyColor = "DC143C"; // Crimson
        private const string _fodderColor = "9D9D9D"; // Gray
        private const string _commonColor = "9D9D9D"; // Gray
        private const string _uncommonColor = "1EFF00"; // Neon Green
        private const string _rareColor = "0070DD"; // Shamrock
        private const string _epicColor = "A335EE"; // Medium Purple
        private const string _legendaryColor = "FF8000"; // Orange
        private const string _mythicColor = "E6CC80"; // Gold
        private const string _heirloomColor = "00CCFF";
        private const string _limitedColor = "FFFFFF";
        private const string _damageColor = "DC143C"; // CRIMSON
        private const string _effectName = "0070DD"; // Shamrock
        private const string _enemyWeaponNormalColor = "9D9D9D"; // Gray
        private const string _enemyWeaponHeroicColor = "0070DD"; // Shamrock

        /// <summary>
        /// Names only the first raider participant and the first member of party2, so both lists
        /// must be non-empty.
        /// </summary>
        public void CreateStartFightLog(InstanceEventGetStateResponse combatEvent)
        {
            string logMessage = "";
            logMessage += combatEvent.raiderParticipants[0].name.AddColor(_raiderColor) + " challenges ";
            logMessage += combatEvent.eventData.party2[0].name.AddColor(_enemyColor);
            logMessage += " to battle.";
            _entry.SetText(logMessage);
        }

        public void CreateEndFightLog(InstanceEventGetStateResponse combatEvent, bool raiderEscaped, bool localWin)
        {
            string logMessage;
            // The colour follows localWin, independent of whose name ends up printed.
            string winnerColor = localWin ? _raiderColor : _enemyColor;

            // Precedence is server winner data first, then the escape message, then the first
            // member of party1 or party2 chosen by localWin.
            if (combatEvent.eventData.winnerData != null)
                logMessage = combatEvent.eventData.winnerData.name.AddColor(winnerColor) + " is victorious!";
            else if (raiderEscaped)
                logMessage = "Player has run away!";
            else
                logMessage = localWin ? combatEvent.eventData.party1[0].name.AddColor(winnerColor) + " is victorious!" : combatEvent.eventData.party2[0].name.AddColor(winnerColor) + " is victorious!";

            // An escape that carries loser data replaces whichever message was chosen above with
            // the loser's name.
            if (raiderEscaped && combatEvent.eventData.loserData != null)
                logMessage = combatEvent.eventData.loserData.name.AddColor(winnerColor) + " ran away!";

            _entry.SetText(logMessage);
        }

        public void CreateChangeLog(InstanceEventGetStateResponse combatEvent, ChangeView change, Dictionary<string, (string name, bool isRaider)> participants)
        {
            string logMessage = "";

            // Indexing throws KeyNotFoundException if either id was never registered through
            // CombatLog, so every participant must be added before changes are logged.
            string actorName = participants[change.actorId].name.AddColor(participants[change.actorId].isRaider ? _raiderColor : _enemyColor);
            string targetName = participants[change.targetId].name.AddColor(participants[change.targetId].isRaider ? _raiderColor : _enemyColor);
            
            // Get raider that performed action
            ParticipantView raiderActor = new ParticipantView();
            // If no participant matches the actor id, raiderActor stays a freshly constructed
            // ParticipantView, and the subtalent lookups below read that one.
            foreach (ParticipantView raider in TelriVik.GameServices.GameManager.Dungeon.CurrentResponse
                         .GetAllParticipants())
            {
                if (raider.combatId != change.actorId) continue;
                raiderActor = raider;
                break;
            }

            // A raider always gets a label and falls back to bare fists in the common colour. A
            // non-raider gets one only when the instance type contains PVP, so enemies elsewhere
            // leave it empty and their attack lines name no weapon.
            string actorWeapon = "";
            if (participants[change.actorId].isRaider)
            {
                if (CombatLogHelper.ActorHasWeaponEquipped(combatEvent))
                    actorWeapon = CombatLogHelper.ActorEquippedWeapon(combatEvent).name
                        .AddColor(GetRarityColor(CombatLogHelper.ActorEquippedWeapon(combatEvent).rarity.ToEnum<ERarity>()));
                else
                    actorWeapon = "bare fists".AddColor(GetRarityColor(ERarity.Common));
            }
            else if (combatEvent.instanceType.Contains("PVP"))
            {
                if (CombatLogHelper.OpponentEquippedWeapon(combatEvent) != null)
                    actorWeapon = CombatLogHelper.OpponentEquippedWeapon(combatEvent).name
                        .AddColor(GetRarityColor(CombatLogHelper.OpponentEquippedWeapon(combatEvent).rarity.ToEnum<ERarity>()));
                else
                    actorWeapon = "bare fists".AddColor(GetRarityColor(ERarity.Common));
            }


            // Stuff to print depending on the turns
            if (change.type == Enums.ECombatChangeType.instant.ToString()) // Damage etc
                logMessage += CreateInstantLog(change, actorName, targetName, actorWeapon, participants, raiderActor);
            else if (change.type == Enums.ECombatChangeType.effect.ToString()) // Buff etc
                logMessage += CreateEffectLog(change, actorName, targetName, raiderActor);
            else if (change.type == Enums.ECombatChangeType.item.ToString()) // Items used for heal
                logMessage += CreateItemsLog(change, actorName);
            else if (change.type == Enums.ECombatChangeType.message.ToString())
                logMessage += CreateMessageLog(change);

            // An empty message means there is nothing to show, so the entry removes itself instead
            // of leaving a blank line.
            if (logMessage == "")
            {
                Destroy(gameObject);
                return;
            }

            _entry.SetText(logMessage);
        }

        /// <summary>
        /// Builds text for direct actions. The shown amount is the sum of the absolute currHP and
        /// shieldHP, so currHP -12 with shieldHP -5 reads 17 damage.
        /// </summary>
        private static string CreateInstantLog(ChangeView change, string actorName, string targetName, string actorWeapon, Dictionary<string, (string name, bool isRaider)> participants, ParticipantView actor)
        {
            string logMessage = "";
            int currentHP = Mathf.Abs(change.currHP) + Mathf.Abs(change.shieldHP);
            string coloredHP = currentHP.ToString().AddColor(_damageColor);

            // Counterattacks return early with one of three phrasings: no additional effect means
            // the counter itself landed; otherwise it is a jab that missed or hit and set up the
            // counter position.
            if (change.actionType == Enums.ECombatActionType.counterattack.ToString()) // COUNTERATTACK
            {
                if (change.additionalEffectAdded == false)
                    logMessage += actorName + " counterattacked on " + targetName + " for " + coloredHP + " damage.";
                else if (change.isHit == false)
                    logMessage +=
                        actorName + " takes a jab at " + targetName + ", misses, and gets into a counterattack position.";
                else
                    logMessage += actorName + " takes a jab at " + targetName + " for " + coloredHP + " damage and gets into a counterattack position.";
                return logMessage;
            }

            // Normal action
            string additionalEffect = CombatLogHelper.GetAdditionalAttackEffectText(change, targetName);
            // A matching class subtalent on the acting participant switches the additional-effect
            // text to its subtalent-specific variant.
            string subtalentDescription = getClassSubTalent(change.actionType, actor.actions);
            if (subtalentDescription != null)
            {
                additionalEffect = CombatLogHelper.GetAdditionalAttackEffectText(change, targetName, subtalentDescription);
            }
            
            TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
            string colorEffectName = textInfo.ToTitleCase(change.actionType.HumanizeString()).AddColor(_effectName);
            string effectName = colorEffectName;
            // Talent abilities take their display name from the action type.
            if (change.actionType.Contains("talent"))
            {
                // The first four underscore-separated parts are dropped and the rest title-cased,
                // so ability_talent_druid_nature_natures_salve becomes Natures Salve. The action
                // type needs at least four parts, because a negative count makes string.Join
                // throw.
                string[] substrings = change.actionType.Split('_');
                effectName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(string.Join(" ", substrings, 4, substrings.Length - 4)).AddColor(_effectName); 
            }
            
            // A plain attack reads as attacked. Any other action reads as used plus the effect
            // name with Rune removed. Only attacks with a known weapon add the using-their phrase.
            string actorActionType =
                change.actionType == Enums.ECombatActionType.attack.ToString() ? " attacked " : " used " + effectName.Replace("Rune ", "") + " on ";
            string actorWeaponDescription = change.actionType == Enums.ECombatActionType.attack.ToString() && actorWeapon != "" ? " using their " + actorWeapon + " " : "";
            // Outcome flags are checked in the order crit, hit, parry, so a change flagged both
            // crit and hit prints the critical line. A non-crit hit with a zero amount drops the
            // damage clause.
            if (change.isCrit)  // Critical
                logMessage += actorName + actorActionType + targetName + actorWeaponDescription + " for "
                              + coloredHP + " damage. "
                              + "Critical Hit! ".AddColor(_damageColor)
                              + additionalEffect;
            else if (change.isHit)  // Hit
                logMessage += actorName + actorActionType + targetName + actorWeaponDescription +
                              (currentHP > 0 ? " for " + coloredHP + " damage. " : ". ") + additionalEffect;
            else if (change.isParry)  // Parried
                logMessage += actorName + actorActionType + targetName + actorWeaponDescription
                              + ". The attack was parried, resulting in " + coloredHP + " damage."
                              + additionalEffect;
            else
            {
                // Misses use the untrimmed effect name, and a raider's plain attack names the
                // weapon label instead.
                actorActionType = " tried to use " + colorEffectName + " on ";
                if (participants[change.actorId].isRaider)
                {
                    if (change.actionType == Enums.ECombatActionType.attack.ToString())
                    {
                        actorActionType = " tried to use their " + actorWeapon + " on ";
                    }
                }
                logMessage += actorName + actorActionType + targetName + " but missed.";
            }

            return logMessage;
        }

        /// <summary>
        /// Returns the id of the first subtalent of the first action whose type equals the given
        /// string and whose class talent has at least one subtalent. It returns null otherwise, and
        /// callers then fall back to generic text.
        /// </summary>
        private static string getClassSubTalent(string actionType, List<CombatAction> actions)
        {
            foreach (var action in actions)
            {
                if (action.type == actionType && action.classTalent != null && action.classTalent.subTalents.Length > 0)
                {
                    return action.classTalent.subTalents[0].id;
                }
            }

            return null;
        }

        private static string CreateEffectLog(ChangeView change, string actorName, string targetName, ParticipantView raiderActor)
        {
            string logMessage = "";
            int currentHP = Mathf.Abs(change.effect.currHP) + Mathf.Abs(change.effect.shieldHP);
            string coloredHP = currentHP.ToString().AddColor(_damageColor);

            // Effect changes split into add and update; any other change value yields an empty
            // string.
            if (change.change == Enums.EEffectChange.add.ToString())
            {
                    // These additions return empty, so the entry is dropped.
                    if (change.effect.type == Enums.EEffectType.counterattack.ToString()
                        || change.effect.type == Enums.EEffectType.sure_strike.ToString()
                        || (change.effect.type == Enums.EEffectType.battle_cry.ToString() && change.effect.traits.Contains(Enums.ETraits.debuff.ToString()))
                       )     // Dont show both "Counter attack" and "Counter attack ready"
                    {
                        return logMessage;
                    }

                    string effectName = change.effect.name.AddColor(_effectName);
                    // On add, Enflame shows only its burn amount; a zero amount returns empty.
                    if (change.effect.type == Enums.EEffectType.rune_enflame.ToString())
                    {
                        int value = Mathf.Abs(change.effect.currHP) + Mathf.Abs(change.effect.shieldHP);
                        if (value > 0)
                        {
                            return targetName + " was burnt for " + value.ToString().AddColor(_damageColor) + " damage.";
                        }
                        return "";
                    }

                    // Blind additions that carry the buff trait are hidden.
                    if (change.effect.type == Enums.EEffectType.rune_blind.ToString()
                        && change.effect.traits.Contains(Enums.ETraits.buff.ToString()))
                    {
                        return logMessage;
                    }

                    // Types longer than six characters that begin with status get the helper's
                    // status wording. The length check keeps Substring from throwing on short
                    // types, and a type of exactly status falls to the generic branch.
                    if (change.effect.type.Length > 6 && change.effect.type.Substring(0, 6) == "status")
                    {
                        logMessage += CombatLogHelper.GetStatusEffectDescription(change, targetName, actorName);
                    }
                    else
                    {
                        // Self-targeted effects omit the on-target phrase.
                        string actorTargetName = change.targetId == change.actorId ? "" : " on " + targetName;
                        string effectDescription = "";
                        // Description precedence is the subtalent-specific text from the actor's
                        // matching action, then the generic description. Each is prefixed with a
                        // comma only when it is non-empty.
                        string talentDescriptionId = getClassSubTalent(change.effect.type, raiderActor.actions);
                        if (talentDescriptionId != null)
                        {
                            string playerEffectDescription = CombatLogHelper.GetEffectDescription(change, talentDescriptionId);
                            if (playerEffectDescription != "")
                            {
                                effectDescription = ", " + playerEffectDescription;
                            } 
                        }

                        if (effectDescription == "")
                        {
                            string description = CombatLogHelper.GetEffectDescription(change);
                            if (description != "")
                            {
                                effectDescription = ", " + description;    
                            }

                        }

                        // The check runs on the coloured name and is case-sensitive. A name
                        // containing potion appends nothing, which leaves the entry empty.
                        if (effectName.Contains("potion") == false)
                        {
                            logMessage += actorName + " used " + effectName + actorTargetName + effectDescription + ".";
                        }
                    }
            }
            else if (change.change == Enums.EEffectChange.update.ToString())
            {
                // Updates are parsed into the enum with ToEnum; types without a case here leave
                // the message empty.
                switch (change.effect.type.ToEnum<Enums.EEffectType>())
                {
                    case Enums.EEffectType.brace:
                        // The text states a fixed 20 energy points rather than reading a value
                        // from the change.
                        logMessage += targetName + " gained 20 energy points because they were hit while " + "Brace".AddColor(_effectName) +
                            " was in effect.";
                        break;
                    case Enums.EEffectType.rune_enflame:
                        int value = Mathf.Abs(change.effect.currHP) + Mathf.Abs(change.effect.shieldHP);
                        if (value > 0)
                        {
                            logMessage += targetName + " was burnt for " + value.ToString().AddColor(_damageColor) + " damage.";
                        }
                        break;
                    case Enums.EEffectType.rune_escape_artist:
                        logMessage += "Because " + "Escape Artist".AddColor(_effectName)
                            + " just prevented their death, the fatal damage protection has worn off.";
                        break;
                    case Enums.EEffectType.magic_armor:
                        logMessage += targetName + "'s magic armor has shed " + Mathf.Abs(change.effect.shieldHP).ToString().AddColor(_damageColor) + " points.";
                        break;
                    case Enums.EEffectType.sneak:
                        logMessage += targetName + "'s sneak has slightly decreased their chance to parry but increased their chance to hit.";
                        break;
                    case Enums.EEffectType.rune_thorns:
                        // The absolute value is taken of the sum, so currHP -3 with shieldHP -2
                        // gives 5, unlike the per-term absolute values used elsewhere.
                        int thornsDamage = Mathf.Abs(change.effect.currHP + change.effect.shieldHP);
                        if (thornsDamage > 0)
                        {
                            logMessage += targetName + " was hurt by thorns for " + thornsDamage.ToString().AddColor(_damageColor) + " damage.";
                        }
                        break;
                    case Enums.EEffectType.ability_talent_druid_nature_natures_salve:
                        // This case assigns instead of appending and prints currHP as it is, in
                        // the uncommon colour.
                        logMessage = targetName + " has healed " +
                                     change.effect.currHP.ToString().AddColor(_uncommonColor) + " by Nature's Salve.";
                        break;
                    case Enums.EEffectType.status_taunt:
                        logMessage += actorName + " automatically targeted " + targetName +
                                      " as a result of their taunt.";
                        break;
                    case Enums.EEffectType.status_poison:
                        // Damage-over-time statuses log only when the summed amount is positive.
                        if (currentHP > 0) logMessage += targetName + " has lost " + coloredHP + " health points due to poison.";
                        break;
                    case Enums.EEffectType.status_bleed:
                        if (currentHP > 0) logMessage += targetName + " has lost " + coloredHP + " health points due to bleeding.";
                        break;
                    case Enums.EEffectType.status_burn:
                        if (currentHP > 0) logMessage += targetName + " has lost " + coloredHP + " health points due to burns.";
                        break;
                }
            }

            return logMessage;
        }

        /// <summary>
        /// The line starts with the humanized action type with its first letter capitalized. The
        /// two named damage potions get fixed flavour text, and every other item is treated as a
        /// heal that reports currHP plus a random heal phrase from CombatLogHelper.
        /// </summary>
        private static string CreateItemsLog(ChangeView change, string actorName)
        {
            string logMessage = actorName + " drank " + (change.actionType.HumanizeString()).FirstToUpper();
            switch (change.actionType)
            {
                case "minor_damage_potion":
                    logMessage += ", increasing their power level.";
                    break;
                case "basic_damage_potion":
                    logMessage += ", leaving them brimming with increased power";
                    break;
                default:
                    logMessage += " and recovered " + change.currHP.ToString() + " HP." + CombatLogHelper.GetRandomHealString();
                    break;
            }

            return logMessage;
        }

        /// <summary>
        /// The server text is printed unchanged; an empty or null message leads CreateChangeLog to
        /// drop the entry.
        /// </summary>
        private static string CreateMessageLog(ChangeView change)
        {
            return change.message;
        }

        /// <summary>
        /// Maps a rarity to its colour; values without a case fall back to the common colour.
        /// </summary>
        private static string GetRarityColor(ERarity rarity)
        {
            switch (rarity)
            {
                case ERarity.Fodder:
                    return _fodderColor;
                case ERarity.Common:
                    return _commonColor;
                case ERarity.Uncommon:
                    return _uncommonColor;
                case ERarity.Rare:
                    return _rareColor;
                case ERarity.Epic:
                    return _epicColor;
                case ERarity.Legendary:
                    return _legendaryColor;
                case ERarity.Mythic:
                    return _mythicColor;
                case ERarity.Limited:
                    return _limitedColor;
                default:
                    return _commonColor;
            }
        }
        
        
    }
}
