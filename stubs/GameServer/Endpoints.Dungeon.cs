// Stand-in for the game's server: the dungeon area — starting a raid (solo, party), abandoning one, and the dungeon
// instance each raid's secret names, answered over the socket hub (Sockets.cs) as the client's DungeonDataManager
// reads it: intro, explore (its floors are client-side), combat (its action is in Endpoints.Combat.cs), loot_result.
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    /// <summary>A running dungeon: its events in order (seed "dungeonRun") and where the raiders are in them.</summary>
    public sealed class DungeonInstance
    {
        public string Secret;
        public string PlayerSecret;
        public string InstanceType;
        public string Difficulty;
        public string Title;
        public List<int> TokenIds = new List<int>();
        public List<JsonObject> Events = new List<JsonObject>();
        public int Index;
        public bool Finished;

        public JsonObject Current => Events[Index];

        /// <summary>The get-state answer: InstanceEventGetStateResponse.</summary>
        public JsonObject GetState() => new JsonObject
        {
            ["instanceType"] = InstanceType,
            ["instanceDifficulty"] = Difficulty,
            ["instanceCompleted"] = (bool?)Current["instanceCompleted"] ?? false,
            ["eventType"] = (string)Current["eventType"],
            ["eventData"] = Current["eventData"]?.DeepClone() ?? new JsonObject(),
        };
    }

    public static partial class Endpoints
    {
        /// <summary>The running instances by secret.</summary>
        public static readonly Dictionary<string, DungeonInstance> DungeonInstances = new Dictionary<string, DungeonInstance>();

        /// <summary>
        /// Event actions other than "ready_for_next_event" (e.g. "combat", added in Endpoints.Combat.cs): the instance,
        /// the action's arguments (UserAction, or null); the result is the ack, WebSocketResponse {status, data}.
        /// </summary>
        public static readonly Dictionary<string, Func<DungeonInstance, JsonNode, JsonObject>> DungeonActions =
            new Dictionary<string, Func<DungeonInstance, JsonNode, JsonObject>>();

        public static JsonObject SocketOk(params string[] data) =>
            new JsonObject { ["status"] = "ok", ["data"] = new JsonArray(data.Select(d => (JsonNode)d).ToArray()) };

        public static JsonObject SocketNotOk(string reason) =>
            new JsonObject { ["status"] = "error", ["data"] = new JsonArray(reason) };

        static partial void MapDungeon(WebApplication app, State state)
        {
            app.UseWebSockets();
            Sockets.Map(app);

            // Solo raid: DungeonSecret {secret, secrets}. 403 when the raider is not the account's or has no run or keys.
            app.MapGet("/api/raid", (HttpRequest request) =>
            {
                var q = request.Query;
                if (!int.TryParse(q["id"], out var tokenId))
                {
                    return Error(400, "INVALID_ID");
                }
                lock (state.Gate)
                {
                    return StartRaid(state, request, new List<int> { tokenId }, q["instanceType"], q["difficulty"], q["instanceTitle"]);
                }
            });

            // Party raid: a flat JSON object of strings, still percent-escaped: id1, id2, id3, instanceType, difficulty, ...
            app.MapPost("/api/raid/multi", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                string Value(string key) => body?[key] is JsonValue v ? Uri.UnescapeDataString((string)v) : null;
                var ids = new[] { "id1", "id2", "id3" }.Select(Value).ToList();
                if (ids.Any(id => !int.TryParse(id, out _)))
                {
                    return Error(400, "INVALID_ID");
                }
                lock (state.Gate)
                {
                    return StartRaid(state, request, ids.Select(int.Parse).ToList(), Value("instanceType"), Value("difficulty"), Value("instanceTitle"));
                }
            });

            // Abandon: the raider's ongoing instance ends and is cleared.
            app.MapGet("/api/raid/abort", (string id) =>
            {
                if (!int.TryParse(id, out var tokenId))
                {
                    return Error(400, "INVALID_ID");
                }
                lock (state.Gate)
                {
                    var raider = state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == tokenId);
                    if (raider == null)
                    {
                        return Error(403, "NOT_YOUR_RAIDER");
                    }
                    var secret = (string)raider["OngoingInstance"]?["instanceSecret"];
                    if (secret != null && DungeonInstances.TryGetValue(secret, out var instance))
                    {
                        EndInstance(state, instance);
                    }
                    raider["OngoingInstance"] = null;
                    return Json(new JsonObject { ["status"] = "ok" });
                }
            });

            // The dungeon socket: server:ready once connected with a known secret.
            Sockets.OnConnect(async client =>
            {
                DungeonInstance instance;
                lock (state.Gate)
                {
                    instance = FindInstance(client.QueryValue("secret"));
                }
                if (instance != null)
                {
                    client.Items["dungeon"] = instance;
                    await client.Emit("server:ready");
                }
            });

            Sockets.On("instance:event:get-state:v1", (client, args) =>
            {
                lock (state.Gate)
                {
                    // Not a dungeon of this connection: another area's (null lets the next handler answer).
                    var instance = FindInstance(args.Count > 0 ? (string)args[0] : null) ?? client.Items.GetValueOrDefault("dungeon") as DungeonInstance;
                    return instance == null || instance.Finished ? null : instance.GetState();
                }
            });

            // instance:event:action:v1 (actionType, args). "ready_for_next_event" moves to the next event; after the last
            // (the completed instance) it ends the instance.
            Sockets.On("instance:event:action:v1", (client, args) =>
            {
                var actionType = args.Count > 0 ? (string)args[0] : null;
                var actionArgs = args.Count > 1 ? args[1] : null;
                lock (state.Gate)
                {
                    if (client.Items.GetValueOrDefault("dungeon") is not DungeonInstance instance || instance.Finished)
                    {
                        return null;
                    }
                    if (actionType == "ready_for_next_event")
                    {
                        if (instance.Index < instance.Events.Count - 1)
                        {
                            instance.Index++;
                        }
                        else
                        {
                            EndInstance(state, instance);
                        }
                        return SocketOk();
                    }
                    return DungeonActions.TryGetValue(actionType ?? "", out var action)
                        ? action(instance, actionArgs)
                        : SocketNotOk("UNKNOWN_ACTION");
                }
            });
        }

        public static DungeonInstance FindInstance(string secret) =>
            secret != null && DungeonInstances.TryGetValue(secret, out var instance) ? instance : null;

        private static IResult StartRaid(State state, HttpRequest request, List<int> tokenIds, string instanceType, string difficulty, string title)
        {
            var raiders = tokenIds.Select(id => state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == id)).ToList();
            var dungeon = state.Dungeons.Concat(state.MultiDungeons).Select(n => n.AsObject())
                .FirstOrDefault(d => (string)d["instanceType"] == instanceType);
            if (raiders.Any(r => r == null))
            {
                return Error(403, "NOT_YOUR_RAIDER");
            }
            if (dungeon == null)
            {
                return Error(404, "UNKNOWN_DUNGEON");
            }

            // Each raider spends a run (endless runs for the endless dungeon), or else the dungeon's keys.
            var runsKey = instanceType == "ENDLESS_DUNGEON" ? "endlessRaidsRemaining" : "raidsRemaining";
            var products = state.Stash["products"].AsObject();
            int keys = (int?)products["GAME_DUNGEON_KEY_0001"] ?? 0;
            int keysCost = (int?)dungeon["keysCost"] ?? 0;
            int keysNeeded = raiders.Count(r => ((int?)r[runsKey] ?? 0) <= 0) * keysCost;
            if (keysNeeded > keys)
            {
                return Error(403, "NO_RUNS_LEFT");
            }
            foreach (var raider in raiders)
            {
                if (((int?)raider[runsKey] ?? 0) > 0)
                {
                    raider[runsKey] = (int)raider[runsKey] - 1;
                }
            }
            if (keysNeeded > 0)
            {
                products["GAME_DUNGEON_KEY_0001"] = keys - keysNeeded;
            }

            var instance = new DungeonInstance
            {
                Secret = State.NewToken(),
                PlayerSecret = State.NewToken(),
                InstanceType = instanceType,
                Difficulty = string.IsNullOrEmpty(difficulty) ? "NORMAL" : difficulty,
                Title = string.IsNullOrEmpty(title) ? (string)dungeon["title"] : title,
                TokenIds = tokenIds,
            };
            var values = new Dictionary<string, string>
            {
                ["title"] = instance.Title,
                ["description"] = (string)dungeon["description"],
                ["tokenId"] = tokenIds[0].ToString(),
                ["raiderName"] = (string)raiders[0]["name"],
                // Music URLs are whole addresses (the client downloads them as they are): this server's assets.
                ["assets"] = $"{request.Scheme}://{request.Host}{request.PathBase}/assets/",
            };
            foreach (var e in state.Seed["dungeonRun"]["events"].AsArray())
            {
                instance.Events.Add(Fill(e.DeepClone(), values).AsObject());
            }
            SetUpCombatEvents(state, instance);
            DungeonInstances[instance.Secret] = instance;
            foreach (var raider in raiders)
            {
                raider["OngoingInstance"] = new JsonObject
                {
                    ["instanceSecret"] = instance.Secret,
                    ["playerSecret"] = instance.PlayerSecret,
                    ["instanceType"] = instanceType,
                    ["createdTime"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                };
            }
            return Json(new JsonObject { ["secret"] = instance.Secret, ["secrets"] = new JsonArray(instance.PlayerSecret) });
        }

        private static void EndInstance(State state, DungeonInstance instance)
        {
            instance.Finished = true;
            DungeonInstances.Remove(instance.Secret);
            foreach (var raider in state.Raiders.Select(n => n.AsObject()))
            {
                if ((string)raider["OngoingInstance"]?["instanceSecret"] == instance.Secret)
                {
                    raider["OngoingInstance"] = null;
                }
            }
        }

        // Replaces {name} in the seed's strings; a string that is only "{tokenId}" becomes the number.
        private static JsonNode Fill(JsonNode node, Dictionary<string, string> values)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (var key in obj.Select(p => p.Key).ToList())
                    {
                        var filled = Fill(obj[key], values);
                        if (filled != obj[key]) obj[key] = filled;
                    }
                    return obj;
                case JsonArray arr:
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var filled = Fill(arr[i], values);
                        if (filled != arr[i]) arr[i] = filled;
                    }
                    return arr;
                case JsonValue v when v.TryGetValue(out string s):
                    if (s == "{tokenId}")
                    {
                        return int.Parse(values["tokenId"]);
                    }
                    foreach (var pair in values)
                    {
                        s = s.Replace("{" + pair.Key + "}", pair.Value);
                    }
                    return s;
                default:
                    return node;
            }
        }
    }
}
