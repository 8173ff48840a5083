/*
 * Holds the data for forging one item: an id, three item ids, a hash, a name and a slot. Each new
 * instance also draws a fresh client seed from BackendService.MakeNewSeed.
 */
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Sirenix.OdinInspector;
using UnityEngine;

public class ForgeSingleItem
{
    public int id;
    public int item1;
    public int item2;
    public int item3;
    public string hash;
    public string item_name;
    public string item_slot;
    public string clientSeed = BackendService.MakeNewSeed();
}
