// Stand-in for the game's server: the raider menu's endpoints. Saving a raider (name, avatar, equipped items, stats,
// basic abilities), the scroll of knowledge, choosing a class and its talents, the raider's reputation and the
// leaderboard. Each change is applied to the State, so the next download of the raider shows it.
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    public static partial class Endpoints
    {
        private const string ScrollOfKnowledge = "GAME_SCROLL_OF_KNOWLEDGE_0002";
        private const int MinimumTalentLevel = 8;

        static partial void MapRaiderMenu(WebApplication app, State state)
        {
            // LoadedRaider.RaiderToSend {name, avatar{body,face,hair}, equipped_indices[int], inventory_count, stats,
            // abilities[{ability,equipped}]}, sent before the equipment preview changes scene. Everything is checked
            // before anything is applied; the client only shows the failure.
            app.MapPost("/api/raider/update/{tokenId}", async (string tokenId, HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (!int.TryParse(tokenId, out var id) || body == null)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    var raider = AccountRaider(state, id);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var error = CheckUpdate(raider, body);
                    if (error != null)
                    {
                        return Error(400, error);
                    }
                    ApplyUpdate(raider, body);
                    raider["updatedAt"] = Now();
                    return Json(raider.DeepClone());
                }
            });

            // {id:"<tokenId>", reset_stats:"true"|"false", reset_classes:"true"|"false"}. Uses a scroll bound to the
            // raider first, else one from the account's stash; without one: 402.
            app.MapPost("/api/raider/scroll", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body == null || !int.TryParse(body["id"]?.ToString(), out var id))
                {
                    return Error(400, "INVALID_REQUEST");
                }
                bool resetStats = body["reset_stats"]?.ToString() == "true";
                bool resetClasses = body["reset_classes"]?.ToString() == "true";
                lock (state.Gate)
                {
                    var raider = AccountRaider(state, id);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    if (!resetStats && !resetClasses)
                    {
                        return Error(400, "NOTHING_TO_RESET");
                    }
                    if (!TakeScroll(state, id))
                    {
                        return Error(402, "NO_SCROLL_OF_KNOWLEDGE");
                    }
                    if (resetStats)
                    {
                        foreach (var stat in new[] { "agility", "charm", "intelligence", "luck", "strength", "wisdom" })
                        {
                            raider["stats"][stat] = 0;
                        }
                    }
                    if (resetClasses)
                    {
                        raider["classes"] = new JsonArray();
                    }
                    raider["updatedAt"] = Now();
                    return Json(raider.DeepClone());
                }
            });

            // RaiderClasses {classes[{type, trees[{type, talents[{id, rank}]}]}]}, names lowercased. From level 8; the
            // class can't change once chosen (only a scroll clears it); ranks spent within 3 + (level - 8) / 2.
            app.MapPut("/api/raider/{tokenId}/specialize", async (string tokenId, HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (!int.TryParse(tokenId, out var id) || body?["classes"] is not JsonArray classes)
                {
                    return Error(400, "INVALID_REQUEST");
                }
                lock (state.Gate)
                {
                    var raider = AccountRaider(state, id);
                    if (raider == null)
                    {
                        return Error(404, "RAIDER_NOT_FOUND");
                    }
                    var error = CheckClasses(raider, classes);
                    if (error != null)
                    {
                        return Error(400, error);
                    }
                    raider["classes"] = classes.DeepClone();
                    raider["updatedAt"] = Now();
                    return Json(raider.DeepClone());
                }
            });

            // One raider (any the server knows) as RaiderData; the client reads its rankedData.
            app.MapGet("/api/reputation", (string id) =>
            {
                if (!int.TryParse(id, out var tokenId))
                {
                    return Error(400, "INVALID_ID");
                }
                lock (state.Gate)
                {
                    var raider = state.FindRaider(tokenId);
                    return raider == null ? Error(404, "RAIDER_NOT_FOUND") : Json(raider.DeepClone());
                }
            });

            // Every ranked raider the server knows, highest reputation first (the order is the rank).
            app.MapGet("/api/leaderboard", () =>
            {
                lock (state.Gate)
                {
                    var ranked = state.Raiders.Select(n => n.AsObject())
                        .Concat(state.GuildRaiders)
                        .Concat(state.OtherRaiders.Select(n => n.AsObject()))
                        .Where(r => r["rankedData"] is JsonObject)
                        .DistinctBy(r => (int)r["tokenId"])
                        .OrderByDescending(r => (int)r["rankedData"]["reputation"])
                        .ThenBy(r => (int)r["tokenId"])
                        .Select(r => (JsonNode)r.DeepClone())
                        .ToArray();
                    return Json(new JsonArray(ranked));
                }
            });
        }

        private static JsonObject AccountRaider(State state, int tokenId) =>
            state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == tokenId);

        private static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

        private static string CheckUpdate(JsonObject raider, JsonObject body)
        {
            var name = (string)body["name"];
            if (name != null && (name.Trim().Length < 4 || name.Length > 24))
            {
                return "INVALID_NAME";
            }
            if (body["avatar"] is JsonObject avatar)
            {
                if (string.IsNullOrWhiteSpace((string)avatar["face"]) || string.IsNullOrWhiteSpace((string)avatar["hair"]))
                {
                    return "INVALID_AVATAR";
                }
                if (avatar["body"] != null && (string)avatar["body"] != (string)raider["avatar"]["body"])
                {
                    return "BODY_CANNOT_CHANGE";
                }
            }

            var inventory = raider["inventory"].AsArray();
            if (body["equipped_indices"] is JsonArray indices)
            {
                if ((int?)body["inventory_count"] != inventory.Count)
                {
                    return "INVENTORY_CHANGED";
                }
                var slots = new HashSet<string>();
                foreach (var index in indices.Select(i => (int)i))
                {
                    if (index < 0 || index >= inventory.Count)
                    {
                        return "INVALID_ITEM_INDEX";
                    }
                    var slot = (string)inventory[index]["item"]["slot"];
                    if (string.IsNullOrEmpty(slot))
                    {
                        return "ITEM_NOT_EQUIPPABLE";
                    }
                    if (!slots.Add(slot.ToLowerInvariant()))
                    {
                        return "SLOT_TAKEN";
                    }
                }
            }

            if (body["stats"] is JsonObject stats)
            {
                var values = new[] { "agility", "charm", "intelligence", "luck", "strength", "wisdom" }.Select(s => (int?)stats[s] ?? 0).ToList();
                if (values.Any(v => v < 0) || values.Sum() > ((int)raider["level"] - 1) * 7)
                {
                    return "INVALID_STATS";
                }
            }

            if (body["abilities"] is JsonArray abilities)
            {
                var owned = (raider["abilities"] as JsonArray)?.Select(a => (string)a["ability"]).ToHashSet() ?? new HashSet<string>();
                if (abilities.Any(a => !owned.Contains((string)a?["ability"])))
                {
                    return "UNKNOWN_ABILITY";
                }
            }
            return null;
        }

        private static void ApplyUpdate(JsonObject raider, JsonObject body)
        {
            if (body["name"] != null)
            {
                raider["name"] = ((string)body["name"]).Trim();
            }
            if (body["avatar"] is JsonObject avatar)
            {
                raider["avatar"]["face"] = (string)avatar["face"];
                raider["avatar"]["hair"] = (string)avatar["hair"];
            }
            if (body["equipped_indices"] is JsonArray indices)
            {
                var equipped = indices.Select(i => (int)i).ToHashSet();
                var inventory = raider["inventory"].AsArray();
                for (var i = 0; i < inventory.Count; i++)
                {
                    inventory[i]["equipped"] = equipped.Contains(i);
                }
            }
            if (body["stats"] is JsonObject stats)
            {
                foreach (var stat in new[] { "agility", "charm", "intelligence", "luck", "strength", "wisdom" })
                {
                    raider["stats"][stat] = (int?)stats[stat] ?? 0;
                }
            }
            if (body["abilities"] is JsonArray abilities)
            {
                foreach (var owned in raider["abilities"].AsArray())
                {
                    var sent = abilities.FirstOrDefault(a => (string)a["ability"] == (string)owned["ability"]);
                    if (sent != null)
                    {
                        owned["equipped"] = (bool?)sent["equipped"] ?? false;
                    }
                }
            }
        }

        private static bool TakeScroll(State state, int tokenId)
        {
            if (state.Stash["boundProducts"]?[tokenId.ToString()] is JsonObject bound && ((int?)bound[ScrollOfKnowledge] ?? 0) > 0)
            {
                bound[ScrollOfKnowledge] = (int)bound[ScrollOfKnowledge] - 1;
                return true;
            }
            if (state.Stash["products"] is JsonObject products && ((int?)products[ScrollOfKnowledge] ?? 0) > 0)
            {
                products[ScrollOfKnowledge] = (int)products[ScrollOfKnowledge] - 1;
                return true;
            }
            return false;
        }

        private static string CheckClasses(JsonObject raider, JsonArray classes)
        {
            var current = (raider["classes"] as JsonArray)?.FirstOrDefault();
            if (classes.Count == 0)
            {
                return current == null ? null : "CLASS_LOCKED";
            }
            if (classes.Count > 1)
            {
                return "ONE_CLASS_ONLY";
            }
            var level = (int)raider["level"];
            if (level < MinimumTalentLevel)
            {
                return "LEVEL_TOO_LOW";
            }
            var type = ((string)classes[0]?["type"])?.ToLowerInvariant();
            if (!new[] { "barbarian", "druid", "knight", "paladin", "rogue", "wizard" }.Contains(type))
            {
                return "UNKNOWN_CLASS";
            }
            if (current != null && (string)current["type"] != type)
            {
                return "CLASS_LOCKED";
            }
            var spent = (classes[0]["trees"] as JsonArray ?? new JsonArray())
                .SelectMany(t => t?["talents"] as JsonArray ?? new JsonArray())
                .Sum(t => Math.Max(1, (int?)t?["rank"] ?? 1));
            if (spent > 3 + (level - MinimumTalentLevel) / 2)
            {
                return "NOT_ENOUGH_TALENT_POINTS";
            }
            return null;
        }
    }
}
