// Stand-in for the game's server: the duels area — the ranked and unranked queue, private rooms (create, join by code),
// the lobby socket polled until matched, the duel socket, the duel_combat turns (the sides take turns; each get-state
// sends a side the changes it has not seen yet) and the duel_result (a ranked one moves both raiders' reputation). The
// server plays the other side with the seeded raider (seed "duels"): it is matched to a queued raider after
// queueSeconds, joins a room nobody joined after roomSeconds, and attacks on its turn; seeded standing rooms can be
// joined by their code. Simple rules of our own, as in Endpoints.Combat.cs: fixed damage per action and heals per potion.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using static GameServer.Http;

namespace GameServer
{
    /// <summary>One side of a duel: the raider and the secret its player is known by.</summary>
    public sealed class DuelSide
    {
        public int TokenId;
        public string PlayerSecret = State.NewToken();
        public bool ServerPlayed;   // the stand-in plays this side
        public JsonArray Pending = new JsonArray();   // changes not yet sent to this side (each get-state sends them once)
    }

    /// <summary>A duel from the queue or a room: side 0 queued or created it, side 1 joined (or is the server's opponent).</summary>
    public sealed class DuelInstance
    {
        public string Secret = State.NewToken();
        public string InstanceType;              // RANKED_PVP, UNRANKED_PVP, CUSTOM_PVP
        public string Code;
        public string Assets;                    // this server's assets/ address (the music URL is a whole address)
        public List<DuelSide> Sides = new List<DuelSide>();
        public DateTime OpenedAt = DateTime.UtcNow;
        public bool Abandoned;
        public JsonObject Event;                 // the current event {eventType, instanceCompleted, eventData}; null until matched
        public JsonObject Result;                // the duel_result event, once over
        public DateTime TurnStartedAt;
        public int Winner = -1;                  // the index of the winning side once the duel is over

        public bool Matched => Event != null;
        public bool Over => Winner >= 0;

        public DuelSide Side(string playerSecret) => Sides.FirstOrDefault(s => s.PlayerSecret == playerSecret);

        /// <summary>The get-state answer for one side: only its own participant carries its secret.</summary>
        public JsonObject GetState(DuelSide asker)
        {
            var current = Over ? Result : Event;
            var data = current["eventData"].DeepClone().AsObject();
            if (asker != null)
            {
                data["changes"] = asker.Pending;
                asker.Pending = new JsonArray();
            }
            foreach (var party in new[] { "party1", "party2" })
            {
                foreach (var p in data[party]?.AsArray() ?? new JsonArray())
                {
                    if ((string)p["secret"] != asker?.PlayerSecret) p["secret"] = null;
                }
            }
            return new JsonObject
            {
                ["instanceType"] = InstanceType,
                ["instanceDifficulty"] = "NORMAL",
                ["instanceCompleted"] = (bool?)current["instanceCompleted"] ?? false,
                ["eventType"] = (string)current["eventType"],
                ["eventData"] = data,
            };
        }
    }

    public static partial class Endpoints
    {
        /// <summary>The duels by instance secret: queued, open rooms, running.</summary>
        public static readonly Dictionary<string, DuelInstance> Duels = new Dictionary<string, DuelInstance>();

        private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        static partial void MapDuels(WebApplication app, State state)
        {
            var seed = state.Seed["duels"].AsObject();
            int opponent = (int)seed["opponent"];
            double queueSeconds = (double)seed["queueSeconds"];
            double roomSeconds = (double)seed["roomSeconds"];
            double serverSeconds = (double)seed["serverSeconds"];
            int reputation = (int)seed["reputation"];
            var standingRooms = seed["rooms"].AsObject().ToDictionary(p => p.Key, p => (int)p.Value);

            IResult Open(HttpRequest request, string instanceType)
            {
                lock (state.Gate)
                {
                    var raider = AccountRaider(state, request.Query["id"]);
                    if (raider == null) return Error(403, "NOT_YOUR_RAIDER");
                    var duel = NewDuel(request, instanceType, raider);
                    return Json(DuelSecret(duel, duel.Sides[0]));
                }
            }

            // Queue: DuelSecret {secret, playerSecret, code}; the lobby socket is then polled until matched.
            app.MapGet("/api/duel/ranked", (HttpRequest request) => Open(request, "RANKED_PVP"));
            app.MapGet("/api/duel/unranked", (HttpRequest request) => Open(request, "UNRANKED_PVP"));

            // A private room: DuelSecret with the room's code, which the client shows; its lobby waits for a joiner.
            app.MapGet("/api/duel/create", (HttpRequest request) => Open(request, "CUSTOM_PVP"));

            // Joining a room by its code: DuelSecret {secret, playerSecret (the joiner's), code}. An unknown code is
            // 404, a room already full 409, one's own raider 403: the client only logs the failure and stays put.
            app.MapGet("/api/duel/join", (HttpRequest request) =>
            {
                string code = ((string)request.Query["code"] ?? "").Trim().ToUpperInvariant();
                lock (state.Gate)
                {
                    var raider = AccountRaider(state, request.Query["id"]);
                    if (raider == null) return Error(403, "NOT_YOUR_RAIDER");
                    int tokenId = (int)raider["tokenId"];
                    DuelInstance duel;
                    if (standingRooms.TryGetValue(code, out int host))
                    {
                        // A standing room: each join is a new duel with its host, whom the server plays.
                        duel = NewDuel(request, "CUSTOM_PVP", state.FindRaider(host), code);
                        duel.Sides[0].ServerPlayed = true;
                    }
                    else
                    {
                        duel = Duels.Values.FirstOrDefault(d => d.Code == code && d.InstanceType == "CUSTOM_PVP" && !d.Abandoned);
                        if (duel == null) return Error(404, "ROOM_NOT_FOUND");
                        if (duel.Matched) return Error(409, "ROOM_FULL");
                    }
                    if (duel.Sides[0].TokenId == tokenId) return Error(403, "CANNOT_DUEL_YOURSELF");
                    var side = new DuelSide { TokenId = tokenId };
                    duel.Sides.Add(side);
                    StartDuel(state, duel);
                    return Json(DuelSecret(duel, side));
                }
            });

            // A lobby socket (secret and playerSecret swapped: secret = the player's) gets server:lobby; a duel socket
            // (secret = the instance's, or both the player's on a reconnect) gets server:ready.
            Sockets.OnConnect(async client =>
            {
                string secret = client.QueryValue("secret");
                string playerSecret = client.QueryValue("playerSecret");
                DuelInstance duel;
                lock (state.Gate)
                {
                    duel = Duels.Values.FirstOrDefault(d => d.Secret == secret || d.Secret == playerSecret || d.Side(secret) != null);
                    if (duel == null) return;
                    client.Items["duel"] = duel;
                    client.Items["side"] = duel.Side(secret) ?? duel.Side(playerSecret);
                }
                bool lobby = secret != duel.Secret && secret != playerSecret;
                await client.Emit(lobby ? "server:lobby" : "server:ready");
            });

            // The lobby poll: "ok" once matched; else "waiting" (the client asks again 2 s later). The server's opponent
            // takes a queued raider after queueSeconds, and an open room after roomSeconds.
            Sockets.On("instance:lobby:v1", (client, args) =>
            {
                lock (state.Gate)
                {
                    if (client.Items.GetValueOrDefault("duel") is not DuelInstance duel) return null;
                    if (duel.Abandoned) return SocketNotOk("ABANDONED");
                    double wait = duel.InstanceType == "CUSTOM_PVP" ? roomSeconds : queueSeconds;
                    if (!duel.Matched && (DateTime.UtcNow - duel.OpenedAt).TotalSeconds >= wait)
                    {
                        duel.Sides.Add(new DuelSide { TokenId = opponent, ServerPlayed = true });
                        StartDuel(state, duel);
                    }
                    return duel.Matched ? SocketOk() : new JsonObject { ["status"] = "waiting", ["data"] = new JsonArray("SEARCHING") };
                }
            });

            // Leaving the queue or the room before a match: it is closed (no one is matched to it any more).
            Sockets.On("instance:lobby-abandon:v1", (client, args) =>
            {
                lock (state.Gate)
                {
                    if (client.Items.GetValueOrDefault("duel") is not DuelInstance duel) return null;
                    if (!duel.Matched)
                    {
                        duel.Abandoned = true;
                        Duels.Remove(duel.Secret);
                    }
                    return SocketOk();
                }
            });

            // get-state with the player's secret (or the instance's, after the client's error reopen): the duel's event.
            Sockets.On("instance:event:get-state:v1", (client, args) =>
            {
                string secret = args.Count > 0 ? (string)args[0] : null;
                lock (state.Gate)
                {
                    var duel = Duels.Values.FirstOrDefault(d => d.Side(secret) != null || d.Secret == secret)
                               ?? client.Items.GetValueOrDefault("duel") as DuelInstance;
                    if (duel == null || !duel.Matched) return null;
                    var side = duel.Side(secret) ?? client.Items.GetValueOrDefault("side") as DuelSide
                               ?? duel.Sides.FirstOrDefault(s => !s.ServerPlayed);
                    ServerTurn(state, duel, serverSeconds, reputation);
                    return duel.GetState(side);
                }
            });

            // instance:event:action:v1 on a duel's socket: "combat" (the player's action on its turn; the server's side
            // answers on its own turn), "ready_for_next_event" (after the end: the duel is closed for that side).
            Sockets.On("instance:event:action:v1", (client, args) =>
            {
                string actionType = args.Count > 0 ? (string)args[0] : null;
                lock (state.Gate)
                {
                    if (client.Items.GetValueOrDefault("duel") is not DuelInstance duel || !duel.Matched) return null;
                    var side = client.Items.GetValueOrDefault("side") as DuelSide ?? duel.Sides.FirstOrDefault(s => !s.ServerPlayed);
                    if (actionType == "ready_for_next_event")
                    {
                        if (duel.Over) EndDuel(state, duel, side);
                        return SocketOk();
                    }
                    if (actionType != "combat") return SocketNotOk("UNKNOWN_ACTION");
                    if (duel.Over) return SocketNotOk("DUEL_OVER");
                    return DuelAction(state, duel, duel.Sides.IndexOf(side), args.Count > 1 ? args[1] : null, reputation);
                }
            });
        }

        /// <summary>One side's action (CombatActionTypeAndTargets {type, actorId, targetIds}) on its turn, at the other side.</summary>
        private static JsonObject DuelAction(State state, DuelInstance duel, int index, JsonNode args, int reputation)
        {
            var data = duel.Event["eventData"].AsObject();
            var actor = Fighter(duel, index);
            var target = Fighter(duel, 1 - index);
            if ((string)data["turns"][0]?["participantId"] != (string)actor["combatId"] || (string)args?["actorId"] != (string)actor["combatId"])
            {
                return SocketNotOk("NOT_YOUR_TURN");
            }
            string type = (string)args?["type"] ?? "";
            var offered = actor["actions"].AsArray().FirstOrDefault(a => (string)a["type"] == type);
            if (offered == null || (bool?)offered["interactableUI"] == false)
            {
                return SocketNotOk("ACTION_NOT_AVAILABLE");
            }

            JsonObject change;
            if (type == "run_away")
            {
                // Running from a duel gives it up.
                Finish(state, duel, 1 - index, reputation);
                return SocketOk();
            }
            bool selfTarget = (string)offered["targetTypeAndScope"]?["type"] == "self";
            if (Potions.TryGetValue(type, out int amount))
            {
                int count = PotionCount(state, type);
                if (!duel.Sides[index].ServerPlayed)
                {
                    if (count <= 0) return SocketNotOk("NO_POTION");
                    state.Balance["balance"][type.ToUpperInvariant()] = (count - 1).ToString();
                    if (count - 1 <= 0) offered["interactableUI"] = false;
                }
                change = Hit("item", actor, selfTarget ? actor : target, amount, 0, type);
            }
            else if (type == "defend")
            {
                var stats = actor["activeStats"];
                int shield = Math.Min(20, (int)stats["shieldHP"] + 10) - (int)stats["shieldHP"];
                change = Hit("instant", actor, actor, 0, shield, type);
            }
            else
            {
                int damage = type == "attack" ? 12 : type.StartsWith("rune_") ? 8 : 18;
                int shield = Math.Min((int)target["activeStats"]["shieldHP"], damage);
                change = Hit("instant", actor, target, -(damage - shield), -shield, type);
            }
            foreach (var side in duel.Sides) side.Pending.Add(change.DeepClone());

            if (Hp(target) <= 0 || Hp(actor) <= 0)
            {
                Finish(state, duel, Hp(target) <= 0 ? index : 1 - index, reputation);
            }
            else
            {
                data["turns"] = Order(target, actor, (int)data["turns"][0]["timeToAction"]);
                duel.TurnStartedAt = DateTime.UtcNow;
            }
            return SocketOk();
        }

        /// <summary>The server's side takes its turn (a basic attack) once it has lasted the seed's serverSeconds.</summary>
        private static void ServerTurn(State state, DuelInstance duel, double serverSeconds, int reputation)
        {
            if (duel.Over || (DateTime.UtcNow - duel.TurnStartedAt).TotalSeconds < serverSeconds) return;
            string turn = (string)duel.Event["eventData"]["turns"][0]?["participantId"];
            int index = Enumerable.Range(0, duel.Sides.Count).FirstOrDefault(i => (string)Fighter(duel, i)["combatId"] == turn);
            if (!duel.Sides[index].ServerPlayed) return;
            DuelAction(state, duel, index, new JsonObject { ["type"] = "attack", ["actorId"] = turn }, reputation);
        }

        // The turn order: the fighter to act now, then the other.
        private static JsonArray Order(JsonNode now, JsonNode next, int timeToAction) => new JsonArray(
            new JsonObject { ["participantId"] = (string)now["combatId"], ["timeToAction"] = timeToAction },
            new JsonObject { ["participantId"] = (string)next["combatId"], ["timeToAction"] = timeToAction });

        private static JsonNode Fighter(DuelInstance duel, int index) => duel.Event["eventData"][index == 0 ? "party1" : "party2"][0];

        /// <summary>
        /// The duel is over: no more turns; the result names the winner and the loser. A ranked duel moves both raiders'
        /// reputation by the seed's amount and counts the battle.
        /// </summary>
        private static void Finish(State state, DuelInstance duel, int winner, int reputation)
        {
            duel.Winner = winner;
            var data = duel.Event["eventData"].AsObject();
            data["turns"] = new JsonArray();
            var winnerView = Fighter(duel, winner).DeepClone();
            var loserView = Fighter(duel, 1 - winner).DeepClone();
            winnerView["secret"] = null;
            loserView["secret"] = null;
            // From now on every get-state is the result (with the fighters, so the last changes still play out).
            var result = data.DeepClone().AsObject();
            result["titleText"] = $"{winnerView["name"]} defeats {loserView["name"]}";
            result["winnerData"] = winnerView;
            result["loserData"] = loserView;
            result["loot"] = new JsonArray();
            duel.Result = new JsonObject { ["eventType"] = "duel_result", ["instanceCompleted"] = true, ["eventData"] = result };
            if (duel.InstanceType != "RANKED_PVP") return;
            for (int i = 0; i < duel.Sides.Count; i++)
            {
                var ranked = state.FindRaider(duel.Sides[i].TokenId)?["rankedData"] as JsonObject;
                if (ranked == null) continue;
                bool won = i == winner;
                ranked["reputation"] = Math.Max(0, (int)ranked["reputation"] + (won ? reputation : -reputation));
                ranked[won ? "rankedWins" : "rankedLosses"] = (int)ranked[won ? "rankedWins" : "rankedLosses"] + 1;
                ranked["rankedBattleCount"] = (int)ranked["rankedBattleCount"] + 1;
            }
        }

        /// <summary>A side has seen the result and closed it: its raider's ongoing instance ends.</summary>
        private static void EndDuel(State state, DuelInstance duel, DuelSide side)
        {
            var raider = state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == side.TokenId);
            if (raider != null && (string)raider["OngoingInstance"]?["instanceSecret"] == duel.Secret) raider["OngoingInstance"] = null;
        }

        private static JsonObject AccountRaider(State state, string id) =>
            int.TryParse(id, out int tokenId) ? state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == tokenId) : null;

        private static DuelInstance NewDuel(HttpRequest request, string instanceType, JsonObject raider, string code = null)
        {
            var duel = new DuelInstance
            {
                InstanceType = instanceType,
                Code = code ?? NewCode(),
                Assets = $"{request.Scheme}://{request.Host}{request.PathBase}/assets/",
            };
            duel.Sides.Add(new DuelSide { TokenId = (int)raider["tokenId"] });
            Duels[duel.Secret] = duel;
            return duel;
        }

        private static string NewCode()
        {
            while (true)
            {
                string code = new string(Enumerable.Range(0, 6).Select(_ => CodeLetters[RandomNumberGenerator.GetInt32(CodeLetters.Length)]).ToArray());
                if (Duels.Values.All(d => d.Code != code)) return code;
            }
        }

        private static JsonObject DuelSecret(DuelInstance duel, DuelSide side) =>
            new JsonObject { ["secret"] = duel.Secret, ["playerSecret"] = side.PlayerSecret, ["code"] = duel.Code };

        /// <summary>Both sides are in: the first event (duel_combat, side 0 to act) and the raiders' ongoing instance.</summary>
        private static void StartDuel(State state, DuelInstance duel)
        {
            var look = state.Seed["duels"]["combat"];
            var parties = duel.Sides.Select(side =>
            {
                var view = RaiderView(state, state.FindRaider(side.TokenId));
                view["secret"] = side.PlayerSecret;
                return new JsonArray(view);
            }).ToList();
            duel.Event = new JsonObject
            {
                ["eventType"] = "duel_combat",
                ["instanceCompleted"] = false,
                ["eventData"] = new JsonObject
                {
                    ["musicURL"] = ((string)look["musicURL"]).Replace("{assets}", duel.Assets),
                    ["combatBackground"] = (string)look["combatBackground"],
                    ["combatBackgroundDimensions"] = look["combatBackgroundDimensions"].DeepClone(),
                    ["party1"] = parties[0],
                    ["party2"] = parties[1],
                    ["turns"] = Order(parties[0][0], parties[1][0], (int)look["timeToAction"]),
                    ["changes"] = new JsonArray(),
                },
            };
            duel.TurnStartedAt = DateTime.UtcNow;
            foreach (var side in duel.Sides)
            {
                var raider = state.Raiders.Select(n => n.AsObject()).FirstOrDefault(r => (int)r["tokenId"] == side.TokenId);
                if (raider == null) continue;
                raider["OngoingInstance"] = new JsonObject
                {
                    ["instanceSecret"] = duel.Secret,
                    ["playerSecret"] = side.PlayerSecret,
                    ["instanceType"] = duel.InstanceType,
                    ["createdTime"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                };
            }
        }
    }
}
