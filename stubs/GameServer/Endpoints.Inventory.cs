// Stand-in for the game's server: the inventory area's endpoints. Buying stash items with AURUM, and Laz the vendor:
// the item levels he buys, his price for a selection, and the sale. Prices and Laz's minimum item level come from the
// seed's "inventory" section. Each change is applied to the State, so the next download of the stash, the balance or
// the raider shows it.
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    public static partial class Endpoints
    {
        static partial void MapInventory(WebApplication app, State state)
        {
            var settings = state.Seed["inventory"]?.AsObject() ?? new JsonObject();

            // {sku, count}: count items of sku at the stash price each (whole AURUM). Short of AURUM: 402, nothing bought.
            // Answers the new Stash.
            app.MapPost("/api/stash/purchase", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                var sku = (string)body?["sku"];
                if (body?["count"] is not JsonValue countValue || !countValue.TryGetValue(out int count) || count <= 0 || sku == null)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    if (settings["stashPrices"]?[sku] is not JsonValue priceValue)
                    {
                        return Error(400, "UNKNOWN_SKU");
                    }
                    var cost = (int)priceValue * count * Vendor.AurumUnit;
                    var balances = state.Balance["balance"].AsObject();
                    var aurum = BigInteger.Parse((string)balances["AURUM"] ?? "0");
                    if (aurum < cost)
                    {
                        return Error(402, "INSUFFICIENT_AURUM");
                    }
                    balances["AURUM"] = (aurum - cost).ToString();
                    var products = state.Stash["products"].AsObject();
                    products[sku] = ((int?)products[sku] ?? 0) + count;
                    return Json(state.Stash.DeepClone());
                }
            });

            // Laz's prices, asked without a token. Without a query: LazInfo {min_ilvl}. With generation, rarities and levels
            // (comma-separated, one per item, in the same order): LazPriceInfo {price}, the sum of each item's price.
            Endpoints.OpenPaths.Add("/api/laz/price");
            app.MapGet("/api/laz/price", (HttpRequest request) =>
            {
                lock (state.Gate)
                {
                    if (!request.Query.ContainsKey("rarities") && !request.Query.ContainsKey("levels"))
                    {
                        return Json(new JsonObject { ["min_ilvl"] = Vendor.LazMinimumLevel(settings) });
                    }
                    var rarities = request.Query["rarities"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
                    var levels = request.Query["levels"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
                    if (rarities.Length == 0 || rarities.Length != levels.Length)
                    {
                        return Error(400, "INVALID_REQUEST");
                    }
                    var price = 0;
                    for (int i = 0; i < rarities.Length; i++)
                    {
                        if (!int.TryParse(levels[i], out var level))
                        {
                            return Error(400, "INVALID_REQUEST");
                        }
                        price += Vendor.LazPrice(settings, rarities[i], level);
                    }
                    return Json(new JsonObject { ["price"] = price.ToString() });
                }
            });

            // SellPayload {id, itemIds:"i,j", unity_inventory_hash, unity_soldItems_hash}: the indices are positions in the
            // raider's inventory. Both hashes are recomputed here the way the client makes them (MD5 of the Json.NET text
            // of the items with a level), so a client whose inventory is out of date is refused (409). Each item must be
            // one Laz buys (gear, not a rune, not equipped, not traded, from his minimum level). The items leave the
            // inventory and their price (whole AURUM) is added to the balance. Answers {price, inventory}.
            app.MapPost("/api/laz/sell", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body?["id"] is not JsonValue idValue || !idValue.TryGetValue(out int id))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                var indices = new List<int>();
                foreach (var part in ((string)body["itemIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!int.TryParse(part, out var index))
                    {
                        return Error(400, "INVALID_REQUEST");
                    }
                    indices.Add(index);
                }
                if (indices.Count == 0 || indices.Distinct().Count() != indices.Count)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    if (!state.IsAccountRaider(id))
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var raider = state.FindRaider(id);
                    var inventory = raider["inventory"].AsArray();
                    if (indices.Any(i => i < 0 || i >= inventory.Count))
                    {
                        return Error(400, "INVALID_ITEM");
                    }
                    var selected = indices.Select(i => inventory[i]).ToList();
                    if (Vendor.InventoryHash(inventory) != (string)body["unity_inventory_hash"] ||
                        Vendor.SoldItemsHash(selected) != (string)body["unity_soldItems_hash"])
                    {
                        return Error(409, "INVENTORY_CHANGED");
                    }
                    var minimum = Vendor.LazMinimumLevel(settings);
                    if (selected.Any(entry => !Vendor.LazBuys(entry, minimum)))
                    {
                        return Error(400, "ITEM_NOT_SELLABLE");
                    }
                    var price = selected.Sum(e => Vendor.LazPrice(settings, (string)e["item"]["rarity"], (int?)e["item"]["level"] ?? -1));
                    foreach (var index in indices.OrderByDescending(i => i))
                    {
                        inventory.RemoveAt(index);
                    }
                    var balances = state.Balance["balance"].AsObject();
                    balances["AURUM"] = (BigInteger.Parse((string)balances["AURUM"] ?? "0") + price * Vendor.AurumUnit).ToString();
                    return Json(new JsonObject { ["price"] = price.ToString(), ["inventory"] = inventory.DeepClone() });
                }
            });
        }

        // The helpers of this file, kept apart from the other areas' ones.
        private static class Vendor
        {
            internal static readonly BigInteger AurumUnit = BigInteger.Pow(10, 18);

            internal static int LazMinimumLevel(JsonObject settings) => (int?)settings["lazMinimumLevel"] ?? 1;

            // An item's price: its rarity's price per level times its level (unknown rarities and levels below 1 fetch 0).
            internal static int LazPrice(JsonObject settings, string rarity, int level)
            {
                var perLevel = (int?)settings["lazPricePerLevel"]?[(rarity ?? "").ToLowerInvariant()] ?? 0;
                return perLevel * Math.Max(0, level);
            }

            internal static bool LazBuys(JsonNode entry, int minimum)
            {
                var item = entry["item"];
                var gearType = (string)item["gearType"];
                return !string.IsNullOrWhiteSpace(gearType) && !gearType.Contains("rune") && !((bool?)entry["equipped"] ?? false) &&
                       !((bool?)item["traded"] ?? false) && ((int?)item["level"] ?? -1) >= minimum;
            }

            // The client's ItemHashGenerator: Json.NET text of [{internalName, level}] over the items with a level above 0,
            // in inventory order, then MD5 as lowercase hex.
            internal static string InventoryHash(JsonArray inventory)
            {
                var list = new JsonArray();
                foreach (var entry in inventory)
                {
                    var item = entry["item"];
                    if (((int?)item["level"] ?? -1) <= 0) continue;
                    list.Add(new JsonObject { ["internalName"] = item["internalName"]?.DeepClone(), ["level"] = (int)item["level"] });
                }
                return Md5(list);
            }

            // The same over the selected items, in selection order, with their stats (negative values as 0).
            internal static string SoldItemsHash(IEnumerable<JsonNode> selected)
            {
                var list = new JsonArray();
                foreach (var entry in selected)
                {
                    var item = entry["item"];
                    if (((int?)item["level"] ?? -1) <= 0) continue;
                    var stats = new JsonObject();
                    foreach (var stat in new[] { "agility", "charm", "intelligence", "luck", "strength", "wisdom" })
                    {
                        stats[stat] = Math.Max(0, (int?)item["stats"]?[stat] ?? -1);
                    }
                    list.Add(new JsonObject
                    {
                        ["internalName"] = item["internalName"]?.DeepClone(), ["level"] = (int)item["level"], ["stats"] = stats,
                    });
                }
                return Md5(list);
            }

            internal static readonly JsonSerializerOptions JsonNetText = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

            internal static string Md5(JsonNode node) =>
                Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(node.ToJsonString(JsonNetText)))).ToLowerInvariant();
        }
    }
}
