// Stand-in for the game's server: its in-memory state, loaded from seed.json (one account and what it owns).
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    // The JSON trees are kept in the shapes the client reads (RaiderData, Item, Stash, Balance, Trade, ...), so the
    // endpoints serve them as they are. Every handler takes Gate while it reads or changes them.
    public sealed class State
    {
        public readonly object Gate = new object();

        public JsonObject Account;       // email, password, localId, displayName
        public JsonArray Raiders;        // the account's raiders (RaiderData)
        public JsonArray OtherRaiders;   // other players' raiders, e.g. the other side of a trade
        public JsonObject Guild;         // GuildRoot { raiders[GuildRaiderData with username], spawning }, or null: no guild
        public List<string> Favorites;   // tokenIds as strings
        public JsonArray Dungeons;       // DynamicDungeonData
        public JsonArray MultiDungeons;
        public JsonObject DungeonLoot;   // { instanceType: [Item] }
        public JsonObject MultiDungeonLoot;
        public JsonObject Stash;         // { items, products, boundProducts }
        public JsonObject Balance;       // { deposited, balance }
        public JsonArray Trades;         // Trade
        public JsonObject Seed;          // the whole seed document: each area reads its own top-level section

        private readonly HashSet<string> _tokens = new HashSet<string>();

        // Strings like "now+72h" / "now-6h" in the seed become ISO-8601 UTC dates at start-up, so that pending
        // trades stay unexpired whenever the server runs.
        private static readonly Regex RelativeDate = new Regex(@"^now([+-]\d+)h$");

        public static State Load(string path)
        {
            var seed = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            ResolveDates(seed);
            return new State
            {
                Account = seed["account"].AsObject(),
                Raiders = seed["raiders"].AsArray(),
                OtherRaiders = seed["otherRaiders"]?.AsArray() ?? new JsonArray(),
                Guild = seed["guild"] as JsonObject,
                Favorites = seed["favorites"].AsArray().Select(n => n.ToString()).ToList(),
                Dungeons = seed["dungeons"].AsArray(),
                MultiDungeons = seed["multiDungeons"].AsArray(),
                DungeonLoot = seed["dungeonLoot"].AsObject(),
                MultiDungeonLoot = seed["multiDungeonLoot"].AsObject(),
                Stash = seed["stash"].AsObject(),
                Balance = seed["balance"].AsObject(),
                Trades = seed["trades"].AsArray(),
                Seed = seed,
            };
        }

        // Returns a new session token, or null when the email or password is wrong.
        public string Login(string email, string password, out string error)
        {
            error = null;
            if (!string.Equals(email, (string)Account["email"], StringComparison.OrdinalIgnoreCase))
            {
                error = "EMAIL_NOT_FOUND";
                return null;
            }
            if (password != (string)Account["password"])
            {
                error = "INVALID_PASSWORD";
                return null;
            }
            var token = NewToken();
            _tokens.Add(token);
            return token;
        }

        public bool IsSession(string token) => token != null && _tokens.Contains(token);

        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        public IEnumerable<JsonObject> GuildRaiders =>
            (Guild?["raiders"] as JsonArray)?.Select(n => n.AsObject()) ?? Enumerable.Empty<JsonObject>();

        public bool IsAccountRaider(int tokenId) => Raiders.Any(r => (int)r["tokenId"] == tokenId);

        // Any raider the server knows: the account's, its guild's, other players'.
        public JsonObject FindRaider(int tokenId)
        {
            return Raiders.Select(n => n.AsObject())
                .Concat(GuildRaiders)
                .Concat(OtherRaiders.Select(n => n.AsObject()))
                .FirstOrDefault(r => (int)r["tokenId"] == tokenId);
        }

        private static void ResolveDates(JsonNode node)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (var key in obj.Select(p => p.Key).ToList())
                    {
                        if (obj[key] is JsonValue v && v.TryGetValue(out string s) && RelativeDate.IsMatch(s))
                        {
                            var hours = int.Parse(RelativeDate.Match(s).Groups[1].Value);
                            obj[key] = DateTime.UtcNow.AddHours(hours).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                        }
                        else
                        {
                            ResolveDates(obj[key]);
                        }
                    }
                    break;
                case JsonArray arr:
                    foreach (var item in arr)
                    {
                        ResolveDates(item);
                    }
                    break;
            }
        }
    }
}
