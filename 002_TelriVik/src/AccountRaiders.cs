/*
 * Keeps the account's loaded raiders as a list inside a Unity asset and merges fresh server copies
 * into it. The three update methods find their entry by raiderData.id, while GetRaiderById matches
 * on tokenId instead. When no entry matches, every update method does nothing and never adds a
 * raider.
 */
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.Data;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "AccountRaiders", menuName = "Raiders/AccountRaiders", order = 0)]
public class AccountRaiders : ScriptableObject
{
    public List<LoadedRaider> RaidersInAccount = new List<LoadedRaider>();

    /// <summary>
    /// Swaps in the new object at the first matching position, so any other reference to the old
    /// LoadedRaider stops seeing later changes.
    /// </summary>
    public void UpdateRaider(LoadedRaider currentRaider)
    {
        for (var i = 0; i < RaidersInAccount.Count; i++)
            if (RaidersInAccount[i].raiderData.id == currentRaider.raiderData.id)
            {
                RaidersInAccount[i] = currentRaider;
                return;
            }
    }

    /// <summary>
    /// Keeps the existing LoadedRaider object and copies the new data into its RaiderData. The
    /// break stops after the first match.
    /// </summary>
    public void UpdateRaiderMetaData(LoadedRaider currentRaider)
    {
        foreach (var r in RaidersInAccount.Where(r => r.raiderData.id == currentRaider.raiderData.id))
        {
            r.raiderData.UpdateRaiderData(currentRaider.raiderData);
            break;
        }
    }

    public void UpdateRaiderInventory(LoadedRaider currentRaider)
    {
        foreach (var r in RaidersInAccount)
            if (r.raiderData.id == currentRaider.raiderData.id && r.raiderData.inventory != currentRaider.raiderData.inventory)
            {
                r.raiderData.inventory.Clear();
                foreach (var item in currentRaider.raiderData.inventory)
                {
                    // Enums are filled before the item joins the list, and textures are downloaded
                    // only for equipped items.
                    item.item.FillEnums();
                    r.raiderData.inventory.Add(item);
                    if (item.equipped) item.item.DownloadItemTextures();
                }

                break;
            }
    }

    /// <summary>
    /// Looks up by tokenId, not id, and returns null when nothing matches.
    /// </summary>
    public LoadedRaider GetRaiderById(int id)
    {
        foreach (var r in RaidersInAccount) if (r.raiderData.tokenId == id) return r;
        return null;
    }
}
