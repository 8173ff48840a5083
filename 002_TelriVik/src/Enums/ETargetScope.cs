namespace Enums
{
    /// <summary>
    /// Names equal the server's target scope strings. No member is 0: ToEnum gives 0 for a name it
    /// cannot parse, so an unknown server string matches no case.
    /// </summary>
    public enum ETargetScope
    {
        single = 1,
        multiple = 2,
        all = 3,
    }
}
