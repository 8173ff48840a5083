namespace Enums
{
    /// <summary>
    /// The basic ability action types (the ids Abilities lists). ParticipantView tests action type
    /// strings with Enum.IsDefined, so the names must equal them exactly.
    /// </summary>
    public enum ECombatActionAbility
    {
        battle_cry = 0,
        brace = 1,
        counterattack = 2,
        imbue_weapon = 3,
        magic_armor = 4,
        magic_missiles = 5,
        sharp_eyes = 6,
        sneak = 7,
        sure_strike = 8,
    }
}
