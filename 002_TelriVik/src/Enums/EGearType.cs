namespace Enums
{
    /// <summary>
    /// Parsed from Item.gearType with ToEnum, so an unknown gear type is None. Rune has the value
    /// of ESlot.KnickKnack because InventoryMenuManager passes (int)EGearType.Rune as a slot to
    /// InventoryFilterHandler, and runes are worn in the knickknack slot.
    /// </summary>
    public enum EGearType
    {
        None = 0,
        Rune = 8,
    }
}
