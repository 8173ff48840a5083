/*
 * Holds the result of one forge: the outcome as text and the resulting inventory item.
 */
using TelriVik.Data;
using Newtonsoft.Json;

public class SingleForgeResult
{
    public string forgingOutcome;
    public InventoryItem item;
}
