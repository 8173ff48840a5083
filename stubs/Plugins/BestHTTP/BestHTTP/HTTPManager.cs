// Stand-in for BestHTTP (BestHTTP): HTTPManager, only what the game calls.
using System.Net.Http;
using BestHTTP.Logger;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static HttpClient _client;

        public static HttpLogger Logger { get; } = new HttpLogger();

        // The one client every request goes through.
        internal static HttpClient Client
        {
            get
            {
                Setup();
                return _client;
            }
        }

        public static void Setup()
        {
            _client ??= new HttpClient();
        }
    }
}
