namespace Enums
{
    /// <summary>
    /// Names equal the server's target type strings. No member is 0: ToEnum gives 0 for a name it
    /// cannot parse, so an unknown server string matches no case.
    /// </summary>
    public enum ETargetType
    {
        self = 1,
        ally = 2,
        enemy = 3,
        all = 4,
        other = 5,
        ally_minion = 6,
        enemy_minion = 7,
    }
}
