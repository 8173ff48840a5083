/*
 * Wraps the single item that one autorun result cell displays.
 */
using TelriVik.Data;

public class AutorunScrollerData
{
    public Item item;
}
