// Stand-in for the game's server: trading (fee, create, accept / reject / cancel). The list (GET api/trades) is in
// Program.cs. Trades are kept as the client's Trade shape; status codes as Trade.TradeStatus: 0 pending, 1 cancelled,
// 2 rejected, 3 unable to complete, 4 completed. A trade the client builds arrives as -1 (SQTradingStatus.Prepped).
using System.Globalization;
using System.Numerics;
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    public static partial class Endpoints
    {
        static partial void MapTrading(WebApplication app, State state) => TradeRules.Map(app, state);

        // The trading area's rules and helpers, apart from the other areas' members of Endpoints.
        private static class TradeRules
        {
            private const int Prepped = -1, Pending = 0, Cancelled = 1, Rejected = 2, UnableToComplete = 3, Completed = 4;
            private const int TradeSideMax = 5;
            private static readonly BigInteger AurumUnit = BigInteger.Pow(10, 18);

            public static void Map(WebApplication app, State state)
            {
                var settings = state.Seed["trading"]?.AsObject() ?? new JsonObject();
                int fee = (int?)settings["fee"] ?? 0;
                int expiresInHours = (int?)settings["expiresInHours"] ?? 72;

                // TradeInfo {fee}: the AURUM a trade between the account's own raiders costs.
                app.MapGet("/api/trades/info", () => Json(new JsonObject { ["fee"] = fee }));

                // Body: the client's Trade (status Prepped, full items). A trade to another player's raider is stored as
                // pending. A trade between two of the account's raiders needs no answer from anyone: it costs the fee in
                // AURUM (402 when the balance is short) and completes at once.
                app.MapPost("/api/trades/create", async (HttpRequest request) =>
                {
                    var body = await ReadJson(request);
                    if (body == null || !TryInt(body["proposer_token_id"], out var proposer) || !TryInt(body["recipient_token_id"], out var recipient)
                        || body["offered_items"] is not JsonArray offered || body["desired_items"] is not JsonArray desired)
                    {
                        return Error(400, "INVALID_REQUEST");
                    }
                    if (!TryInt(body["status"], out var status) || status != Prepped)
                    {
                        return Error(400, "INVALID_STATUS");
                    }
                    if (offered.Count is 0 or > TradeSideMax || desired.Count is 0 or > TradeSideMax || proposer == recipient)
                    {
                        return Error(400, "INVALID_TRADE");
                    }
                    lock (state.Gate)
                    {
                        if (!state.IsAccountRaider(proposer))
                        {
                            return Error(403, "NOT_YOUR_RAIDER");
                        }
                        var from = state.FindRaider(proposer);
                        var to = state.FindRaider(recipient);
                        if (to == null)
                        {
                            return Error(404, "RAIDER_NOT_FOUND");
                        }
                        if (Take(from, offered, remove: false) == null || Take(to, desired, remove: false) == null)
                        {
                            return Error(409, "ITEM_NOT_IN_INVENTORY");
                        }
                        var now = DateTime.UtcNow;
                        var trade = new JsonObject
                        {
                            ["id"] = NewTradeId(state),
                            ["status"] = Pending,
                            ["proposer_token_id"] = proposer,
                            ["recipient_token_id"] = recipient,
                            ["createdAt"] = Date(now),
                            ["expiresAt"] = Date(now.AddHours(expiresInHours)),
                            ["completedAt"] = null,
                            ["offered_items"] = offered.DeepClone(),
                            ["desired_items"] = desired.DeepClone(),
                        };
                        if (state.IsAccountRaider(recipient))
                        {
                            if (!TryPay(state, fee))
                            {
                                return Error(402, "INSUFFICIENT_AURUM");
                            }
                            Complete(state, trade);
                        }
                        state.Trades.Add(trade);
                        return Json(trade.DeepClone());
                    }
                });

                // Body: the Trade as listed, with the status the player chose: 4 accept or 2 reject (recipient), 1 cancel
                // (proposer). Only a pending, unexpired trade changes. Accepting swaps the items between the two raiders'
                // inventories; when either side no longer holds its items, the trade ends as unable to complete.
                app.MapPut("/api/trades/update", async (HttpRequest request) =>
                {
                    var body = await ReadJson(request);
                    var id = (string)body?["id"];
                    if (id == null || !TryInt(body["status"], out var status))
                    {
                        return Error(400, "INVALID_REQUEST");
                    }
                    lock (state.Gate)
                    {
                        var trade = state.Trades.Select(n => n.AsObject()).FirstOrDefault(t => (string)t["id"] == id);
                        if (trade == null)
                        {
                            return Error(404, "TRADE_NOT_FOUND");
                        }
                        if ((int)trade["status"] != Pending)
                        {
                            return Error(409, "TRADE_NOT_PENDING");
                        }
                        if (DateTime.Parse((string)trade["expiresAt"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() <= DateTime.UtcNow)
                        {
                            return Error(409, "TRADE_EXPIRED");
                        }
                        int side = status == Cancelled ? (int)trade["proposer_token_id"] : (int)trade["recipient_token_id"];
                        if (status is not (Cancelled or Rejected or Completed))
                        {
                            return Error(400, "INVALID_STATUS");
                        }
                        if (!state.IsAccountRaider(side))
                        {
                            return Error(403, "NOT_YOUR_TRADE");
                        }
                        if (status == Completed)
                        {
                            Complete(state, trade);
                        }
                        else
                        {
                            trade["status"] = status;
                        }
                        return Json(trade.DeepClone());
                    }
                });
            }

            // Swaps the items (offered: proposer -> recipient, desired: recipient -> proposer), or marks the trade unable
            // to complete when one side no longer holds them.
            private static void Complete(State state, JsonObject trade)
            {
                var proposer = state.FindRaider((int)trade["proposer_token_id"]);
                var recipient = state.FindRaider((int)trade["recipient_token_id"]);
                var offered = proposer == null ? null : Take(proposer, trade["offered_items"].AsArray(), remove: false);
                var desired = recipient == null ? null : Take(recipient, trade["desired_items"].AsArray(), remove: false);
                if (offered == null || desired == null)
                {
                    trade["status"] = UnableToComplete;
                }
                else
                {
                    Take(proposer, trade["offered_items"].AsArray(), remove: true);
                    Take(recipient, trade["desired_items"].AsArray(), remove: true);
                    Give(recipient, offered);
                    Give(proposer, desired);
                    trade["status"] = Completed;
                }
                trade["completedAt"] = Date(DateTime.UtcNow);
            }

            // The inventory entries of a raider that hold the given items (one entry each, unequipped ones first), or null
            // when one is missing. With remove, those entries leave the inventory.
            private static List<JsonObject> Take(JsonObject raider, JsonArray items, bool remove)
            {
                var inventory = raider["inventory"] as JsonArray ?? new JsonArray();
                var chosen = new List<JsonObject>();
                foreach (var item in items)
                {
                    var entry = inventory.Select(n => n.AsObject())
                        .Where(e => !chosen.Contains(e) && SameItem(e["item"], item))
                        .OrderBy(e => (bool?)e["equipped"] == true)
                        .FirstOrDefault();
                    if (entry == null)
                    {
                        return null;
                    }
                    chosen.Add(entry);
                }
                if (remove)
                {
                    foreach (var entry in chosen)
                    {
                        inventory.Remove(entry);
                    }
                }
                return chosen;
            }

            private static void Give(JsonObject raider, List<JsonObject> entries)
            {
                if (raider["inventory"] is not JsonArray inventory)
                {
                    raider["inventory"] = inventory = new JsonArray();
                }
                foreach (var entry in entries)
                {
                    entry["equipped"] = false;
                    entry["item"]["traded"] = true;
                    inventory.Add(entry);
                }
            }

            // Same item as the client compares them: internal name, level, rarity and the stats.
            private static bool SameItem(JsonNode a, JsonNode b)
            {
                if (a == null || b == null) return false;
                if ((string)a["internalName"] != (string)b["internalName"] || (string)a["rarity"] != (string)b["rarity"]) return false;
                if (((int?)a["level"] ?? -1) != ((int?)b["level"] ?? -1)) return false;
                foreach (var stat in new[] { "strength", "intelligence", "agility", "wisdom", "charm", "luck" })
                {
                    if (((int?)a["stats"]?[stat] ?? -1) != ((int?)b["stats"]?[stat] ?? -1)) return false;
                }
                return true;
            }

            // Takes the fee (whole AURUM) from the balance, kept in units of 10^18.
            private static bool TryPay(State state, int fee)
            {
                var balances = state.Balance["balance"].AsObject();
                var aurum = BigInteger.Parse((string)balances["AURUM"] ?? "0");
                var cost = fee * AurumUnit;
                if (aurum < cost) return false;
                balances["AURUM"] = (aurum - cost).ToString();
                return true;
            }

            private static string NewTradeId(State state)
            {
                for (int n = state.Trades.Count + 1; ; n++)
                {
                    var id = $"trd-{n:D4}";
                    if (state.Trades.All(t => (string)t["id"] != id)) return id;
                }
            }

            private static string Date(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

            private static bool TryInt(JsonNode node, out int value)
            {
                value = 0;
                return node is JsonValue v && v.TryGetValue(out value);
            }
        }
    }
}
