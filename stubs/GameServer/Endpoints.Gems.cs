// Stand-in for the game's server: gems — counts, reveal, fuse, socketing prices, socket, unsocket.
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    public static partial class Endpoints
    {
        // Gems are items (category "gem", internalName GEM_*) in the inventories of the account's raiders; their counts
        // are summed over the account. A socketed gem lives in its item's gem_sockets.SOCKET_ONE instead.
        // Seed section "gems": kinds {internalName: name}, revealOdds {rarity: weight}, and the published socketPrice,
        // unsocketPrice (whole AURUM) and unsocketFailure (percent) per rarity.
        static partial void MapGems(WebApplication app, State state)
        {
            var gems = state.Seed["gems"].AsObject();

            // {"GEM_X-rarity": count} over the account's raiders.
            app.MapGet("/api/gems/count", () =>
            {
                lock (state.Gate)
                {
                    var counts = new JsonObject();
                    foreach (var gem in GemBank.AccountGems(state))
                    {
                        var key = $"{(string)gem["internalName"]}-{(string)gem["rarity"]}";
                        counts[key] = (counts[key] == null ? 0 : (int)counts[key]) + 1;
                    }
                    return Json(counts);
                }
            });

            // Body {"raider_id": n}: one unrevealed gem from the balance becomes a gem in that raider's inventory,
            // answered as the InventoryItem. With none left: 402.
            app.MapPost("/api/gems/reveal", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body?["raider_id"] is not JsonValue id || !id.TryGetValue(out int tokenId))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    var raider = GemBank.AccountRaider(state, tokenId);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var left = GemBank.BalanceOf(state, "UNREVEALED_GEM");
                    if (left <= 0)
                    {
                        return Error(402, "NO_UNREVEALED_GEMS");
                    }
                    GemBank.SetBalance(state, "UNREVEALED_GEM", left - 1);
                    var kinds = gems["kinds"].AsObject().Select(k => k.Key).ToList();
                    var kind = kinds[Random.Shared.Next(kinds.Count)];
                    var entry = new JsonObject { ["equipped"] = false, ["item"] = GemBank.NewGem(gems, kind, GemBank.RollRarity(gems["revealOdds"].AsObject())) };
                    raider["inventory"].AsArray().Add(entry);
                    return Json(entry.DeepClone());
                }
            });

            // ?raider_id&internalName&rarity: three gems of one kind and rarity (the raider's own first, then the
            // account's) become one of the next rarity in that raider's inventory. Epic doesn't fuse.
            app.MapPost("/api/gems/fuse", (HttpRequest request) =>
            {
                var q = request.Query;
                string internalName = q["internalName"], rarity = ((string)q["rarity"])?.ToLowerInvariant();
                if (!int.TryParse(q["raider_id"], out var tokenId) || string.IsNullOrEmpty(internalName) || rarity == null)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                int rank = Array.IndexOf(GemBank.GemRarities, rarity);
                if (rank < 0 || rank == GemBank.GemRarities.Length - 1)
                {
                    return Error(400, "CANNOT_FUSE_RARITY");
                }
                lock (state.Gate)
                {
                    var raider = GemBank.AccountRaider(state, tokenId);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    if (!GemBank.TakeGems(state, raider, internalName, rarity, 3))
                    {
                        return Error(400, "NOT_ENOUGH_GEMS");
                    }
                    var entry = new JsonObject { ["equipped"] = false, ["item"] = GemBank.NewGem(gems, internalName, GemBank.GemRarities[rank + 1]) };
                    raider["inventory"].AsArray().Add(entry);
                    return Json(entry.DeepClone());
                }
            });

            // SocketingInfoPayload {socketPrice, unsocketPrice, unsocketFailure}, each keyed by the four rarities.
            app.MapGet("/api/gems/socketing-info", () =>
            {
                lock (state.Gate)
                {
                    return Json(new JsonObject
                    {
                        ["socketPrice"] = gems["socketPrice"].DeepClone(),
                        ["unsocketPrice"] = gems["unsocketPrice"].DeepClone(),
                        ["unsocketFailure"] = gems["unsocketFailure"].DeepClone(),
                    });
                }
            });

            // ?raider_id&internalName&rarity&itemIdx&item_name&socket_name: puts one of the account's gems into the
            // empty SOCKET_ONE of the raider's main hand, dress or helmet item at itemIdx, for socketPrice AURUM.
            app.MapPost("/api/gems/socket", (HttpRequest request) =>
            {
                var q = request.Query;
                string internalName = q["internalName"], rarity = ((string)q["rarity"])?.ToLowerInvariant();
                if (!int.TryParse(q["raider_id"], out var tokenId) || !int.TryParse(q["itemIdx"], out var itemIdx)
                    || string.IsNullOrEmpty(internalName) || !GemBank.GemRarities.Contains(rarity))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                if ((string)q["socket_name"] != "SOCKET_ONE")
                {
                    return Error(400, "UNKNOWN_SOCKET");
                }
                lock (state.Gate)
                {
                    var raider = GemBank.AccountRaider(state, tokenId);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var inventory = raider["inventory"].AsArray();
                    if (itemIdx < 0 || itemIdx >= inventory.Count)
                    {
                        return Error(400, "INVALID_ITEM");
                    }
                    var entry = inventory[itemIdx];
                    var item = entry["item"].AsObject();
                    // The client names the item it means; a different one at that index means its inventory is stale.
                    if ((string)item["internalName"] != (string)q["item_name"])
                    {
                        return Error(409, "ITEM_MISMATCH");
                    }
                    if (!GemBank.SocketSlots.Contains(((string)item["slot"])?.ToLowerInvariant()))
                    {
                        return Error(400, "ITEM_HAS_NO_SOCKET");
                    }
                    if (item["gem_sockets"]?["SOCKET_ONE"] != null)
                    {
                        return Error(409, "SOCKET_TAKEN");
                    }
                    var price = (int)gems["socketPrice"][rarity] * GemBank.AurumUnit;
                    var aurum = GemBank.BalanceOf(state, "AURUM");
                    if (aurum < price)
                    {
                        return Error(402, "NOT_ENOUGH_AURUM");
                    }
                    var gem = GemBank.FindGems(state, raider, internalName, rarity).FirstOrDefault();
                    if (gem == null)
                    {
                        return Error(400, "NOT_ENOUGH_GEMS");
                    }
                    GemBank.TakeGems(state, raider, internalName, rarity, 1);
                    GemBank.SetBalance(state, "AURUM", aurum - price);
                    item["gem_sockets"] = new JsonObject { ["SOCKET_ONE"] = GemBank.LeanGem(gem) };
                    return Json(entry.DeepClone());
                }
            });

            // Body MassUnsocket {raider_id, itemIds "i,j", unity_inventory_hash, unity_unsocketItems_hash, clientSeed}:
            // empties SOCKET_ONE of each item for unsocketPrice AURUM each; each gem is destroyed with the published
            // unsocketFailure odds, else it goes back to the raider's inventory. Answer: RetrievedGemData.
            app.MapPost("/api/gems/unsocket", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body?["raider_id"] is not JsonValue id || !id.TryGetValue(out int tokenId) || body["itemIds"] is not JsonValue ids
                    || !ids.TryGetValue(out string itemIds))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    var raider = GemBank.AccountRaider(state, tokenId);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var inventory = raider["inventory"].AsArray();
                    // The client hashes the inventory it shows; another one means it is stale.
                    if ((string)body["unity_inventory_hash"] != GemBank.InventoryHash(inventory))
                    {
                        return Error(409, "INVENTORY_CHANGED");
                    }
                    var indices = new List<int>();
                    foreach (var part in itemIds.Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!int.TryParse(part, out var index) || index < 0 || index >= inventory.Count || indices.Contains(index)
                            || inventory[index]["item"]["gem_sockets"]?["SOCKET_ONE"] == null)
                        {
                            return Error(400, "INVALID_ITEM");
                        }
                        indices.Add(index);
                    }
                    if (indices.Count == 0)
                    {
                        return Error(400, "INVALID_ITEM");
                    }
                    var sockets = indices.Select(i => inventory[i]["item"]["gem_sockets"].AsObject()).ToList();
                    var price = sockets.Aggregate(BigInteger.Zero, (sum, s) =>
                        sum + (int)gems["unsocketPrice"][((string)s["SOCKET_ONE"]["rarity"]).ToLowerInvariant()] * GemBank.AurumUnit);
                    var aurum = GemBank.BalanceOf(state, "AURUM");
                    if (aurum < price)
                    {
                        return Error(402, "NOT_ENOUGH_AURUM");
                    }
                    GemBank.SetBalance(state, "AURUM", aurum - price);
                    var results = new JsonArray();
                    foreach (var socket in sockets)
                    {
                        var gem = socket["SOCKET_ONE"].AsObject();
                        socket["SOCKET_ONE"] = null;
                        var failure = (int)gems["unsocketFailure"][((string)gem["rarity"]).ToLowerInvariant()];
                        bool success = Random.Shared.Next(100) >= failure;
                        if (success)
                        {
                            inventory.Add(new JsonObject
                            {
                                ["equipped"] = false,
                                ["item"] = GemBank.NewGem(gems, (string)gem["internalName"], ((string)gem["rarity"]).ToLowerInvariant()),
                            });
                        }
                        results.Add(new JsonObject { ["success"] = success, ["item"] = gem.DeepClone() });
                    }
                    return Json(new JsonObject { ["unsocketResults"] = results });
                }
            });
        }


        // The gem rules on the state, apart from the other areas' helpers of this partial class.
        private static class GemBank
        {
            internal static readonly string[] GemRarities = { "common", "uncommon", "rare", "epic" };
            internal static readonly string[] SocketSlots = { "main_hand", "dress", "helmet" };
            internal static readonly BigInteger AurumUnit = BigInteger.Pow(10, 18);

            internal static JsonObject AccountRaider(State state, int tokenId) =>
                state.Raiders.Select(r => r.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == tokenId);

            internal static bool IsGem(JsonNode item) => ((string)item?["internalName"])?.StartsWith("GEM_") == true;

            internal static IEnumerable<JsonObject> AccountGems(State state) =>
                state.Raiders.SelectMany(r => r["inventory"].AsArray()).Select(e => e["item"]).Where(IsGem).Select(i => i.AsObject());

            // The account's gems of one kind and rarity, the given raider's first.
            internal static IEnumerable<JsonObject> FindGems(State state, JsonObject raider, string internalName, string rarity) =>
                new[] { raider }.Concat(state.Raiders.Select(r => r.AsObject()).Where(r => r != raider))
                    .SelectMany(r => r["inventory"].AsArray()).Select(e => e["item"]).Where(IsGem).Select(i => i.AsObject())
                    .Where(i => (string)i["internalName"] == internalName && string.Equals((string)i["rarity"], rarity, StringComparison.OrdinalIgnoreCase));

            // Removes count such gems from the inventories (the raider's own first); false, and nothing removed, if too few.
            internal static bool TakeGems(State state, JsonObject raider, string internalName, string rarity, int count)
            {
                var taken = FindGems(state, raider, internalName, rarity).Take(count).ToList();
                if (taken.Count < count)
                {
                    return false;
                }
                foreach (var owner in state.Raiders.Select(r => r["inventory"].AsArray()))
                {
                    foreach (var entry in owner.Where(e => taken.Any(t => ReferenceEquals(t, e["item"]))).ToList())
                    {
                        owner.Remove(entry);
                    }
                }
                return true;
            }

            internal static JsonObject NewGem(JsonObject gems, string internalName, string rarity)
            {
                var name = (string)gems["kinds"][internalName] ?? internalName.Replace("GEM_", "");
                return new JsonObject
                {
                    ["internalName"] = internalName,
                    ["name"] = name,
                    ["rarity"] = rarity,
                    ["category"] = "gem",
                    ["flavor"] = "",
                    ["requirements"] = new JsonArray(),
                    ["level"] = -1,
                    ["traded"] = false,
                    ["stats"] = new JsonObject
                    {
                        ["agility"] = -1, ["charm"] = -1, ["intelligence"] = -1, ["luck"] = -1, ["strength"] = -1, ["wisdom"] = -1,
                    },
                };
            }

            internal static JsonObject LeanGem(JsonObject gem) => new JsonObject
            {
                ["rarity"] = ((string)gem["rarity"]).ToLowerInvariant(),
                ["internalName"] = (string)gem["internalName"],
                ["name"] = (string)gem["name"],
                ["category"] = "gem",
            };

            internal static string RollRarity(JsonObject odds)
            {
                int total = odds.Sum(o => (int)o.Value);
                int roll = Random.Shared.Next(total);
                foreach (var (rarity, weight) in odds)
                {
                    roll -= (int)weight;
                    if (roll < 0)
                    {
                        return rarity;
                    }
                }
                return GemRarities[0];
            }

            internal static BigInteger BalanceOf(State state, string key) =>
                state.Balance["balance"]?[key] is JsonNode value && BigInteger.TryParse((string)value, NumberStyles.None, CultureInfo.InvariantCulture, out var n)
                    ? n
                    : BigInteger.Zero;

            internal static void SetBalance(State state, string key, BigInteger value) =>
                state.Balance["balance"][key] = value.ToString(CultureInfo.InvariantCulture);

            // The client's inventory hash (ItemHashGenerator): lowercase MD5 hex of [{"internalName","level"}] for the
            // items of level > 0, in inventory order, as compact JSON.
            internal static string InventoryHash(JsonArray inventory)
            {
                var list = new JsonArray(inventory.Select(e => e["item"])
                    .Where(i => ((int?)i["level"] ?? -1) > 0)
                    .Select(i => (JsonNode)new JsonObject { ["internalName"] = (string)i["internalName"], ["level"] = (int)i["level"] })
                    .ToArray());
                var text = list.ToJsonString(new System.Text.Json.JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                });
                return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            }
        }
    }
}
