/*
 * Caches dungeon definitions and loot tables that the server sends as JSON text. The single-raider
 * and party dungeon lists are each parsed into a dictionary keyed by instance type. The endless
 * dungeon is kept apart in one field that both setters overwrite, so the later call wins. Loot
 * payloads are stored as parsed JSON and turned into an Item list on each lookup, so each loot
 * setter must run before its getter.
 */
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TelriVik.GameServices
{
    public class ServerSharedData : GameService
    {
        public DynamicDungeonData endlessDungeonData;
        JObject _dungeonLootJson;
        JObject _partyDungeonLootJson;
        public Dictionary<string, DynamicDungeonData> DungeonsDataDic;
        public Dictionary<string, DynamicDungeonData> PartyDungeonsDataDic;

        public void SetDynamicDungeonsData(string obj)
        {
            DynamicDungeonPayload dungeons = JsonUtility.FromJson<DynamicDungeonPayload>(obj);
            // Each call replaces the whole dictionary, so dungeons missing from a new payload
            // disappear.
            DungeonsDataDic = new Dictionary<string, DynamicDungeonData>();

            foreach (var dungeon in dungeons.dungeons)
            {
                if (dungeon.instanceType == Enums.EInstanceType.ENDLESS_DUNGEON.ToString())
                {
                    endlessDungeonData = dungeon;
                }
                else if (!DungeonsDataDic.ContainsKey(dungeon.instanceType))
                {
                    DungeonsDataDic.Add(dungeon.instanceType, dungeon);
                }
                else
                {
                    // On a repeated instance type the first entry stays, and later ones are only
                    // logged.
                    Debug.LogError(dungeon.instanceType + " is duplicated, check DungeonsData scriptable objects");
                    continue;
                }
            }
        }

        /// <summary>
        /// Same routine for the party list; an endless dungeon here replaces the one stored by
        /// SetDynamicDungeonsData.
        /// </summary>
        public void SetDynamicMultiRaidDungeonsData(string obj)
        {
            DynamicDungeonPayload dungeons = JsonUtility.FromJson<DynamicDungeonPayload>(obj);
            PartyDungeonsDataDic = new Dictionary<string, DynamicDungeonData>();
            foreach (var dungeon in dungeons.dungeons)
            {
                if (dungeon.instanceType == Enums.EInstanceType.ENDLESS_DUNGEON.ToString())
                {
                    endlessDungeonData = dungeon;
                }
                else if (!PartyDungeonsDataDic.ContainsKey(dungeon.instanceType))
                {
                    PartyDungeonsDataDic.Add(dungeon.instanceType, dungeon);
                }
                else
                {
                    Debug.LogError(dungeon.instanceType + " is duplicated, check DungeonsData scriptable objects");
                    continue;
                }
            }
        }

        public void SetDungeonLootData(string payload)
        {
            // Keeps the payload as a JObject whose top-level keys are instance types.
            _dungeonLootJson = JObject.Parse(payload);
        }

        public void SetMultiRaiderDungeonLootData(string payload)
        {
            _partyDungeonLootJson = JObject.Parse(payload);
        }

        public DungeonLootData GetDungeonLootData(string dungeonInstanceType)
        {
            // A missing key yields null and the method returns null; calling this before
            // SetDungeonLootData throws, because the field is still null.
            if (_dungeonLootJson[dungeonInstanceType] != null)
            {
                // Deserializes on every call, so each caller gets its own Item list.
                return new DungeonLootData(JsonConvert.DeserializeObject<List<Item>>(_dungeonLootJson[dungeonInstanceType].ToString()));
            }
            return null;
        }

        public DungeonLootData GetPartyDungeonLootData(string dungeonInstanceType)
        {
            if (_partyDungeonLootJson[dungeonInstanceType] != null)
            {
                return new DungeonLootData(JsonConvert.DeserializeObject<List<Item>>(_partyDungeonLootJson[dungeonInstanceType].ToString()));
            }
            return null;
        }

        public override void InitializeService()
        {
            ServiceLocator.Register<ServerSharedData>(this);
            _isServiceInitialized = true;
            base.InitializeService();
        }
    }
}
