namespace Enums
{
    /// <summary>
    /// The member names are the PlayerPrefs keys. IsKeyAssigned walks Enum.GetNames, so the first
    /// option holding a key in this order wins.
    /// </summary>
    public enum EKeyBindCombatOptions
    {
        Attack = 0,
        NextTarget = 1,
        Defend = 2,
        Rune = 3,
        RunAway = 4,
        Skill1 = 5,
        Skill2 = 6,
        Skill3 = 7,
        Skill4 = 8,
        Skill5 = 9,
        Skill6 = 10,
        Skill7 = 11,
        Skill8 = 12,
        Consumable1 = 13,
        Consumable2 = 14,
        Consumable3 = 15,
        Consumable4 = 16,
        Consumable5 = 17,
    }
}
