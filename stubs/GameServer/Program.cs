// Stand-in for the game's server: the HTTP endpoints the client calls (paths as in the client's AssetsConstants,
// methods as BackendService sends them), answered from the in-memory State, plus blank art for assets/... paths.
// Listens at TELRIVIK_SERVER (default http://127.0.0.1:5080/). Start: dotnet run --project stubs/GameServer
using System.Text.Json.Nodes;
using GameServer;
using static GameServer.Http;

var server = new Uri(ReadServerAddress());
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls($"{server.Scheme}://{server.Host}:{server.Port}");
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information); // "Now listening on: ..."
var app = builder.Build();
if (server.AbsolutePath != "/")
{
    app.UsePathBase(server.AbsolutePath.TrimEnd('/'));
}

var state = State.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var blankPng = Placeholders.BlankPng(256, 256);
var silentWav = Placeholders.SilentWav();

// api/ paths the client calls without a Bearer token (areas add theirs). Everything else under api/ needs one, or gets 401.
var openPaths = Endpoints.OpenPaths;
openPaths.Add("/api/auth/login");

app.Use(async (context, next) =>
{
    var path = context.Request.Path.Value ?? "";
    if (path.StartsWith("/api/") && !openPaths.Contains(path))
    {
        var header = context.Request.Headers.Authorization.ToString();
        var token = header.StartsWith("Bearer ") ? header.Substring("Bearer ".Length).Trim() : null;
        bool ok;
        lock (state.Gate)
        {
            ok = state.IsSession(token);
        }
        if (!ok)
        {
            await Error(401, "UNAUTHENTICATED").ExecuteAsync(context);
            app.Logger.LogInformation("{Method} {Path} -> 401", context.Request.Method, path);
            return;
        }
    }
    await next();
    app.Logger.LogInformation("{Method} {Path}{Query} -> {Status}", context.Request.Method, path,
        context.Request.QueryString, context.Response.StatusCode);
});

// Auth. Body: UserCredentials {email, password, returnSecureToken}; answer: UserToken. A wrong email or password
// is a 400 with an error body (the client only looks at the failure).
app.MapPost("/api/auth/login", async (HttpRequest request) =>
{
    var body = await ReadJson(request);
    var email = (string)body?["email"];
    var password = (string)body?["password"];
    if (email == null || password == null)
    {
        return Error(400, "INVALID_REQUEST");
    }
    lock (state.Gate)
    {
        var token = state.Login(email, password, out var error);
        if (token == null)
        {
            return Error(400, error);
        }
        return Json(new JsonObject
        {
            ["kind"] = "identitytoolkit#VerifyPasswordResponse",
            ["localId"] = (string)state.Account["localId"],
            ["email"] = (string)state.Account["email"],
            ["displayName"] = (string)state.Account["displayName"],
            ["idToken"] = token,
            ["registered"] = true,
            ["refreshToken"] = State.NewToken(),
            ["expiresIn"] = 3600,
        });
    }
});

// Raiders: the account's roster as Root {raiders, spawning}; one raider by tokenId (own, guild or another
// player's) as RaiderData. The client always asks with inventory=true; raiders always carry their inventory here.
app.MapGet("/api/raiders", () =>
{
    lock (state.Gate)
    {
        return Json(new JsonObject { ["raiders"] = state.Raiders.DeepClone(), ["spawning"] = 0 });
    }
});

app.MapGet("/api/raider", (string id) =>
{
    if (!int.TryParse(id, out var tokenId))
    {
        return Error(400, "INVALID_ID");
    }
    lock (state.Gate)
    {
        // Not found: 404 with an empty body. The client parses the body even on failure (LoadRaiderData<T>), and
        // JsonUtility gives null only for an empty text, which is what its "not found" check looks for.
        var raider = state.FindRaider(tokenId);
        return raider == null ? Results.NotFound() : Json(raider);
    }
});

// Favourites: a JSON array of tokenId strings; toggle takes {"tokenId": n} and answers the new list.
app.MapGet("/api/favorites", () =>
{
    lock (state.Gate)
    {
        return Json(new JsonArray(state.Favorites.Select(f => (JsonNode)f).ToArray()));
    }
});

app.MapPost("/api/favorites/toggle", async (HttpRequest request) =>
{
    var body = await ReadJson(request);
    if (body?["tokenId"] is not JsonValue value || !value.TryGetValue(out int tokenId))
    {
        return Error(400, "INVALID_REQUEST");
    }
    lock (state.Gate)
    {
        if (state.FindRaider(tokenId) == null)
        {
            return Error(404, "RAIDER_NOT_FOUND");
        }
        var key = tokenId.ToString();
        if (!state.Favorites.Remove(key))
        {
            state.Favorites.Add(key);
        }
        return Json(new JsonArray(state.Favorites.Select(f => (JsonNode)f).ToArray()));
    }
});

// Guild: GuildRoot {raiders[GuildRaiderData], spawning}. An account without a guild gets 404, which the client's
// player-guild download takes as "no guild" (its callback gets null).
app.MapGet("/api/guild/raiders", () =>
{
    lock (state.Gate)
    {
        return state.Guild == null ? Error(404, "NO_GUILD") : Json(state.Guild);
    }
});

// Dungeons: DynamicDungeonPayload {dungeons}; loot lists: {instanceType: [Item]}. Solo and party (multi).
app.MapGet("/api/dungeons", () => Locked(() => new JsonObject { ["dungeons"] = state.Dungeons.DeepClone() }));
app.MapGet("/api/dungeons/multi", () => Locked(() => new JsonObject { ["dungeons"] = state.MultiDungeons.DeepClone() }));
app.MapGet("/api/dungeons/loot", () => Locked(() => state.DungeonLoot));
app.MapGet("/api/dungeons/multi/loot", () => Locked(() => state.MultiDungeonLoot));

// Stash {items, products, boundProducts} and Balance {deposited, balance}.
app.MapGet("/api/stash", () => Locked(() => state.Stash));
app.MapGet("/api/balance", () => Locked(() => state.Balance));

// Trades: [Trade], those whose proposer or recipient is one of the account's raiders.
app.MapGet("/api/trades", () => Locked(() => new JsonArray(state.Trades
    .Where(t => state.IsAccountRaider((int)t["proposer_token_id"]) || state.IsAccountRaider((int)t["recipient_token_id"]))
    .Select(t => t.DeepClone()).ToArray())));

// Missing art: any assets/... path is one blank 256x256 PNG; audio paths a short silent WAV. No token needed.
app.MapGet("/assets/{**path}", (string path) =>
{
    var extension = Path.GetExtension(path ?? "").ToLowerInvariant();
    return extension is ".wav" or ".mp3" or ".ogg"
        ? Results.Bytes(silentWav, "audio/wav")
        : Results.Bytes(blankPng, "image/png");
});

// The endpoints of each area of the game, one file each (Endpoints.*.cs).
Endpoints.MapAreas(app, state);

app.Run();

IResult Locked(Func<JsonNode> read)
{
    lock (state.Gate)
    {
        return Json(read());
    }
}

static string ReadServerAddress()
{
    var server = Environment.GetEnvironmentVariable("TELRIVIK_SERVER");
    return string.IsNullOrWhiteSpace(server) ? "http://127.0.0.1:5080/" : server.Trim();
}

