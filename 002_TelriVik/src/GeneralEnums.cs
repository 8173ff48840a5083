/// <summary>
/// Declares small shared enums: four directions numbered clockwise from Up, so adding 2 modulo 4
/// gives the opposite direction. The others cover dungeon-select filters, end-of-animation actions,
/// rarities, equipment slots and a three-state rerun status.
/// </summary>
public enum Direction
{
    Up = 0,
    Right = 1,
    Down = 2,
    Left = 3,
}

/// <summary>
/// none and None are one value: DungeonSelectFilterHandler spells it one way, MissionsManager the
/// other.
/// </summary>
public enum EDungeonSelectFilter
{
    /// <summary>
    /// Both names share 0, so ToString() on that value may return either name; compare by value,
    /// not by string.
    /// </summary>
    none = 0,
    None = 0,
    keyCost = 1,
    suggestedLevel = 2,
}

public enum EOnEndAnimationAction
{
    none = 0,
    stay = 1,
    replay = 2,
}

public enum ERarity
{
    None = 0,
    Fodder = 1,
    Common = 2,
    Uncommon = 3,
    Rare = 4,
    Epic = 5,
    Legendary = 6,
    Mythic = 7,
    Limited = 8,
    Placeholder = 9,
}

public enum ESlot
{
    None = 0,
    Dress = 1,
    Helmet = 2,
    Back = 3,
    Main_Hand = 4,
    Off_Hand = 5,
    Trinket = 6,
    Tome = 7,
    KnickKnack = 8,
    Background = 9,
    Finger = 10,
    Neck = 11,
    Boots = 12,
    Belt = 13,
}

internal enum ReRunState
{
    Unrequested = 0,
    Requested = 1,
    Failed = 2,
}
