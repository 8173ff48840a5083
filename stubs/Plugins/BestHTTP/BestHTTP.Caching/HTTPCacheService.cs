// Stand-in for BestHTTP (BestHTTP.Caching): the response cache, in memory, keyed by URI; only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BestHTTP.Caching
{
    public sealed class HTTPCacheMaintananceParams
    {
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            DeleteOlder = deleteOlder;
            MaxCacheSize = maxCacheSize;
        }

        public TimeSpan DeleteOlder { get; }
        public ulong MaxCacheSize { get; }
    }

    /// <summary>
    /// Entries live only in memory here, keyed by URI and holding just the body, while BestHTTP
    /// keeps its cache in files on disk.
    /// </summary>
    public static class HTTPCacheService
    {
        private sealed class Entry
        {
            public byte[] Data;
            public DateTime Stored;
            public DateTime LastAccess;
        }

        private static readonly object Gate = new object();
        private static readonly Dictionary<Uri, Entry> Entries = new Dictionary<Uri, Entry>();
        private static HTTPCacheMaintananceParams _limits;

        /// <summary>Drops entries older than DeleteOlder, then the least recently used until the cache fits
        /// MaxCacheSize. The limits are kept and applied again on each store.</summary>
        public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam)
        {
            // Maintenance runs at once under the lock on the caller's thread, where BestHTTP
            // starts it in the background.
            lock (Gate)
            {
                _limits = maintananceParam;
                Maintain();
            }
        }

        public static void DeleteEntity(Uri uri)
        {
            lock (Gate) Entries.Remove(uri);
        }

        internal static bool TryGet(Uri uri, out byte[] data)
        {
            lock (Gate)
            {
                data = null;
                if (!Entries.TryGetValue(uri, out Entry entry)) return false;
                entry.LastAccess = DateTime.UtcNow;
                data = entry.Data;
                return true;
            }
        }

        internal static void Store(Uri uri, byte[] data)
        {
            lock (Gate)
            {
                DateTime now = DateTime.UtcNow;
                Entries[uri] = new Entry { Data = data, Stored = now, LastAccess = now };
                Maintain();
            }
        }

        private static void Maintain()
        {
            if (_limits == null) return;
            DateTime oldest = DateTime.UtcNow - _limits.DeleteOlder;
            foreach (var pair in Entries.Where(p => p.Value.Stored < oldest).ToList()) Entries.Remove(pair.Key);

            ulong size = 0;
            foreach (Entry entry in Entries.Values) size += (ulong)entry.Data.Length;
            foreach (var pair in Entries.OrderBy(p => p.Value.LastAccess).ToList())
            {
                if (size <= _limits.MaxCacheSize) break;
                size -= (ulong)pair.Value.Data.Length;
                Entries.Remove(pair.Key);
            }
        }
    }
}
