using System.Collections.Generic;

/// <summary>
/// Big model class used to parse Raider's Classes
/// </summary>
[System.Serializable]
public class RaiderClasses
{
    /// <summary>
    /// Has no initialiser, so this stays null when the data omits "classes".
    /// </summary>
    public List<CharacterClass> classes;
}
