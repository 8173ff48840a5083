namespace Enums
{
    /// <summary>
    /// Names equal the server's effect trait strings. No member is 0: ToEnum gives 0 for a name it
    /// cannot parse, so an unknown server string matches no case.
    /// </summary>
    public enum ETraits
    {
        buff = 1,
        debuff = 2,
        ability = 3,
        aura = 4,
    }
}
