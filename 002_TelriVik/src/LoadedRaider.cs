/*
 * Wraps one raider's RaiderData with a guild flag and an owner username. Slot checks scan the
 * inventory for an equipped item in a slot. GetNameForInit looks up the active raider's username
 * in the guild data. RaiderToSend flattens a raider into a payload that refers to equipped items
 * by their inventory position. CheckIfFavorite reads a comma-separated favourites list from
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class LoadedRaider
{
    public RaiderData raiderData;
    public bool guildRaider;
    public string username;
    
    /// <summary>
    /// Each has-property scans the whole inventory again every time it is read.
    /// </summary>
    public bool hasDress => GetEquippedItem(ESlot.Dress) != null;
    public bool hasWeapon => GetEquippedItem(ESlot.Main_Hand) != null;
    public bool hasRing => GetEquippedItem(ESlot.Finger) != null;
    public bool hasNeck => GetEquippedItem(ESlot.Neck) != null;
    public bool hasKnickKnack => GetEquippedItem(ESlot.KnickKnack) != null;
    public bool hasOffHand => GetEquippedItem(ESlot.Off_Hand) != null;
    public bool hasHelmet => GetEquippedItem(ESlot.Helmet) != null;
    public bool hasBoots => GetEquippedItem(ESlot.Boots) != null;
    public bool hasBelt => GetEquippedItem(ESlot.Belt) != null;

    public static string GetNameForInit()
    {
        // Returns null when no guild data is loaded; otherwise it asks the guild data for the
        // active raider's username by tokenId.
        return ServiceLocator.Get<PlayerData>().GuildRaidersData != null ? ServiceLocator.Get<PlayerData>().GuildRaidersData.GetUserName(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId) : null;
    }

    public LoadedRaider(RaiderData newRaider, bool guildRaider, string username = null)
    {
        raiderData = newRaider;
        this.guildRaider = guildRaider;
        // A null argument leaves username unchanged.
        if (username != null) this.username = username;
    }

    public string GetHair()
    {
        var avatar = raiderData.avatar;
        return avatar.hair;
    }

    public string GetFace()
    {
        return raiderData.avatar.face;
    }

    public string GetBody()
    {
        return raiderData.avatar.body;
    }

    /// <summary>
    /// Returns the first equipped item for the slot in inventory order, or null.
    /// </summary>
    public Item GetEquippedItem(ESlot itemType)
    {
        for (var i = 0; i < raiderData.inventory.Count; i++)
            if (raiderData.inventory[i].equipped && itemType == raiderData.inventory[i].item.eSlot)
                return raiderData.inventory[i].item;
        return null;
    }

    public int GetNumAbilitiesEquipped()
    {
        var num = 0;
        for (var i = 0; i < raiderData.abilities.Count; i++) if (raiderData.abilities[i].equipped) num++;
        return num;
    }

    public class RaiderToSend
    {
        public string name;
        public TelriVik.Data.Avatar avatar;
        /// <summary>
        /// Positions in the inventory list: an inventory of 4 with items 1 and 3 equipped gives [1,
        /// 3] and inventory_count 4.
        /// </summary>
        public List<int> equipped_indices = new List<int>();
        public int inventory_count;
        public Stats stats;
        public List<Abilities> abilities;

        public RaiderToSend(RaiderData raider)
        {
            name = raider.name;
            avatar = raider.avatar;
            for (var i = 0; i < raider.inventory.Count; i++) if (raider.inventory[i].equipped) equipped_indices.Add(i);
            inventory_count = raider.inventory.Count;
            stats = raider.stats;
            // Assigns the raider's own abilities list.
            abilities = raider.abilities;
        }
    }

    public bool CheckIfFavorite()
    {
        // Each token is compared as an exact string: "12,7,30" marks tokenId 7 as a favourite, but
        // "12, 7" would not, because of the space.
        var value = PlayerPrefs.GetString("favorites").Split(',').ToList();
        return value.FindIndex(f => string.Equals(f, raiderData.tokenId.ToString())) > -1;
    }
}
