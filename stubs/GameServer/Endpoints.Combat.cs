// Stand-in for the game's server: the combat area — the server plays the mobs' side of a dungeon's combat event.
// Each "combat" action (attack, defend, abilities, runes, potions, run_away) is applied to the fighters' hit points,
// the mobs answer with their turn, and the event's `changes` (deltas, as DungeonFight replays them) and `turns` tell
// the client. When a side is out, or the raider ran away, the next loot_result event holds the loot and xp, and the
// loot goes into the raider's inventory. Simple rules of our own: fixed damage per action, fixed heals per potion.
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Endpoints
    {
        // Damage dealt by each kind of action; potions heal (health) or hurt (damage) by their amount.
        private static readonly Dictionary<string, int> Potions = new Dictionary<string, int>
        {
            ["minor_health_potion"] = 25,
            ["basic_health_potion"] = 50,
            ["minor_damage_potion"] = -20,
            ["basic_damage_potion"] = -40,
        };

        static partial void MapCombat(WebApplication app, State state)
        {
            DungeonActions["combat"] = (instance, args) => CombatAction(state, instance, args);
        }

        /// <summary>Fills the instance's combat events (from StartRaid): the raiders' full views, the mobs', the turns.</summary>
        public static void SetUpCombatEvents(State state, DungeonInstance instance)
        {
            foreach (var e in instance.Events.Where(e => (string)e["eventType"] == "combat"))
            {
                var data = e["eventData"].AsObject();
                var party1 = new JsonArray();
                foreach (int tokenId in instance.TokenIds)
                {
                    var raider = state.Raiders.Select(n => n.AsObject()).First(r => (int)r["tokenId"] == tokenId);
                    party1.Add(RaiderView(state, raider));
                }
                data["party1"] = party1;
                foreach (var mob in data["party2"].AsArray().Select(n => n.AsObject()))
                {
                    int hp = (int?)mob["hp"] ?? 30;
                    mob.Remove("hp");
                    mob["activeStats"] = Stats(hp, hp, 0);
                    mob["equippedItems"] ??= new JsonArray();
                    mob["effects"] ??= new JsonArray();
                    mob["actions"] ??= new JsonArray(Action("attack", "enemy"));
                    mob["classes"] ??= new JsonArray();
                }
                data["turns"] = Turns(data);
                data["changes"] = new JsonArray();
                if (instance.InstanceType == "ENDLESS_DUNGEON")
                {
                    // The endless run's floor and its points so far (a point per hit point taken from the mobs).
                    data["floor"] = 1 + instance.Events.TakeWhile(x => x != e).Count(x => (string)x["eventType"] == "combat");
                    data["totalPoints"] = 0;
                }
            }
        }

        // ParticipantView of a raider: its equipped items, classes, and the actions it may take (with its potions).
        private static JsonObject RaiderView(State state, JsonObject raider)
        {
            var equipped = raider["inventory"].AsArray().Where(i => (bool?)i["equipped"] == true).Select(i => i["item"].DeepClone()).ToList();
            var actions = new JsonArray(Action("attack", "enemy"), Action("defend", "self"));
            foreach (var tree in (raider["classes"]?.AsArray() ?? new JsonArray()).SelectMany(c => c["trees"].AsArray().Select(t => (c, t))))
            {
                foreach (var talent in tree.t["talents"].AsArray())
                {
                    var action = Action($"ability_talent_{tree.c["type"]}_{tree.t["type"]}_{talent["id"]}", "enemy");
                    action["classTalent"] = new JsonObject { ["id"] = (string)talent["id"], ["rank"] = (int)talent["rank"], ["subTalents"] = new JsonArray() };
                    actions.Add(action);
                }
            }
            var rune = equipped.FirstOrDefault(i => (string)i["slot"] == "knickknack")?["combatAction"];
            if (rune != null) actions.Add(rune.DeepClone());
            foreach (var potion in Potions.Keys)
            {
                actions.Add(Action(potion, Potions[potion] > 0 ? "self" : "enemy", PotionCount(state, potion) > 0));
            }
            actions.Add(Action("run_away", "self"));
            int maxHP = 60 + 5 * ((int?)raider["level"] ?? 1);
            return new JsonObject
            {
                ["combatId"] = $"raider_{raider["tokenId"]}",
                ["type"] = "raider",
                ["name"] = (string)raider["name"],
                ["tokenId"] = (int)raider["tokenId"],
                ["level"] = (int?)raider["level"] ?? 1,
                ["avatar"] = raider["avatar"]?.DeepClone(),
                ["classes"] = new JsonArray((raider["classes"]?.AsArray() ?? new JsonArray()).Select(c => (JsonNode)(string)c["type"]).ToArray()),
                ["equippedItems"] = new JsonArray(equipped.ToArray()),
                ["effects"] = new JsonArray(),
                ["actions"] = actions,
                ["activeStats"] = Stats(maxHP, maxHP, 0),
                ["isNPC"] = false,
            };
        }

        private static JsonObject Action(string type, string target, bool usable = true) => new JsonObject
        {
            ["name"] = type,
            ["type"] = type,
            ["usesPerInstance"] = 0,
            ["rank"] = 1,
            ["targetTypeAndScope"] = new JsonObject { ["type"] = target, ["scope"] = "single" },
            ["interactableUI"] = usable,
        };

        private static JsonObject Stats(int currHP, int maxHP, int shieldHP) => new JsonObject
        {
            ["maxHP"] = maxHP, ["currHP"] = currHP, ["maxShieldHP"] = 20, ["shieldHP"] = shieldHP, ["energyPoints"] = 0, ["maxEnergy"] = 0,
        };

        private static int PotionCount(State state, string potion) =>
            int.TryParse((string)state.Balance["balance"]?[potion.ToUpperInvariant()], out int n) ? n : 0;

        // The raiders still standing act next, in party order starting after the one that just acted (the mobs answer
        // within the same state).
        private static JsonArray Turns(JsonObject data, JsonNode actor = null)
        {
            var party1 = data["party1"].AsArray().ToList();
            int after = actor == null ? -1 : party1.IndexOf(actor);
            var order = party1.Skip(after + 1).Concat(party1.Take(after + 1));
            return new JsonArray(order.Where(p => Hp(p) > 0)
                .Select(p => (JsonNode)new JsonObject { ["participantId"] = (string)p["combatId"], ["timeToAction"] = 0 }).ToArray());
        }

        private static int Hp(JsonNode p) => (int)p["activeStats"]["currHP"];

        /// <summary>One player action (CombatActionTypeAndTargets {type, actorId, targetIds}): applied, the mobs answer.</summary>
        private static JsonObject CombatAction(State state, DungeonInstance instance, JsonNode args)
        {
            var current = instance.Current;
            if ((string)current["eventType"] != "combat")
            {
                return SocketNotOk("NOT_IN_COMBAT");
            }
            var data = current["eventData"].AsObject();
            var party1 = data["party1"].AsArray();
            var party2 = data["party2"].AsArray();
            string type = (string)args?["type"] ?? "";
            var actor = party1.FirstOrDefault(p => (string)p["combatId"] == (string)args?["actorId"]);
            if (actor == null || Hp(actor) <= 0)
            {
                return SocketNotOk("NOT_YOUR_TURN");
            }
            var offered = actor["actions"].AsArray().FirstOrDefault(a => (string)a["type"] == type);
            if (offered == null || (bool?)offered["interactableUI"] == false)
            {
                return SocketNotOk("ACTION_NOT_AVAILABLE");
            }

            var changes = new JsonArray();
            if (type == "run_away")
            {
                // The fight ends here: this event becomes its result (no loot), and so does the next one.
                current["eventType"] = "loot_result";
                data["changes"] = changes;
                data["turns"] = new JsonArray();
                data["loot"] = new JsonArray(Loot(actor, 0, new JsonArray()));
                SetResult(instance, data["loot"]);
                return SocketOk();
            }

            string targetId = (args["targetIds"] as JsonArray)?.Select(t => (string)t).FirstOrDefault(t => !string.IsNullOrEmpty(t));
            bool selfTarget = (string)offered["targetTypeAndScope"]?["type"] == "self";
            var target = selfTarget ? actor : party2.FirstOrDefault(p => (string)p["combatId"] == targetId && Hp(p) > 0);
            if (target == null)
            {
                return SocketNotOk("INVALID_TARGET");
            }

            if (Potions.TryGetValue(type, out int amount))
            {
                var balance = state.Balance["balance"].AsObject();
                int count = PotionCount(state, type);
                if (count <= 0)
                {
                    return SocketNotOk("NO_POTION");
                }
                balance[type.ToUpperInvariant()] = (count - 1).ToString();
                changes.Add(Hit("item", actor, target, amount, 0, type));
                if (count - 1 <= 0) offered["interactableUI"] = false;
            }
            else if (type == "defend")
            {
                var stats = actor["activeStats"];
                int shield = Math.Min(20, (int)stats["shieldHP"] + 10) - (int)stats["shieldHP"];
                changes.Add(Hit("instant", actor, actor, 0, shield, type));
            }
            else
            {
                int damage = type == "attack" ? 12 : type.StartsWith("rune_") ? 8 : 18;
                changes.Add(Hit("instant", actor, target, -damage, 0, type));
            }

            // The mobs' turn: each one standing bites the first raider standing; the shield takes it first.
            foreach (var mob in party2.Where(m => Hp(m) > 0))
            {
                var victim = party1.FirstOrDefault(p => Hp(p) > 0);
                if (victim == null) break;
                int shield = Math.Min((int)victim["activeStats"]["shieldHP"], 7);
                changes.Add(Hit("instant", mob, victim, -(7 - shield), -shield, "attack"));
            }

            data["changes"] = changes;
            data["turns"] = Turns(data, actor);
            if (data["totalPoints"] != null)
            {
                data["totalPoints"] = (int)data["totalPoints"] + changes.Where(c => (string)c["actorId"] == (string)actor["combatId"]
                    && (string)c["targetId"] != (string)actor["combatId"]).Sum(c => -(int)c["currHP"]);
            }
            if (party2.All(m => Hp(m) <= 0))
            {
                // Won: the reward of the event (seed) goes to each raider, into its inventory and xp.
                var reward = current["reward"];
                int xp = (int?)reward?["experience"] ?? 0;
                var loot = new JsonArray();
                foreach (var raider in party1)
                {
                    var items = reward?["items"]?.DeepClone().AsArray() ?? new JsonArray();
                    var stateRaider = state.Raiders.Select(n => n.AsObject()).First(r => (int)r["tokenId"] == (int)raider["tokenId"]);
                    foreach (var item in items) stateRaider["inventory"].AsArray().Add(new JsonObject { ["equipped"] = false, ["item"] = item.DeepClone() });
                    stateRaider["xp"] = ((int?)stateRaider["xp"] ?? 0) + xp;
                    loot.Add(Loot(raider, xp, items));
                }
                SetResult(instance, loot);
            }
            else if (party1.All(p => Hp(p) <= 0))
            {
                SetResult(instance, new JsonArray(party1.Select(p => (JsonNode)Loot(p, 0, new JsonArray())).ToArray()));
            }
            return SocketOk();
        }

        // A change (ChangeView) of the target's hit points and shield by deltas, also applied to its activeStats.
        private static JsonObject Hit(string changeType, JsonNode actor, JsonNode target, int hp, int shield, string actionType)
        {
            var stats = target["activeStats"].AsObject();
            int maxHP = (int)stats["maxHP"];
            int newHP = Math.Clamp((int)stats["currHP"] + hp, 0, maxHP);
            hp = newHP - (int)stats["currHP"];
            stats["currHP"] = newHP;
            stats["shieldHP"] = (int)stats["shieldHP"] + shield;
            return new JsonObject
            {
                ["type"] = changeType,
                ["actorId"] = (string)actor["combatId"],
                ["targetId"] = (string)target["combatId"],
                ["isHit"] = true,
                ["isParry"] = false,
                ["isCrit"] = false,
                ["currHP"] = hp,
                ["shieldHP"] = shield,
                ["actionType"] = actionType,
                ["change"] = "update",
            };
        }

        // RaiderLootResult.
        private static JsonObject Loot(JsonNode raider, int xp, JsonArray items) => new JsonObject
        {
            ["tokenId"] = (int)raider["tokenId"],
            ["raiderName"] = (string)raider["name"],
            ["experience"] = xp,
            ["items"] = items,
        };

        // The loot_result event after the current one shows this result (endless: also the floor reached, the points,
        // and the mob that ended the run or was last fought, with its hit points).
        private static void SetResult(DungeonInstance instance, JsonNode loot)
        {
            var next = instance.Events.Skip(instance.Index + 1).FirstOrDefault(e => (string)e["eventType"] == "loot_result");
            if (next == null) return;
            next["eventData"]["loot"] = loot.DeepClone();
            var data = instance.Current["eventData"].AsObject();
            if (data["floor"] != null)
            {
                // A run away shows the current event as the result too.
                var mob = data["party2"].AsArray().FirstOrDefault(m => Hp(m) > 0) ?? data["party2"].AsArray().Last();
                foreach (var result in new[] { next["eventData"].AsObject(), data })
                {
                    result["floor"] = (int)data["floor"];
                    result["totalPoints"] = (int)data["totalPoints"];
                    result["mobName"] = (string)mob["name"];
                    result["mobCurrHP"] = Hp(mob);
                    result["mobMaxHP"] = (int)mob["activeStats"]["maxHP"];
                }
            }
        }
    }
}
