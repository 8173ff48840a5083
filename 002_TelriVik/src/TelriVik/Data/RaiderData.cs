/*
 * Holds one character's server record: identity, progression, stats, avatar, inventory, abilities,
 * and ranked and restriction data. It can refresh progression from a newer record and download the
 * avatar and equipped-item textures one after another. It also formats the inventory as text.
 * GuildRaiderData adds the owner's username, and RankedData and Restrictions are the nested
 * payloads.
 */
using System;
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Enums;
using System.Collections.Generic;
using UnityEngine;

namespace TelriVik.Data
{
	[Serializable]
	public class RaiderData
	{
		public string id;
		public string createdAt;
		public string updatedAt;
		public int tokenId;
        public string name;
		
		public int xp;
		public int maxXP;
		public int level;
		
		public bool New;
		public Avatar avatar;
		public Stats stats;
		public List<InventoryItem> inventory = new List<InventoryItem>();
		
		public List<Abilities> abilities;
		public List<CharacterClass> classes;
		public string lastRaided;
		
		public int raidsRemaining;
		public int endlessRaidsRemaining;
		public int raidsCompleted;
		
		public int generation;

		public string race;
		public int paidResets;
        public string preOrderTokenId;
        public string preOrderTokenName;
        public RankedData rankedData { get; set; }
	
        public Restrictions restrictions;
        public OngoingInstance OngoingInstance;
	
		public int StatPointsForLevel()
		{
			// Seven points per level past the first: level 1 gives 0, level 5 gives 28, and level
			// 0 gives -7.
			return (level -1) * 7;
		}

		/// <summary>
		/// Copies progression fields only; identity, avatar, inventory, race, restrictions and
		/// OngoingInstance keep their values, and a null rankedData in the update keeps the old
		/// one.
		/// </summary>
		public void UpdateRaiderData(RaiderData newRaiderData)
		{
			xp = newRaiderData.xp;
			maxXP = newRaiderData.maxXP;
			level = newRaiderData.level;
			stats = newRaiderData.stats;
			abilities = newRaiderData.abilities;
			classes = newRaiderData.classes;
			lastRaided = newRaiderData.lastRaided;
			raidsRemaining = newRaiderData.raidsRemaining;
			endlessRaidsRemaining = newRaiderData.endlessRaidsRemaining;
			paidResets = newRaiderData.paidResets;
			raidsCompleted = newRaiderData.raidsCompleted;
			updatedAt = newRaiderData.updatedAt;
			rankedData = newRaiderData.rankedData ?? rankedData;
		}

		public void DownloadAvatarTextures(Action callback = null)
		{
			avatar.DownloadTextures(callback);
		}
		
		public void DownloadAllEquippedTextures(Action callback = null)
		{
			List<InventoryItem> equippedItems = new List<InventoryItem>();
			for (int i = 0; i < inventory.Count; i++)
			{
				// Every item gets its enums filled, equipped or not, because the texture download
				// switches on eSlot.
				inventory[i].item.FillEnums();
				if(inventory[i].equipped)
				{
					equippedItems.Add(inventory[i]);
				}
			}

			// With nothing equipped the callback fires at once.
			if (equippedItems.Count > 0)
			{
				DownloadNextItemRecursive(equippedItems, 0, callback);
			}
			else
			{
				callback?.Invoke();
			}
		}

		private static void DownloadNextItemRecursive(List<InventoryItem> items, int index, Action callback = null)
		{
			try
			{
				// Each download starts from the previous item's completion callback, so items load
				// one at a time in inventory order.
				items[index].DownloadItemTextures(() =>
				{
					// Post-increment tests the old index, then advances it. With three items, 0
					// and 1 recurse with 1 and 2, and 2 fails the test and invokes callback.
					if (index++ < items.Count - 1)
					{
						DownloadNextItemRecursive(items, index, callback);
					}
					else
					{
						callback?.Invoke();
					}
				});
			}
			catch (Exception e)
			{
				// The callback fires before logging so the waiting caller still continues.
				callback?.Invoke();
				ServiceLocator.Get<LoggerService>().LogError(e.ToString());
			}
		}

		public List<Abilities> GetAbilitiesEquipped()
		{
			List<Abilities> equippedAbilities = new List<Abilities>();
			// abilities has no initializer, so it must have come from the data before this runs.
			foreach (var ability in abilities)
			{
				if (ability.equipped)
				{
					equippedAbilities.Add(ability);
				}
			}

			return equippedAbilities;
		}

		public string ToStringInventoryList()
		{
			string description = "";

			description += $"count : {inventory.Count}\n";

			for (int i = 0; i < inventory.Count; i++)
			{
				description += $"\n {i} : {inventory[i].item.internalName} | {inventory[i].item.level}";
			}

			return description;
		}

	}
	
	[Serializable]
	public class GuildRaiderData : RaiderData
	{
		public string username;
	}

	[Serializable]
	public class RankedData
	{
		[field: SerializeField] public string id { get; set; }
		[field: SerializeField] public string createdAt { get; set; }
		[field: SerializeField] public string updatedAt { get; set; }
		[field: SerializeField] public int tokenId { get; set; }
		[field: SerializeField] public int reputation { get; set; }
		[field: SerializeField] public int lastSeason { get; set; }
		[field: SerializeField] public int rankedWins { get; set; }
		[field: SerializeField] public int rankedLosses { get; set; }
		[field: SerializeField] public int rankedBattleCount { get; set; }
	}
	
	[Serializable]
	public class Restrictions
	{
		[Newtonsoft.Json.JsonProperty("contentProgression")]
		public System.Collections.Generic.Dictionary<string, int> contentProgression { get; set; }

		[Newtonsoft.Json.JsonProperty("contentUnlocked")]
		public System.Collections.Generic.Dictionary<string, bool> contentUnlocked { get; set; }
	}
}
