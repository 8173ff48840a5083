/*
 * Holds a list of Item objects; the constructor replaces the default empty list with the one
 * passed in.
 */
using System;
using System.Collections.Generic;
using TelriVik.Data;
using Newtonsoft.Json;

namespace TelriVik.Data
{
	[Serializable]
	public class DungeonLootData
	{
		public List<Item> DungeonLootItems = new List<Item>();
		public DungeonLootData(List<Item> lootItems)
		{
			DungeonLootItems = lootItems;
		}
	}
}
