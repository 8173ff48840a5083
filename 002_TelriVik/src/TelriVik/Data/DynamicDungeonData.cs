/*
 * Plain serializable dungeon records, each with act, location, cost, image and difficulty fields,
 * plus a payload wrapping a list of them; ToString renders a record as its Json.NET JSON text.
 */
namespace TelriVik.Data {
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	
	[Serializable]
	public class DynamicDungeonData
	{
		public int act;
		public string title;
		public string location;
		public string instanceType;
		public string[] suggestedLevel;
		public int keysCost;
		public string description;
		public int imageIndex;
		public string imageURL;
		public string difficulty;
		
		public override string ToString() {
			return JsonConvert.SerializeObject(this);
		}
	}

	[Serializable]
	public class DynamicDungeonPayload
	{
		public List<DynamicDungeonData> dungeons;
	}
}
