/*
 * Models one talent subclass as a SubclassType tag plus its list of RaiderTalent entries, and
 * supplies static helpers around that enum. GetEnumOfSubclassString maps text to a SubclassType.
 * ConvertRaiderSubclassToClassTree rebuilds a subclass as a CharacterClassTree by converting each
 * talent. GetTalentsOfSubclass returns the member names of the talent enum that belongs to a
 * subclass. ClassTreeManager chains RaiderClassData.GetSubclassesOfClass, GetEnumOfSubclassString
 * and GetTalentsOfSubclass to list every talent of a class when it builds tooltip descriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Big Model Class for Talent sub-classes. There are many of these per player class.
/// </summary>
[System.Serializable]
public class RaiderSubclass
{
    /// <summary>
    /// FormerlySerializedAs lets Unity load data saved under the old capitalised field names into
    /// these renamed fields, so removing the attributes would drop those values from older
    /// serialized assets.
    /// </summary>
    [FormerlySerializedAs("SubclassName")]
    public SubclassType subclassName;
    [FormerlySerializedAs("RaiderTalents")]
    public List<RaiderTalent> raiderTalents;

    /// <summary>
    /// None is value 0 and is also what unparseable strings map to; the underscore in Beast_Master
    /// is part of the member name, so string lookups must include it.
    /// </summary>
    public enum SubclassType
    {
        None,
        Berserker,
        Juggernaut,
        Warlord,
        Nature,
        Beast_Master,
        Aurora,
        Vanguard,
        Hero,
        Defender,
        Hallowed,
        Eclipse,
        Desecrated,
        Assassin,
        Duelist,
        Trapper,
        Alteration,
        Arcane,
        Destruction
    }

    /// <summary>
    /// Unlike RaiderClassData, a missing talent list stays null rather than empty.
    /// ConvertRaiderSubclassToClassTree enumerates it, so a list must be assigned before
    /// conversion.
    /// </summary>
    public RaiderSubclass(SubclassType subclassType = SubclassType.None, List<RaiderTalent> talents = null)
    {
        subclassName = subclassType;
        raiderTalents = talents;
    }

    /// <summary>
    /// Get the Subclass Enum value of talent subclass from the class type, based on a string.
    /// </summary>
    /// <param name="subclassString"></param>
    /// <returns></returns>
    public static SubclassType GetEnumOfSubclassString(string subclassString)
    {
        // This Enum.TryParse overload is case-sensitive, which is why the input is lowercased and
        // title-cased first. For example, "BERSERKER" becomes "Berserker" and parses, while a name
        // with no matching member yields None. A null string throws at ToLower.
        return System.Enum.TryParse(RaiderClassData.ConvertToTitleCase(subclassString.ToLower()), out SubclassType result) ? result : SubclassType.None;
    }

    /// <summary>
    /// Convert a Raider Talent Subclass object into a Character Class Tree object
    /// </summary>
    /// <param name="raiderSubclass"></param>
    /// <returns></returns>
    public static CharacterClassTree ConvertRaiderSubclassToClassTree(RaiderSubclass raiderSubclass)
    {
        List<CharacterClassTalent> convertedTalents = new List<CharacterClassTalent>();

        foreach (RaiderTalent talent in raiderSubclass.raiderTalents)
        {
            convertedTalents.Add(RaiderTalent.ConvertRaiderTalentToClassTalent(talent));
        }

        // Talents keep their list order, and the tree's type is the enum's ToString text, such as
        // "Beast_Master", with its case kept as is.
        return new CharacterClassTree(raiderSubclass.subclassName.ToString(), convertedTalents);
    }
    
    /// <summary>
    /// Gets a list of talents under a specific subclass
    /// </summary>
    /// <param name="subclassType"></param>
    /// <returns></returns>
    public static List<string> GetTalentsOfSubclass(SubclassType subclassType)
    {
        // Each call builds a new list of the talent enum's member names, so callers may change it.
        // None and undefined values log and return an empty list, which ClassTreeManager's loop
        // then simply skips. These names become keys added to a dictionary there, so a name
        // repeated across one class's subclasses would make Dictionary.Add throw.
        switch (subclassType)
        {
            case SubclassType.Berserker:
                return new List<string>(System.Enum.GetNames(typeof(BarbarianBerserkerTalent)));
            case SubclassType.Juggernaut:
                return new List<string>(System.Enum.GetNames(typeof(BarbarianJuggernautTalent)));
            case SubclassType.Warlord:
                return new List<string>(System.Enum.GetNames(typeof(BarbarianWarlordTalent)));
            case SubclassType.Nature:
                return new List<string>(System.Enum.GetNames(typeof(DruidNatureTalent)));
            case SubclassType.Beast_Master:
                return new List<string>(System.Enum.GetNames(typeof(DruidBeastMasterTalent)));
            case SubclassType.Aurora:
                return new List<string>(System.Enum.GetNames(typeof(DruidAuroraTalent)));
            case SubclassType.Vanguard:
                return new List<string>(System.Enum.GetNames(typeof(KnightVanguardTalent)));
            case SubclassType.Hero:
                return new List<string>(System.Enum.GetNames(typeof(KnightHeroTalent)));
            case SubclassType.Defender:
                return new List<string>(System.Enum.GetNames(typeof(KnightDefenderTalent)));
            case SubclassType.Hallowed:
                return new List<string>(System.Enum.GetNames(typeof(PaladinHallowedTalent)));
            case SubclassType.Eclipse:
                return new List<string>(System.Enum.GetNames(typeof(PaladinEclipseTalent)));
            case SubclassType.Desecrated:
                return new List<string>(System.Enum.GetNames(typeof(PaladinDesecratedTalent)));
            case SubclassType.Assassin:
                return new List<string>(System.Enum.GetNames(typeof(RogueAssassinTalent)));
            case SubclassType.Duelist:
                return new List<string>(System.Enum.GetNames(typeof(RogueDuelistTalent)));
            case SubclassType.Trapper:
                return new List<string>(System.Enum.GetNames(typeof(RogueTrapperTalent)));
            case SubclassType.Alteration:
                return new List<string>(System.Enum.GetNames(typeof(WizardAlterationTalent)));
            case SubclassType.Arcane:
                return new List<string>(System.Enum.GetNames(typeof(WizardArcaneTalent)));
            case SubclassType.Destruction:
                return new List<string>(System.Enum.GetNames(typeof(WizardDestructionTalent)));
            
            case SubclassType.None:
                Debug.Log($"Unable to retrieve Talents for Subclass Type {subclassType} (no Subclass Type provided).");
                return new List<string>();
            default:
                Debug.Log($"Unable to retrieve Talents for Subclass Type {subclassType} (invalid Subclass Type provided).");
                return new List<string>();
        }
    }
    
}
