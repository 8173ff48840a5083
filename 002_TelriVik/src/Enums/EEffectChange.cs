namespace Enums
{
    /// <summary>
    /// Names equal the server's change strings. No member is 0: ToEnum gives 0 for a name it cannot
    /// parse, so an unknown server string matches no case.
    /// </summary>
    public enum EEffectChange
    {
        add = 1,
        update = 2,
        remove = 3,
    }
}
