namespace Enums
{
    /// <summary>
    /// Inventory tab and sort; the inspector buttons pass these as ints, and Equipment (0) is the
    /// tab the menu starts on.
    /// </summary>
    public enum EInventoryFilter
    {
        Equipment = 0,
        Runes = 1,
        Gems = 2,
        Potions = 3,
        Mounts = 4,
        AscIlvl = 5,
        DescIlvl = 6,
        AscRarity = 7,
        DescRarity = 8,
        Agility = 9,
        Intelligence = 10,
        Strength = 11,
        Charm = 12,
        Luck = 13,
        Wisdom = 14,
    }
}
