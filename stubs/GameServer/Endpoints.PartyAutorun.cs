// Stand-in for the game's server: auto-runs — the forecast (its AURUM cost, possible or not), the start (AURUM spent,
// each raider's runs decided from the dungeon's loot list, then played out one run per "secondsPerRun": loot into the
// raider's inventory, xp, its remaining runs counted down), and the auto-run socket answering "auto-run:get-state:v1"
// (AutoRunGetStateResponse) until the batch is completed. Rules (seed "autorun"): every run of every raider costs
// "aurumPerRun" AURUM; a raider needs progression "minProgression" in the dungeon; at most "maxRuns" runs.
using System.Numerics;
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    /// <summary>One started auto-run: its raiders' runs, decided at the start and applied as they finish.</summary>
    public sealed class AutorunBatch
    {
        public string Secret;
        public List<string> Secrets = new List<string>();
        public string InstanceType;
        public int Count;
        public int RunsDone;
        public List<JsonObject> Raiders = new List<JsonObject>();
        /// <summary>Per raider (same order), per run: the item found (null: none) and the xp.</summary>
        public List<List<(JsonObject item, int xp)>> Plan = new List<List<(JsonObject, int)>>();
        public bool Completed => RunsDone >= Count;

        /// <summary>AutoRunGetStateResponse {lootResults[{items, experience, tokenId, raiderName}], completed, runsRemaining}.</summary>
        public JsonObject GetState()
        {
            var results = new JsonArray();
            for (int r = 0; r < Raiders.Count; r++)
            {
                var done = Plan[r].Take(RunsDone).ToList();
                results.Add(new JsonObject
                {
                    ["items"] = new JsonArray(done.Where(p => p.item != null).Select(p => (JsonNode)p.item.DeepClone()).ToArray()),
                    ["experience"] = done.Sum(p => p.xp),
                    ["tokenId"] = (int)Raiders[r]["tokenId"],
                    ["raiderName"] = (string)Raiders[r]["name"],
                });
            }
            return new JsonObject { ["lootResults"] = results, ["completed"] = Completed, ["runsRemaining"] = Count - RunsDone };
        }
    }

    public static partial class Endpoints
    {
        /// <summary>The auto-runs by any of their secrets (the batch's and each raider's).</summary>
        public static readonly Dictionary<string, AutorunBatch> AutorunBatches = new Dictionary<string, AutorunBatch>();

        private static readonly BigInteger AurumUnit = BigInteger.Pow(10, 18);

        static partial void MapPartyAutorun(WebApplication app, State state)
        {
            // Forecast: AutoRunForecastResponse {aurumAmount, message, possibleAction}. ids=a,b&count=&instanceType=&guildUserAction=
            app.MapGet("/api/autorun/forecast", (HttpRequest request) =>
            {
                var q = request.Query;
                if (!TryReadAutorun(q["ids"], q["count"], out var ids, out var count))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    var raiders = AccountRaiders(state, ids);
                    if (raiders == null)
                    {
                        return Error(403, "NOT_YOUR_RAIDER");
                    }
                    bool possible = CanAutorun(state, raiders, q["instanceType"], count, out int cost, out string message);
                    return Json(new JsonObject { ["aurumAmount"] = cost, ["message"] = message, ["possibleAction"] = possible });
                }
            });

            // Start: DungeonSecret {secret, secrets}: AURUM spent and the runs decided. 402 when the forecast says no.
            // ids=&instanceType=&difficulty=&count=&clientSeed=&guildUserAction=
            app.MapGet("/api/autorun", (HttpRequest request) =>
            {
                var q = request.Query;
                if (!TryReadAutorun(q["ids"], q["count"], out var ids, out var count))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                AutorunBatch batch;
                double seconds;
                lock (state.Gate)
                {
                    var raiders = AccountRaiders(state, ids);
                    if (raiders == null)
                    {
                        return Error(403, "NOT_YOUR_RAIDER");
                    }
                    string instanceType = q["instanceType"];
                    if (!CanAutorun(state, raiders, instanceType, count, out int cost, out string message))
                    {
                        return Error(402, message);
                    }
                    var balance = state.Balance["balance"].AsObject();
                    balance["AURUM"] = (BigInteger.Parse((string)balance["AURUM"] ?? "0") - cost * AurumUnit).ToString();

                    var rules = state.Seed["autorun"];
                    batch = new AutorunBatch { Secret = State.NewToken(), InstanceType = instanceType, Count = count, Raiders = raiders };
                    // Party auto-runs find the party dungeon's loot, solo ones the solo dungeon's.
                    var loot = (raiders.Count > 1 ? state.MultiDungeonLoot[instanceType] ?? state.DungeonLoot[instanceType]
                        : state.DungeonLoot[instanceType] ?? state.MultiDungeonLoot[instanceType]) as JsonArray ?? new JsonArray();
                    bool heroic = string.Equals(q["difficulty"], "HEROIC", StringComparison.OrdinalIgnoreCase);
                    foreach (var raider in raiders)
                    {
                        batch.Secrets.Add(State.NewToken());
                        var random = new Random(StableHash(q["clientSeed"]) ^ (int)raider["tokenId"]);
                        batch.Plan.Add(Enumerable.Range(0, count).Select(_ => DecideRun(rules, raider, loot, heroic, random)).ToList());
                    }
                    AutorunBatches[batch.Secret] = batch;
                    foreach (var secret in batch.Secrets)
                    {
                        AutorunBatches[secret] = batch;
                    }
                    seconds = (double?)rules?["secondsPerRun"] ?? 1.0;
                }
                _ = PlayOut(state, batch, seconds);
                return Json(new JsonObject
                {
                    ["secret"] = batch.Secret,
                    ["secrets"] = new JsonArray(batch.Secrets.Select(s => (JsonNode)s).ToArray()),
                });
            });

            // The auto-run socket (query "secrets"): auto-run:ready once connected with a batch's secrets.
            Sockets.OnConnect(async client =>
            {
                var secrets = client.QueryValue("secrets");
                if (string.IsNullOrEmpty(secrets))
                {
                    return;
                }
                AutorunBatch batch;
                lock (state.Gate)
                {
                    batch = FindBatch(secrets.Split(','));
                }
                if (batch != null)
                {
                    client.Items["autorun"] = batch;
                    await client.Emit("auto-run:ready");
                }
            });

            // The argument is the start's whole answer (the client stores and sends it back as it is).
            Sockets.On("auto-run:get-state:v1", (client, args) =>
            {
                lock (state.Gate)
                {
                    AutorunBatch batch = null;
                    try
                    {
                        var started = args.Count > 0 && args[0] is JsonValue v && v.TryGetValue(out string text) ? JsonNode.Parse(text) : null;
                        batch = FindBatch((started?["secrets"] as JsonArray)?.Select(s => (string)s).ToArray() ?? new string[0]);
                    }
                    catch (System.Text.Json.JsonException)
                    {
                    }
                    batch ??= client.Items.GetValueOrDefault("autorun") as AutorunBatch;
                    return batch?.GetState();
                }
            });
        }

        private static bool TryReadAutorun(string ids, string count, out List<int> tokenIds, out int runs)
        {
            tokenIds = new List<int>();
            runs = 0;
            if (string.IsNullOrEmpty(ids) || !int.TryParse(count, out runs))
            {
                return false;
            }
            foreach (var id in ids.Split(','))
            {
                if (!int.TryParse(id, out int tokenId)) return false;
                tokenIds.Add(tokenId);
            }
            return tokenIds.Count > 0;
        }

        // The account's raiders of these ids, or null when one is not the account's.
        private static List<JsonObject> AccountRaiders(State state, List<int> ids)
        {
            var raiders = ids.Select(id => state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == id)).ToList();
            return raiders.Any(r => r == null) ? null : raiders;
        }

        /// <summary>The forecast: the cost in whole AURUM, and whether the auto-run can start (else the message says why).</summary>
        public static bool CanAutorun(State state, List<JsonObject> raiders, string instanceType, int count, out int cost, out string message)
        {
            var rules = state.Seed["autorun"];
            int perRun = (int?)rules?["aurumPerRun"] ?? 100;
            int maxRuns = (int?)rules?["maxRuns"] ?? 50;
            int minProgression = (int?)rules?["minProgression"] ?? 5;
            cost = Math.Max(count, 0) * raiders.Count * perRun;
            var balance = BigInteger.Parse((string)state.Balance["balance"]?["AURUM"] ?? "0");
            string plural = count == 1 ? "" : "s";
            if (!state.Dungeons.Concat(state.MultiDungeons).Any(d => (string)d["instanceType"] == instanceType))
            {
                message = "Unknown dungeon.";
                return false;
            }
            if (count < 1 || count > maxRuns)
            {
                message = $"Choose between 1 and {maxRuns} runs.";
                return false;
            }
            var locked = raiders.FirstOrDefault(r => ((int?)r["restrictions"]?["contentProgression"]?[instanceType] ?? 0) < minProgression);
            if (locked != null)
            {
                message = $"{(string)locked["name"]} has not unlocked auto-runs here.";
                return false;
            }
            var busy = raiders.FirstOrDefault(r => AutorunBatches.Values.Any(b => !b.Completed && b.Raiders.Contains(r)));
            if (busy != null)
            {
                message = $"{(string)busy["name"]} is already on an auto-run.";
                return false;
            }
            if (cost * AurumUnit > balance)
            {
                message = $"Not enough AURUM: {count} run{plural} cost {cost}, you have {balance / AurumUnit}.";
                return false;
            }
            message = $"{count} run{plural} for {raiders.Count} raider{(raiders.Count == 1 ? "" : "s")} cost {cost} AURUM.";
            return true;
        }

        // One run of one raider: found loot (an item of the dungeon's list, at about the raider's level) or none, and xp.
        private static (JsonObject item, int xp) DecideRun(JsonNode rules, JsonObject raider, JsonArray loot, bool heroic, Random random)
        {
            int chance = (int?)rules?["lootChance"] ?? 70;
            int xp = (int?)rules?["experiencePerRun"] ?? 40;
            if (heroic) xp *= 2;
            if (loot.Count == 0 || random.Next(100) >= chance)
            {
                return (null, xp / 2);
            }
            var item = loot[random.Next(loot.Count)].DeepClone().AsObject();
            int level = Math.Max(1, ((int?)raider["level"] ?? 1) + random.Next(-1, 2));
            var stats = new JsonObject { ["agility"] = -1, ["charm"] = -1, ["intelligence"] = -1, ["luck"] = -1, ["strength"] = -1, ["wisdom"] = -1 };
            var affinity = ((string)item["statAffinity"] ?? "strength").ToLowerInvariant();
            if (stats.ContainsKey(affinity))
            {
                stats[affinity] = 1 + level / 2 + random.Next(3);
            }
            item["level"] = level;
            item["stats"] = stats;
            item["requirements"] ??= new JsonArray();
            item["traded"] = false;
            return (item, xp);
        }

        // Plays the runs out: every secondsPerRun the next run of every raider ends, its loot and xp go to the raider.
        private static async Task PlayOut(State state, AutorunBatch batch, double secondsPerRun)
        {
            while (true)
            {
                await Task.Delay(TimeSpan.FromSeconds(secondsPerRun));
                lock (state.Gate)
                {
                    if (batch.Completed) return;
                    for (int r = 0; r < batch.Raiders.Count; r++)
                    {
                        var raider = batch.Raiders[r];
                        var (item, xp) = batch.Plan[r][batch.RunsDone];
                        if (item != null)
                        {
                            raider["inventory"].AsArray().Add(new JsonObject { ["equipped"] = false, ["item"] = item.DeepClone() });
                        }
                        raider["xp"] = ((int?)raider["xp"] ?? 0) + xp;
                        raider["raidsCompleted"] = ((int?)raider["raidsCompleted"] ?? 0) + 1;
                        if (((int?)raider["raidsRemaining"] ?? 0) > 0)
                        {
                            raider["raidsRemaining"] = (int)raider["raidsRemaining"] - 1;
                        }
                    }
                    batch.RunsDone++;
                }
            }
        }

        private static AutorunBatch FindBatch(IEnumerable<string> secrets)
        {
            foreach (var secret in secrets)
            {
                if (secret != null && AutorunBatches.TryGetValue(secret, out var batch)) return batch;
            }
            return null;
        }

        // string.GetHashCode differs per process; the same client seed gives the same runs.
        private static int StableHash(string text)
        {
            int hash = 17;
            foreach (char c in text ?? "") hash = unchecked(hash * 31 + c);
            return hash;
        }
    }
}
