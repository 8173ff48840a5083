/*
 * Holds the loot one raider received: items, experience and token id. ToString prints items
 * through the list's own ToString, which shows the type name rather than the entries.
 */
using System.Collections.Generic;
using TelriVik.Data;
using Newtonsoft.Json;

public class RaiderLootResult
{
    public readonly List<Item> items;
    public readonly int experience;
    public readonly int tokenId;
    public readonly string raiderName;

    override public string ToString()
    {
        var obj = "RaiderName : " + raiderName;
        obj += "\n tokenId +: " + tokenId;
        obj += "\n Items : " + items;
        obj += "\n experience : " + experience;

        return obj;
    }
}
