using TelriVik.GameServices;

public class MassUnsocket
{
    public int raider_id;
    public string itemIds;
    public string unity_inventory_hash;
    public string unity_unsocketItems_hash;
    public string clientSeed;
    /// <summary>
    /// The fourth argument fills unity_unsocketItems_hash despite its name.
    /// </summary>
    public MassUnsocket(int raiderId, string itemIndexes, string inventoryHash, string forgeItemsHash)
    {
        this.raider_id = raiderId;
        this.itemIds = itemIndexes;
        this.unity_inventory_hash = inventoryHash;
        this.unity_unsocketItems_hash = forgeItemsHash;
        clientSeed = BackendService.MakeNewSeed();
    }
}
