/*
 * Keeps six integer attributes in which -1 marks an unset value and only values above zero count
 * as present. Totals, descriptors, the present-stats dictionary and CheckNull all skip zero and
 * negative values. Instances come from defaults, a single starting value, two items or two Stats,
 * and change by field-wise addition, by stat-name strings or by enum pairs. StatsItemServer copies
 * the six values for JSON output and leaves out any still at -1.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TelriVik.Data
{
    [Serializable]
    public class Stats
    {
        public int agility;
        public int charm;
        public int intelligence;
        public int luck;
        public int strength;
        public int wisdom;

        /// <summary>
        /// Names the primary attributes; SetStatByName uses one value from this enum and one from
        /// SecStat.
        /// </summary>
        public enum PrimaryStat
        { strength, intelligence, agility }

        public enum SecStat
        { wisdom, charm, luck }

        /// <summary>
        /// A call with no arguments, including GetAsNegative's initializer, binds here rather than
        /// to the optional-parameter overload; both yield -1 in every field.
        /// </summary>
        public Stats()
        {
            //default values
            agility = -1;
            charm = -1;
            intelligence = -1;
            luck = -1;
            strength = -1;
            wisdom = -1;
        }

        /// <summary>
        /// With an argument, every field takes that value; e.g. new Stats(0) gives the same
        /// all-zero set as ResetTo0.
        /// </summary>
        public Stats(int startingValue = -1)
        {
            agility = startingValue;
            charm = startingValue;
            intelligence = startingValue;
            luck = startingValue;
            strength = startingValue;
            wisdom = startingValue;
        }

        /// <summary>
        /// Returns the sum of all primary & secondary stats;
        /// </summary>
        public int GetStatTotal()
        {
            var total = 0;
            // Unset (-1) and negative values add nothing, e.g. strength 5, luck -1 and the rest 0
            // total 5; a default instance totals 0.
            total += strength > 0 ? strength : 0;
            total += intelligence > 0 ? intelligence : 0;
            total += charm > 0 ? charm : 0;
            total += luck > 0 ? luck : 0;
            total += agility > 0 ? agility : 0;
            total += wisdom > 0 ? wisdom : 0;

            return total;
        }


        /// <summary>
        /// Gets and returns a list of all stats
        /// </summary>
        public List<string> GetDescriptor()
        {
            // Lines follow the fixed order strength, intelligence, agility, charm, luck, wisdom,
            // and zero or negative stats are omitted.
            var stats = new List<string>();
            if (IsStatPresent(strength))
                stats.Add($"Strength: {strength.ToString()}");
            if (IsStatPresent(intelligence))
                stats.Add($"Intelligence: {intelligence.ToString()}");
            if (IsStatPresent(agility))
                stats.Add($"Agility: {agility.ToString()}");
            if (IsStatPresent(charm))
                stats.Add($"Charm: {charm.ToString()}");
            if (IsStatPresent(luck))
                stats.Add($"Luck: {luck.ToString()}");
            if (IsStatPresent(wisdom))
                 stats.Add($"Wisdom: {wisdom.ToString()}");
            return stats;
        }

        /// <summary>
        /// Returns a dictionary with the stats that are present
        /// </summary>
        public Dictionary<string, int> GetStatsPresentAsDict()
        {
            
            // Keys are lowercase, the same names AddStringToStats accepts, so entries can be fed
            // back through it.
            var stats = new Dictionary<string, int>();
            if (IsStatPresent(strength))
                stats.Add("strength", strength);
            if (IsStatPresent(intelligence))
                stats.Add("intelligence",intelligence);
            if (IsStatPresent(agility))
                stats.Add("agility", agility);
            if (IsStatPresent(charm))
                stats.Add("charm", charm);
            if (IsStatPresent(luck))
                stats.Add("luck", luck);
            if (IsStatPresent(wisdom))
                stats.Add("wisdom", wisdom);
            return stats;
        }

        /// <summary>
        /// Takes two items and adds their stats together into an inst of Stats object
        /// </summary>
        public Stats(Item weapon, Item armor)
        {
            // A null item contributes 0 rather than -1, e.g. weapon strength 4 and no armor give
            // strength 4.
            strength = (weapon == null ? 0 : weapon.stats.strength) + (armor == null ? 0 : armor.stats.strength );
            intelligence =(weapon == null ? 0 : weapon.stats.intelligence) + (armor == null ? 0 : armor.stats.intelligence);
            charm =(weapon == null ? 0 : weapon.stats.charm) + (armor == null ? 0 : armor.stats.charm);
            luck = (weapon == null ? 0 : weapon.stats.luck) + (armor == null ? 0 : armor.stats.luck);
            agility = (weapon == null ? 0 : weapon.stats.agility) + (armor == null ? 0 : armor.stats.agility);
            wisdom = (weapon == null ? 0 : weapon.stats.wisdom) + (armor == null ? 0 : armor.stats.wisdom);
        }

        /// <summary>
        /// Unlike the default constructor, this leaves explicit zeros, which still count as not
        /// present.
        /// </summary>
        public void ResetTo0()
        {
            strength = 0;
            intelligence = 0;
            charm = 0;
            luck = 0;
            agility = 0;
            wisdom = 0;
        }


        /// <summary>
        /// Json.NET calls the ShouldSerialize methods below by naming convention, so a field equal
        /// to -1 is left out of the JSON while 0 is still written.
        /// </summary>
        [Serializable]
        public class StatsItemServer
        {
            public int strength;
            public int intelligence;
            public int charm;
            public int luck;
            public int agility;
            public int wisdom;
            public StatsItemServer(Stats stats)
            {
                strength = stats.strength;
                intelligence = stats.intelligence;
                charm = stats.charm;
                luck = stats.luck;
                agility = stats.agility;
                wisdom = stats.wisdom;
            }

            /// <summary>
            /// CheckStatNull returns true for a positive value, so this is true when any stat is
            /// above zero, e.g. all -1 except luck 2 gives true.
            /// </summary>
            public bool CheckNull()
            {
                if (CheckStatNull(strength) || CheckStatNull(intelligence) || CheckStatNull(charm) || CheckStatNull(luck) || CheckStatNull(agility) || CheckStatNull(wisdom))
                {
                    return true; 
                }

                return false;
            }

            private bool CheckStatNull(int stat)
            {
                if(stat <= 0)
                {
                    return false;
                }
                return true; 
            }

            private bool CheckStatsDefault(int stat)
            {      
                return stat != -1;
            }

            public bool ShouldSerializestrength()
            {
                return CheckStatsDefault(strength);
            }
            public bool ShouldSerializeintelligence()
            {
                return CheckStatsDefault(intelligence);
            }
            public bool ShouldSerializecharm()
            {
                return CheckStatsDefault(charm);
            }
            public bool ShouldSerializeluck()
            {
                return CheckStatsDefault(luck);
            }
            public bool ShouldSerializeagility()
            {
                return CheckStatsDefault(agility);
            }
            public bool ShouldSerializewisdom()
            {
                return CheckStatsDefault(wisdom);
            }

        }

        /// <summary>
        /// Returns an instantiated Stats object as negative multipliers
        /// </summary>
        public Stats GetAsNegative()
        {
            // Each field is negated as is, so an unset -1 becomes 1, which then counts as present.
            return new Stats
            {
                strength = -strength,
                intelligence = -intelligence,
                charm = -charm,
                luck = -luck,
                agility = -agility,
                wisdom = -wisdom
            };
        }

        /// <summary>
        /// Checks if all the stats are null or 0
        /// </summary>
        /// <returns>Returns TRUE if any stat is present</returns>
        public bool CheckNull()
        {
            // E.g. all fields -1 or 0 gives false; any single field at 1 or more gives true.
            if (IsStatPresent(strength) || IsStatPresent(intelligence) || IsStatPresent(charm) || IsStatPresent(luck)
                || IsStatPresent(agility) || IsStatPresent(wisdom))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the stat is present (is greater than 0)
        /// </summary>
        /// <param name="stat">Stat to check</param>
        /// <returns>Returns TRUE if the stat is greater than 0; FALSE if its 0 or negative</returns>
        private static bool IsStatPresent(int stat)
        {
            return stat > 0;
        }

        // Takes two stats objects and adds them together for the constructor
        public Stats(Stats s1, Stats s2)
        {
            // Raw field sums with no check for unset values: two default instances give -2 in
            // every field.
            strength = s1.strength + s2.strength;
            intelligence = s1.intelligence + s2.intelligence;
            charm = s1.charm + s2.charm;
            luck = s1.luck + s2.luck;
            agility = s1.agility + s2.agility;
            wisdom = s1.wisdom + s2.wisdom;
        }

        public void AddStatsAmount(Stats addedStats)
        {
            // A null argument leaves this instance unchanged; otherwise negatives and -1 values
            // are added as they are.
            if (addedStats == null)
                return;
            strength += addedStats.strength;
            intelligence += addedStats.intelligence;
            charm += addedStats.charm;
            luck += addedStats.luck;
            agility += addedStats.agility;
            wisdom += addedStats.wisdom;
        }

        public void AddStringToStats((string, int) statValueTuple)
        {
            // Names match case-insensitively, e.g. ("Luck", 3) adds 3 to luck; an unknown name
            // changes nothing.
            switch (statValueTuple.Item1.ToLower())
            {
                case "strength":
                    strength += statValueTuple.Item2;
                    break;
                case "intelligence":
                    intelligence += statValueTuple.Item2;
                    break;
                case "agility":
                    agility += statValueTuple.Item2;
                    break;
                case "wisdom":
                    wisdom += statValueTuple.Item2;
                    break;
                case "luck":
                    luck += statValueTuple.Item2;
                    break;
                case "charm":
                    charm += statValueTuple.Item2;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// An overload taking Stats, not an override of object.Equals, so it runs only when the
        /// argument is typed as Stats. All six fields must match.
        /// </summary>
        public bool Equals(Stats stats)
        {
            if (strength != stats.strength || intelligence != stats.intelligence || agility != stats.agility || charm != stats.charm || luck != stats.luck || wisdom != stats.wisdom)
            {
                return false;
            }
            return true;
        }

        
        /// <summary>
        /// Writes the same value to one primary and one secondary stat, e.g. (agility, charm, 7)
        /// sets both to 7; the default branches only catch undefined enum values.
        /// </summary>
        public void SetStatByName(PrimaryStat primary, SecStat sec, int value)
        {
            switch (primary)
            {
                case PrimaryStat.strength:
                    strength = value;
                    break;
                case PrimaryStat.intelligence:
                    intelligence = value;
                    break;
                case PrimaryStat.agility:
                    agility = value;
                    break;
                default:
                    break;
            }
            switch (sec)
            {
                case SecStat.wisdom:
                    wisdom = value;
                    break;
                case SecStat.charm:
                    charm = value;
                    break;
                case SecStat.luck:
                    luck = value;
                    break;
                default:
                    break;
            }
        }
    }
}
