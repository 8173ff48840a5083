/*
 * Builds every server URL the client calls from one base address, read from the environment once
 * when the class is first used. ReadServer runs first because C# static field initializers run in
 * text order, and each endpoint then appends its path to Server. The asset folder prefixes are
 * relative and not joined to Server here. The values are computed once, so changing the
 * environment variable afterwards has no effect.
 */
using System;

namespace TelriVik.GameConstants
{
    /// <summary>
    /// Every server address the game uses, built once from the TELRIVIK_SERVER setting (default
    /// http://127.0.0.1:5080/). They come from the environment, so they are static readonly, not
    /// const. Set TELRIVIK_SERVER before this class is first touched.
    /// </summary>
    public static class AssetsConstants
    {
        /// <summary>
        /// Must stay the first static field. An endpoint declared above it would be joined to a
        /// still-null Server and lose the base, e.g. becoming just "api/raiders".
        /// </summary>
        private static readonly string Server = ReadServer();

        // Assets. AssetBucket is a full URL; the prefixes below are paths under it, because
        // PlayerData.SendDownloadRequest puts AssetBucket in front of every texture path.
        public static readonly string AssetBucket = Server + "assets/";
        /// <summary>
        /// Joined after AssetBucket, so each prefix has no leading slash and ends in one, e.g.
        /// AssetBucket + "abilities/" + file name.
        /// </summary>
        public static readonly string Abilities = "abilities/";
        public static readonly string Background = "backgrounds/";
        public static readonly string Battle = "battle/";
        public static readonly string Body = "body/";
        public static readonly string Currencies = "currencies/";
        public static readonly string Dress = "dress/";
        public static readonly string Face = "face/";
        public static readonly string Hair = "hair/";
        public static readonly string Helmet = "helmet/";
        public static readonly string Icon = "icons/";
        public static readonly string MobAttacks = "mob_attacks/";
        public static readonly string StashAssets = "stash/";
        public static readonly string Weapon = "weapon/";

        // Hosts. PlayHost is followed by "api/raider/{id}/specialize"; DungeonHost is the Socket.IO
        // base address.
        public static readonly string PlayHost = Server;
        /// <summary>
        /// Both hosts are the bare server root, which ends in a slash, so callers append paths that
        /// start without one.
        /// </summary>
        public static readonly string DungeonHost = Server;
        public static readonly string BalancePurchasePage = Server + "balance/purchase";

        // Account and raiders.
        public static readonly string AuthEndpoint = Server + "api/auth/login";
        /// <summary>
        /// Every endpoint path starts without a slash because ReadServer guarantees Server ends in
        /// one, so the base "srv/" gives "srv/api/raiders".
        /// </summary>
        public static readonly string RaidersEndpoint = Server + "api/raiders";
        public static readonly string GuildRaidersEndpoint = Server + "api/guild/raiders";
        public static readonly string GetFavoriteEndpoint = Server + "api/favorites";
        public static readonly string SetFavoriteEndpoint = Server + "api/favorites/toggle";
        // Followed by "<id>&inventory=true".
        public static readonly string RaiderEndpoint = Server + "api/raider?id=";
        // Followed by "<tokenId>".
        public static readonly string RaiderUpdateEndpoint = Server + "api/raider/update/";
        public static readonly string UseScrollEndpoint = Server + "api/raider/scroll";
        public static readonly string LeaderboardDataEndpoint = Server + "api/leaderboard";
        /// <summary>
        /// Ends with '?', so the caller appends its "key=value" query directly and no separator is
        /// added here.
        /// </summary>
        public static readonly string ReputationEndpoint = Server + "api/reputation?";

        // Stash and balance.
        public static readonly string StashEndpoint = Server + "api/stash";
        public static readonly string StashPurchaseEndpoint = Server + "api/stash/purchase";
        public static readonly string BalanceEndpoint = Server + "api/balance";

        // Dungeons and raids. The endpoints ending in '?' get their query appended directly.
        public static readonly string DungeonsEndpoint = Server + "api/dungeons";
        public static readonly string DungeonsLootEndpoint = Server + "api/dungeons/loot";
        public static readonly string MultiRaiderDungeonsEndpoint = Server + "api/dungeons/multi";
        public static readonly string MultiRaiderDungeonsLootEndpoint =
            Server + "api/dungeons/multi/loot";
        /// <summary>
        /// Raid takes its query straight after the '?', while MultiRaid below has no '?' and gets
        /// no query appended this way.
        /// </summary>
        public static readonly string Raid = Server + "api/raid?";
        public static readonly string MultiRaid = Server + "api/raid/multi";
        public static readonly string AbortReconnectEndpoint = Server + "api/raid/abort?";
        public static readonly string AutoRunForecastEndpoint = Server + "api/autorun/forecast?";
        public static readonly string AutoRunEndpoint = Server + "api/autorun?";

        // Duels.
        public static readonly string CreateMatch = Server + "api/duel/create?";
        public static readonly string JoinMatch = Server + "api/duel/join?";
        public static readonly string RankedMatch = Server + "api/duel/ranked?";
        public static readonly string UnrankedMatch = Server + "api/duel/unranked?";

        // Forge. ForgeItemListEndpoint is followed by "<raiderId>".
        public static readonly string ForgeItemListEndpoint = Server + "api/forge/items/";
        /// <summary>
        /// Ends with '?' like the raid endpoints, unlike ForgeItemListEndpoint above, which takes a
        /// path segment.
        /// </summary>
        public static readonly string ForgeItemOddsEndpoint = Server + "api/forge/odds?";
        public static readonly string ForgeEndpoint = Server + "api/forge";
        public static readonly string MassForgeEndpoint = Server + "api/forge/mass";

        // Laz.
        public static readonly string PriceItemEndpoint = Server + "api/laz/price?";
        public static readonly string SellItemEndpoint = Server + "api/laz/sell";

        // Trades.
        public static readonly string GetTradeInfoEndpoint = Server + "api/trades/info";
        public static readonly string ListTradesEndpoint = Server + "api/trades";
        public static readonly string CreateTradeEndpoint = Server + "api/trades/create";
        public static readonly string UpdateTradesEndpoint = Server + "api/trades/update";

        // Gems. FuseGemsEndpoint and SocketGemEndpoint get "?raider_id=…" appended.
        public static readonly string GemCountInfoEndpoint = Server + "api/gems/count";
        public static readonly string RevealGemEndpoint = Server + "api/gems/reveal";
        public static readonly string FuseGemsEndpoint = Server + "api/gems/fuse";
        public static readonly string SocketingInfoEndpoint = Server + "api/gems/socketing-info";
        public static readonly string SocketGemEndpoint = Server + "api/gems/socket";
        public static readonly string UnsocketGemEndpoint = Server + "api/gems/unsocket";

        /// <summary>
        /// Falls back to the built-in default when the variable is unset, empty or only whitespace;
        /// otherwise it trims the value and makes sure it ends in a slash.
        /// </summary>
        private static string ReadServer()
        {
            var server = Environment.GetEnvironmentVariable("TELRIVIK_SERVER");
            // The whitespace check comes before trimming, so a value of only spaces uses the
            // default instead of becoming "/".
            if (string.IsNullOrWhiteSpace(server))
            {
                server = "http://127.0.0.1:5080/";
            }

            // Trimming first keeps a trailing space or newline from hiding the slash: "srv/ "
            // would otherwise end up as "srv/ /".
            server = server.Trim();
            // Adds a slash only when one is missing, so "srv" becomes "srv/" and a value already
            // ending in "//" is kept unchanged.
            return server.EndsWith("/") ? server : server + "/";
        }
    }
}
