// Stand-in for BestHTTP (BestHTTP.SocketIO3): SocketManager and SocketOptions, only what the game calls.
using System;
using PlatformSupport.Collections.ObjectModel;

namespace BestHTTP.SocketIO3
{
    public sealed class SocketOptions
    {
        public TimeSpan Timeout { get; set; }
        public ObservableDictionary<string, string> AdditionalQueryParams { get; set; }
    }

    /// <summary>One connection to a Socket.IO server and its root socket ("/").</summary>
    public sealed class SocketManager
    {
        private readonly Uri _uri;
        private readonly SocketOptions _options;

        public SocketManager(Uri uri, SocketOptions options)
        {
            _uri = uri;
            _options = options;
            Socket = new Socket(this);
            // transport: [dungeon] issue — the connection opens here (upstream connects on construction).
        }

        public Socket Socket { get; }

        public void Close()
        {
            // transport: [dungeon] issue — closes the connection.
        }
    }
}
