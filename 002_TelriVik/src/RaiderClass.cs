using System.Collections.Generic;

/// <summary>
/// Big model class used to parse Raider's Classes
/// </summary>
[System.Serializable]
public class RaiderClass
{
    /// <summary>
    /// Starts as an empty list, so data without "classes" leaves an empty list rather than null.
    /// </summary>
    public List<CharacterClass> classes = new List<CharacterClass>();
}
