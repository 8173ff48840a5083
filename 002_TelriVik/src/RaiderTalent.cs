using System;
using System.Collections.Generic;
using UnityEngine.Serialization;

[Serializable]
public class RaiderTalent
    {
        public enum TalentType
        {
            None,
            Main,
            Sub
        }

        public string id;
        public string name;
        public RaiderClassData.ClassType ofClass;
        public RaiderSubclass.SubclassType ofSubclass;
        public List<TalentManager> prerequisites;
        public List<TalentManager> subtalents;
        public TalentType type;
        public int tier;
        public int cost;
        /// <summary>
        /// Keeps values saved under the old "rank" field name when loading serialized talents.
        /// </summary>
        [FormerlySerializedAs("rank")] public int currentRank;
        public int maxRank;
        public bool released;
        public bool unlocked;

        /// <summary>
        ///     The constructor for the RaiderTalent class.
        /// </summary>
        /// <param name="talentId">Name of the talent</param>
        /// <param name="talentClass">Class specification of the talent</param>
        /// <param name="talentSubclass">Subclass specification of the talent</param>
        /// <param name="talentPrerequisites">Talents required before this talent can receive points</param>
        /// <param name="talentSubtalents">Talents that must not have points when this talent can receive points</param>
        /// <param name="talentType">Main or Subtalent?</param>
        /// <param name="talentTier">Number of Main Talents above this talent</param>
        /// <param name="talentCost">Number of points resulting from investment</param>
        /// <param name="talentCurrentRank">Current level investment in the talent</param>
        /// <param name="talentMaxRank">Maximum allowed number of points a talent can have</param>
        /// <param name="isReleased">Has this talent been released to the public yet?</param>
        /// <param name="isUnlocked">Has the Raider been invested points in the talent?</param>
        public RaiderTalent(
            string talentId = "NO_NAME",
            RaiderClassData.ClassType talentClass = RaiderClassData.ClassType.None,
            RaiderSubclass.SubclassType talentSubclass = RaiderSubclass.SubclassType.None,
            List<TalentManager> talentPrerequisites = null,
            List<TalentManager> talentSubtalents = null,
            TalentType talentType = TalentType.None,
            int talentTier = 0,
            int talentCost = 0,
            int talentCurrentRank = 0,
            int talentMaxRank = 1,
            bool isReleased = false,
            bool isUnlocked = false)
        {
            id = talentId;
            // The display name starts empty and is filled in later from the tooltip data when
            // progress is loaded.
            name = "";
            ofClass = talentClass;
            ofSubclass = talentSubclass;
            // Null lists are replaced with empty ones so callers can count and iterate
            // prerequisites and subtalents without null checks.
            prerequisites = talentPrerequisites ?? new List<TalentManager>();
            subtalents = talentSubtalents ?? new List<TalentManager>();
            type = talentType;
            tier = talentTier;
            cost = talentCost;
            currentRank = talentCurrentRank;
            maxRank = talentMaxRank;
            released = isReleased;
            unlocked = isUnlocked;
        }

        /// <summary>
        /// Builds the backend form of a talent, which keeps only the id and the current rank.
        /// </summary>
        public static CharacterClassTalent ConvertRaiderTalentToClassTalent(RaiderTalent raiderTalent)
        {
            return new CharacterClassTalent(raiderTalent.id, raiderTalent.currentRank);
        }
    }
