// Stand-in for the game's server: forging (recipes, odds, single forge, mass forge) on the account's raiders' inventories.
// Items are named by their position in the raider's inventory, as the client holds it; the client proves it holds the
// same inventory with an MD5 of it (ItemHashGenerator's shapes, compact JSON as Newtonsoft writes it). Any unequipped,
// untraded gear item above level 0 can be forged. Outcomes come from a random seeded with the request's clientSeed.
// Settings and recipes: seed.json "forging".
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    public static partial class Endpoints
    {
        static partial void MapForging(WebApplication app, State state)
        {
            var settings = state.Seed["forging"]?.AsObject() ?? new JsonObject();
            var recipes = settings["recipes"]?.AsObject() ?? new JsonObject();
            var minLevel = settings["minLevel"]?.AsObject() ?? new JsonObject();
            // The forge works a while before it answers (the client blocks leaving meanwhile).
            var delay = TimeSpan.FromSeconds((double?)settings["delaySeconds"] ?? 0);

            // The client asks for the odds without a token.
            OpenPaths.Add("/api/forge/odds");

            // {category: [recipe Item]} for the categories the raider's level opens (helmet always, boots from 8).
            app.MapGet("/api/forge/items/{id}", (string id) =>
            {
                if (!int.TryParse(id, out var tokenId))
                {
                    return Error(400, "INVALID_ID");
                }
                lock (state.Gate)
                {
                    var raider = state.FindRaider(tokenId);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var list = new JsonObject();
                    foreach (var (category, items) in recipes)
                    {
                        if ((int)raider["level"] >= ((int?)minLevel[category] ?? 0))
                        {
                            list[category] = items.DeepClone();
                        }
                    }
                    return Json(list);
                }
            });

            // ForgeChances for the three items at item1..3, checked against the inventory hash.
            app.MapGet("/api/forge/odds", (string id, string item1, string item2, string item3, string hash) =>
            {
                lock (state.Gate)
                {
                    var error = ForgeRules.Materials(state, id, new[] { item1, item2, item3 }, hash, out var raider, out var items);
                    return error ?? Json(ForgeRules.Odds(items.Select(i => (JsonObject)raider["inventory"][i]["item"]).ToList()));
                }
            });

            // ForgeSingleItem {id, item1..3, hash, item_name, item_slot, clientSeed}: the three items are consumed; the
            // answer is {forgeResult: {forgingOutcome, item}, inventory}.
            app.MapPost("/api/forge", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body == null)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                await Task.Delay(delay);
                lock (state.Gate)
                {
                    var error = ForgeRules.Check(state, body, new[] { body["item1"], body["item2"], body["item3"] }.Select(n => n?.ToString()).ToArray(),
                        (string)body["hash"], massForge: false, recipes, minLevel, out var raider, out var items, out var recipe);
                    if (error != null)
                    {
                        return error;
                    }
                    var inventory = raider["inventory"].AsArray();
                    var materials = items.Select(i => inventory[i]).ToList();
                    var random = ForgeRules.Random((string)body["clientSeed"], raider);
                    var made = ForgeRules.Forge(recipe, materials.Select(m => (JsonObject)m["item"]).ToList(), random, out var outcome);
                    foreach (var m in materials)
                    {
                        inventory.Remove(m);
                    }
                    JsonObject entry = null;
                    if (made != null)
                    {
                        entry = new JsonObject { ["equipped"] = false, ["item"] = made };
                        inventory.Add(entry);
                    }
                    return Json(new JsonObject
                    {
                        ["forgeResult"] = new JsonObject { ["forgingOutcome"] = outcome, ["item"] = entry?.DeepClone() },
                        ["inventory"] = inventory.DeepClone(),
                    });
                }
            });

            // MassForgeItems {id, itemIds "3,8,12", unity_inventory_hash, unity_forgeItems_hash, item_name, item_slot,
            // risk_limit, level_cutoff, recycleCommon..Epic, clientSeed}. The selected items go into the forge three at a
            // time, in the order sent, while a forge's highest failure rate is within the risk limit. A result whose
            // rarity is to be recycled and whose level is below the cutoff goes back into the forge; any other is kept.
            // Items left over (fewer than three, or too risky) stay in the inventory. Answer: {inventory, itemsForged}:
            // the new items the inventory holds at the end.
            app.MapPost("/api/forge/mass", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body == null)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                if (!int.TryParse((string)body["risk_limit"], out var risk) || risk <= 0
                    || !int.TryParse((string)body["level_cutoff"], out var cutoff) || cutoff <= 0)
                {
                    return Error(400, "INVALID_LIMITS");
                }
                await Task.Delay(delay);
                lock (state.Gate)
                {
                    var indices = ((string)body["itemIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                    var error = ForgeRules.Check(state, body, indices, (string)body["unity_inventory_hash"], massForge: true, recipes, minLevel,
                        out var raider, out var items, out var recipe);
                    if (error != null)
                    {
                        return error;
                    }
                    var inventory = raider["inventory"].AsArray();
                    var pool = items.Select(i => inventory[i].AsObject()).ToList();
                    var made = new List<JsonObject>();
                    var random = ForgeRules.Random((string)body["clientSeed"], raider);
                    while (pool.Count >= 3)
                    {
                        var three = pool.Take(3).ToList();
                        var odds = ForgeRules.Odds(three.Select(e => (JsonObject)e["item"]).ToList());
                        if ((int)odds["failureRange"][1] > risk)
                        {
                            break;
                        }
                        pool.RemoveRange(0, 3);
                        foreach (var e in three)
                        {
                            inventory.Remove(e);
                            made.Remove(e);
                        }
                        var item = ForgeRules.Forge(recipe, three.Select(e => (JsonObject)e["item"]).ToList(), random, out var outcome);
                        if (item == null)
                        {
                            continue;
                        }
                        var entry = new JsonObject { ["equipped"] = false, ["item"] = item };
                        inventory.Add(entry);
                        made.Add(entry);
                        if ((bool?)body["recycle" + char.ToUpperInvariant(outcome[0]) + outcome.Substring(1)] == true && (int)item["level"] < cutoff)
                        {
                            pool.Add(entry);
                        }
                    }
                    return Json(new JsonObject
                    {
                        ["inventory"] = inventory.DeepClone(),
                        ["itemsForged"] = new JsonArray(made.Select(e => e.DeepClone()).ToArray()),
                    });
                }
            });
        }

        private static class ForgeRules
        {
            private static readonly string[] Rarities = { "common", "uncommon", "rare", "epic", "legendary" };
            private static readonly string[] StatNames = { "agility", "charm", "intelligence", "luck", "strength", "wisdom" };

            // The raider (one of the account's) and the inventory positions named, each a forgeable item, none twice,
            // at least three; the inventory hash must match. Returns the error to answer, or null.
            public static IResult Materials(State state, string id, string[] positions, string hash, out JsonObject raider, out List<int> items)
            {
                raider = null;
                items = new List<int>();
                if (!int.TryParse(id, out var tokenId))
                {
                    return Error(400, "INVALID_ID");
                }
                if (!state.IsAccountRaider(tokenId))
                {
                    return Error(403, "NOT_YOUR_RAIDER");
                }
                raider = state.FindRaider(tokenId);
                var inventory = raider["inventory"].AsArray();
                foreach (var p in positions)
                {
                    if (!int.TryParse(p, out var i) || i < 0 || i >= inventory.Count || items.Contains(i))
                    {
                        return Error(400, "INVALID_ITEMS");
                    }
                    items.Add(i);
                }
                if (items.Count < 3)
                {
                    return Error(400, "INSUFFICIENT_ITEMS");
                }
                if (hash != InventoryHash(raider))
                {
                    return Error(409, "INVENTORY_OUT_OF_SYNC");
                }
                foreach (var i in items)
                {
                    var entry = inventory[i];
                    var item = entry["item"];
                    if ((bool?)entry["equipped"] == true || (string)item["category"] != "gear" || ((int?)item["level"] ?? -1) <= 0
                        || (bool?)item["traded"] == true)
                    {
                        return Error(400, "ITEM_NOT_FORGEABLE");
                    }
                }
                return null;
            }

            // What both forges check: the materials (Materials), for a mass forge the selected items' hash too, then the
            // recipe the body names (item_name, item_slot). Returns the error to answer, or null.
            public static IResult Check(State state, JsonObject body, string[] positions, string hash, bool massForge,
                JsonObject recipes, JsonObject minLevel, out JsonObject raider, out List<int> items, out JsonObject recipe)
            {
                recipe = null;
                var error = Materials(state, body["id"]?.ToString(), positions, hash, out raider, out items);
                if (error == null && massForge && SelectedHash(raider, items) != (string)body["unity_forgeItems_hash"])
                {
                    error = Error(409, "SELECTED_ITEMS_OUT_OF_SYNC");
                }
                if (error != null)
                {
                    return error;
                }
                recipe = Recipe(recipes, minLevel, raider, (string)body["item_name"], (string)body["item_slot"]);
                return recipe == null ? Error(400, "UNKNOWN_RECIPE") : null;
            }

            // The recipe of that name and slot among the categories the raider's level opens, or null.
            public static JsonObject Recipe(JsonObject recipes, JsonObject minLevel, JsonObject raider, string name, string slot)
            {
                return recipes.Where(r => (int)raider["level"] >= ((int?)minLevel[r.Key] ?? 0))
                    .SelectMany(r => r.Value.AsArray())
                    .Select(n => n.AsObject())
                    .FirstOrDefault(r => (string)r["name"] == name && (string)r["slot"] == slot);
            }

            // ForgeChances: the rarity chances follow the items' mean rarity; the level range their mean level; the
            // failure rate grows with the spread of their levels.
            public static JsonObject Odds(List<JsonObject> items)
            {
                double m = items.Average(i => Rank((string)i["rarity"]));
                double[] weights = { Math.Max(0, 60 - 20 * m), 25 + 5 * m, 10 + 10 * m, 5 + 5 * m };
                double sum = weights.Sum();
                var levels = items.Select(i => (int)i["level"]).ToList();
                int level = (int)Math.Round(levels.Average(), MidpointRounding.AwayFromZero);
                int low = Math.Min(90, 5 + 2 * (levels.Max() - levels.Min()));
                return new JsonObject
                {
                    ["ilvlRange"] = new JsonArray(Math.Max(1, level - 1), level + 2),
                    ["commonChance"] = Math.Round(100 * weights[0] / sum, 1),
                    ["uncommonChance"] = Math.Round(100 * weights[1] / sum, 1),
                    ["rareChance"] = Math.Round(100 * weights[2] / sum, 1),
                    ["epicChance"] = Math.Round(100 * weights[3] / sum, 1),
                    ["failureRange"] = new JsonArray(low, Math.Min(100, low + 10)),
                };
            }

            // One forge of three items after a recipe: returns the new item, or null when it breaks ("failure").
            public static JsonObject Forge(JsonObject recipe, List<JsonObject> items, Random random, out string outcome)
            {
                var odds = Odds(items);
                int low = (int)odds["failureRange"][0], high = (int)odds["failureRange"][1];
                if (random.NextDouble() * 100 < low + random.NextDouble() * (high - low))
                {
                    outcome = "failure";
                    return null;
                }
                double roll = random.NextDouble() * 100;
                int rank = 0;
                foreach (var key in new[] { "commonChance", "uncommonChance", "rareChance", "epicChance" })
                {
                    roll -= (double)odds[key];
                    if (roll < 0) break;
                    rank++;
                }
                rank = Math.Min(rank, 3);
                outcome = Rarities[rank];
                int level = random.Next((int)odds["ilvlRange"][0], (int)odds["ilvlRange"][1] + 1);

                var item = recipe.DeepClone().AsObject();
                item["name"] = string.Join(" ", ((string)recipe["name"]).Split('_')
                    .Select(w => w.Length == 0 ? w : char.ToUpperInvariant(w[0]) + w.Substring(1).ToLowerInvariant()));
                item["rarity"] = outcome;
                item["category"] = "gear";
                item["level"] = level;
                item["traded"] = false;
                // The recipe's stat, then for rare and epic one more: at most three stats, as the client shows.
                var stats = new JsonObject();
                foreach (var s in StatNames) stats[s] = -1;
                string main = ((string)recipe["statAffinity"] ?? "strength").ToLowerInvariant();
                stats[StatNames.Contains(main) ? main : "strength"] = Math.Max(1, level / 2) + rank;
                if (rank >= 2)
                {
                    var others = StatNames.Where(s => (int)stats[s] < 0).ToList();
                    stats[others[random.Next(others.Count)]] = rank;
                }
                item["stats"] = stats;
                return item;
            }

            public static Random Random(string clientSeed, JsonObject raider)
            {
                int seed = long.TryParse(clientSeed, out var s) ? (int)(s % int.MaxValue) : Environment.TickCount;
                return new Random(seed ^ (int)raider["tokenId"]);
            }

            // ItemHashGenerator.GenerateInventoryHash: [{"internalName","level"}] of the items above level 0, in order.
            public static string InventoryHash(JsonObject raider)
            {
                var json = new StringBuilder("[");
                foreach (var entry in raider["inventory"].AsArray())
                {
                    var item = entry["item"];
                    int level = (int?)item["level"] ?? -1;
                    if (level <= 0) continue;
                    if (json.Length > 1) json.Append(',');
                    json.Append("{\"internalName\":").Append(Quote((string)item["internalName"])).Append(",\"level\":").Append(level).Append('}');
                }
                return Md5(json.Append(']').ToString());
            }

            // ItemHashGenerator.GenerateItemsHash: [{"internalName","level","stats"}] of the selected items above level 0,
            // in the order selected, negative stats written as 0.
            public static string SelectedHash(JsonObject raider, List<int> items)
            {
                var inventory = raider["inventory"].AsArray();
                var json = new StringBuilder("[");
                foreach (var i in items)
                {
                    var item = inventory[i]["item"];
                    int level = (int?)item["level"] ?? -1;
                    if (level <= 0) continue;
                    if (json.Length > 1) json.Append(',');
                    json.Append("{\"internalName\":").Append(Quote((string)item["internalName"])).Append(",\"level\":").Append(level)
                        .Append(",\"stats\":{")
                        .Append(string.Join(",", StatNames.Select(s => $"\"{s}\":{Math.Max(0, (int?)item["stats"]?[s] ?? -1)}")))
                        .Append("}}");
                }
                return Md5(json.Append(']').ToString());
            }

            private static int Rank(string rarity) => Math.Max(0, Array.IndexOf(Rarities, (rarity ?? "").ToLowerInvariant()));

            private static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

            // A JSON string as Newtonsoft writes it by default.
            private static string Quote(string s)
            {
                if (s == null) return "null";
                var sb = new StringBuilder("\"");
                foreach (char c in s)
                {
                    switch (c)
                    {
                        case '"': sb.Append("\\\""); break;
                        case '\\': sb.Append("\\\\"); break;
                        case '\n': sb.Append("\\n"); break;
                        case '\r': sb.Append("\\r"); break;
                        case '\t': sb.Append("\\t"); break;
                        case '\b': sb.Append("\\b"); break;
                        case '\f': sb.Append("\\f"); break;
                        default:
                            if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                            else sb.Append(c);
                            break;
                    }
                }
                return sb.Append('"').ToString();
            }
        }
    }
}
