/*
 * Holds the data for removing socketed items in bulk for one raider. The constructor copies the
 * ids and both hashes and draws a fresh client seed.
 */
using TelriVik.GameServices;

public class MassUnsocket
{
    public int raider_id;
    public string itemIds;
    public string unity_inventory_hash;
    public string unity_unsocketItems_hash;
    public string clientSeed;
    public MassUnsocket(int raiderId, string itemIndexes, string inventoryHash, string unsocketItemsHash)
    {
        this.raider_id = raiderId;
        this.itemIds = itemIndexes;
        this.unity_inventory_hash = inventoryHash;
        this.unity_unsocketItems_hash = unsocketItemsHash;
        clientSeed = BackendService.MakeNewSeed();
    }
}
