using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Model class of a raider's class and its subclasses, with the Class Type enum list of values: the actual classes
/// </summary>
[System.Serializable]
public class RaiderClassData
{
    /// <summary>
    /// Lets data saved under the old field name ClassName load into className.
    /// </summary>
    [FormerlySerializedAs("ClassName")]
    public ClassType className;
    [FormerlySerializedAs("Subclasses")]
    public List<RaiderSubclass> subclasses;
    
    [System.Serializable]
    public enum ClassType
    {
        /// <summary>
        /// None is value 0: the default for unset fields and the result of failed parses.
        /// </summary>
        None,
        Barbarian,
        Druid,
        Knight,
        Paladin,
        Rogue,
        Wizard
    }
    
    public RaiderClassData(ClassType classType = ClassType.None, List<RaiderSubclass> raiderSubclasses = null)
    {
        className = classType;
        // A null argument becomes an empty list, so subclasses is never null after construction.
        subclasses = raiderSubclasses ?? new List<RaiderSubclass>();
    }

    /// <summary>
    /// Get the Class Type Enum value of a raider class, based on a string.
    /// </summary>
    /// <param name="classString"></param>
    /// <returns></returns>
    public static ClassType GetEnumOfClassString(string classString = "None")
    {
        // Input is title-cased before parsing, so "WIZARD" becomes "Wizard". Unknown text gives
        // None. Enum.TryParse also accepts numbers, so "3" gives Paladin. Null input throws.
        return System.Enum.TryParse(ConvertToTitleCase(classString.ToLower()), out ClassType result) ? result : ClassType.None;
    }

    /// <summary>
    /// return Subclasses of a Class Type, as list of strings
    /// </summary>
    /// <param name="classType"></param>
    /// <returns>List(string) subclass types of the passed class type</returns>
    public static List<string> GetSubclassesOfClass(ClassType classType)
    {
        switch (classType)
        {
            case ClassType.Barbarian:
                return new List<string>(System.Enum.GetNames(typeof(BarbarianSubclassType)));
            case ClassType.Druid:
                return new List<string>(System.Enum.GetNames(typeof(DruidSubclassType)));
            case ClassType.Knight:
                return new List<string>(System.Enum.GetNames(typeof(KnightSubclassType)));
            case ClassType.Paladin:
                return new List<string>(System.Enum.GetNames(typeof(PaladinSubclassType)));
            case ClassType.Rogue:
                return new List<string>(System.Enum.GetNames(typeof(RogueSubclassType)));
            case ClassType.Wizard:
                return new List<string>(System.Enum.GetNames(typeof(WizardSubclassType)));
            // None and unknown types both return an empty list rather than null.
            case ClassType.None:
                Debug.Log($"Unable to retrieve Subclasses for Class Type {classType} (no Class Type provided).");
                return new List<string>();
            default:
                Debug.Log($"Unable to retrieve Subclasses for Class Type {classType} (invalid Class Type provided).");
                return new List<string>();
        }
        
    }
    
    /// <summary>
    /// A fixed en-US culture keeps title-casing the same on every device, whatever its culture
    /// settings.
    /// </summary>
    public static TextInfo textinfo = new CultureInfo("en-US",false).TextInfo;
    public static string ConvertToTitleCase(string stringToConvert)
    {
        return textinfo.ToTitleCase(stringToConvert.ToLower());
    }
}
