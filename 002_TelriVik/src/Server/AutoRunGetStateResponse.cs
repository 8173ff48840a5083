/*
 * Holds an auto-run's state: the loot results gathered, whether it has completed, and how many
 * runs remain.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Networking;

namespace Server
{
    public class AutoRunGetStateResponse
    {
        public readonly List<RaiderLootResult> lootResults;
        public readonly bool completed;
        public readonly int runsRemaining;
    }
}
