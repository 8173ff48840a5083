namespace Enums
{
    /// <summary>
    /// Stat filter mask: each stat is its own bit, combined with |= and removed with ^=. The member
    /// names are the toggle labels.
    /// </summary>
    [System.Flags]
    public enum EItemStats
    {
        None = 0,
        Agi = 1,
        Cha = 2,
        Int = 4,
        Luc = 8,
        Str = 16,
        Wis = 32,
    }
}
