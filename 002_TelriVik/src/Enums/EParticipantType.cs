namespace Enums
{
    /// <summary>
    /// Names equal the server's participant type strings. No member is 0: ToEnum gives 0 for a name
    /// it cannot parse, so an unknown server string matches no case.
    /// </summary>
    public enum EParticipantType
    {
        raider = 1,
        monster = 2,
        mob = 3,
        minion = 4,
    }
}
