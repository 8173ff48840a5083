/*
 * Holds the settings for forging many items for one raider in a single request. The constructor
 * copies each argument into its field: item indexes, inventory and forge-item hashes, name and
 * slot, risk limit, level cutoff, and one recycle flag per rarity. It also draws a fresh client
 * seed, so every new instance carries its own.
 */
using TelriVik.GameServices;

public class MassForgeItems
{
    public int id;
    public string itemIds;
    public string unity_inventory_hash;
    public string unity_forgeItems_hash;
    public string item_name;
    public string item_slot;
    public string risk_limit;
    public string level_cutoff;
    public bool recycleCommon;
    public bool recycleUncommon;
    public bool recycleRare;
    public bool recycleEpic;
    public string clientSeed;
    public MassForgeItems(int raiderId, string itemIndexes, string inventoryHash, string forgeItemsHash, string forgeItemName, string forgeSlot, string forgeRiskLimit, string levelCutoff, bool common, bool uncommon, bool rare, bool epic)
    {
        this.id = raiderId;
        this.itemIds = itemIndexes;
        this.unity_inventory_hash = inventoryHash;
        this.unity_forgeItems_hash = forgeItemsHash;
        this.item_name = forgeItemName;
        this.item_slot = forgeSlot;
        this.risk_limit = forgeRiskLimit;
        this.level_cutoff = levelCutoff;
        this.recycleCommon = common;
        this.recycleUncommon = uncommon;
        this.recycleRare = rare;
        this.recycleEpic = epic;
        this.clientSeed = BackendService.MakeNewSeed();
    }
}
