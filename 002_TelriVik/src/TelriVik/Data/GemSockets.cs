/*
 * Maps an item's single gem socket to a stat bonus: the gem's internal name picks the stat and its
 * rarity picks the amount.
 */
using System;
using UnityEngine;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Extensions;
using JetBrains.Annotations;

namespace TelriVik.Data
{
	[Serializable]
	public class LeanItem
	{
		public string rarity;
		public string internalName;
		public string name;
		public string category;
	}
	
	[Serializable]
	public class GemSockets
	{
		[CanBeNull]
		public LeanItem SOCKET_ONE;

		public GemSockets()
		{
			SOCKET_ONE = null;
		}

		public (string, int) GetStatValuePairFromGem()
		{
			if (SOCKET_ONE == null)
			{
				return ("", 0);
			}

			// Split with a limit of two, so "GEM_GARNET" yields "garnet" and Strength, while a
			// name with two underscores leaves a suffix matching no case; a name without one is
			// used whole.
			string[] gemInternalPieces = SOCKET_ONE.internalName.Split(new[] { '_' }, 2);
			string stat;
			int amount;

			switch (gemInternalPieces[gemInternalPieces.Length - 1].ToLower())
			{
				case "amber":
					stat = "Charm";
					break;
				case "diamond":
					stat = "Agility";
					break;
				case "emerald":
					stat = "Luck";
					break;
				case "garnet":
					stat = "Strength";
					break;
				case "onyx":
					stat = "Wisdom";
					break;
				case "sapphire":
					stat = "Intelligence";
					break;
				default:
					stat = "";
					break;
			}

			// Stat and amount are chosen independently: an unknown rarity gives ("Strength", 0)
			// for a garnet, and "rare" gives 20.
			switch (SOCKET_ONE.rarity.ToLower())
			{
				case "common":
					amount = 10;
					break;
				case "uncommon":
					amount = 15;
					break;
				case "rare":
					amount = 20;
					break;
				case "epic":
					amount = 25;
					break;
				default:
					amount = 0;
					break;
			}

			return (stat, amount);
		}
	}
}
