namespace Enums
{
    /// <summary>
    /// Values 1 to 6 are the general sorts; from 7 up each value sorts by one stat (the callers
    /// compare with Asc or AscValue). Files spell some members several ways, so none, None and
    /// NoSort share 0, and Asc and AscValue share 7 with Agility.
    /// </summary>
    public enum ESortByFilter
    {
        none = 0,
        None = 0,
        NoSort = 0,
        AscILvl = 1,
        DescILvl = 2,
        AscRarity = 3,
        DescRarity = 4,
        WithGem = 5,
        WithoutGem = 6,
        Agility = 7,
        Asc = 7,
        AscValue = 7,
        Charm = 8,
        Intelligence = 9,
        Luck = 10,
        Strength = 11,
        Wisdom = 12,
    }
}
