/*
 * Builds MD5 digests of inventory items so that item sets can be compared by hash. Both methods
 * keep only items whose level is above zero and wrap each one in a small record. They then
 * serialize the list to JSON, encode it as UTF-8 and hash the bytes with the caller's MD5
 * instance. The digest therefore depends on item order and on every field the records serialize.
 */
using TelriVik.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Server
{
    public class ItemHashGenerator
    {
        /// <summary>
        /// Items are picked by index in the order of _selectedItemsToHash, so indices [2, 0] hash
        /// inventory[2] and then inventory[0]. A repeated index adds the item twice, and an index
        /// outside the inventory throws.
        /// </summary>
        public byte[] GenerateItemsHash(List<InventoryItem> _inventory, List<int> _selectedItemsToHash, MD5 md5)
        {
            List<SoldItemsHash> itemHashList = new List<SoldItemsHash>();

            List<InventoryItem> selectedInventoryList = new List<InventoryItem>();

            for (int i = 0; i < _selectedItemsToHash.Count; i++)
            {
                selectedInventoryList.Add(_inventory[_selectedItemsToHash[i]]);
            }

            foreach (InventoryItem inventoryItem in selectedInventoryList)
            {
                if (inventoryItem.item.level > 0)
                {
                    // Negative stats are clamped to zero before hashing, so a stat of -3 hashes as
                    // 0; if Stats is a class, these writes also change the item itself.
                    Stats itemStats = inventoryItem.item.stats;

                    if (itemStats.agility < 0)
                        itemStats.agility = 0;

                    if (itemStats.charm < 0)
                        itemStats.charm = 0;

                    if (itemStats.intelligence < 0)
                        itemStats.intelligence = 0;

                    if (itemStats.luck < 0)
                        itemStats.luck = 0;

                    if (itemStats.strength < 0)
                        itemStats.strength = 0;

                    if (itemStats.wisdom < 0)
                        itemStats.wisdom = 0;

                    SoldItemsHash newItemHash = new SoldItemsHash(inventoryItem.item.internalName, inventoryItem.item.level, itemStats);
                    itemHashList.Add(newItemHash);
                }
            }

            var serializedInventory = JsonConvert.SerializeObject(itemHashList);

            byte[] serializedInventoryBytes = Encoding.UTF8.GetBytes(serializedInventory);
            return md5.ComputeHash(serializedInventoryBytes);
        }

        public byte[] GenerateInventoryHash(List<InventoryItem> _inventory, MD5 md5)
        {
            List<InventoryHash> hash = new List<InventoryHash>();

            foreach (InventoryItem i in _inventory)
            {
                if (i.item.level > 0)
                {
                    InventoryHash itemHash = new InventoryHash(i.item.internalName, i.item.level);
                    hash.Add(itemHash);
                }
            }
            var serializedInventory = JsonConvert.SerializeObject(hash);
            Debug.Log(md5.ComputeHash(Encoding.UTF8.GetBytes(serializedInventory)));
            byte[] serializedInventoryBytes = Encoding.UTF8.GetBytes(serializedInventory);
            return md5.ComputeHash(serializedInventoryBytes);
        }
    }
}
