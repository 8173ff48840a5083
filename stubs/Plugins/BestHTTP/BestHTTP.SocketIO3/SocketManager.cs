// Stand-in for BestHTTP (BestHTTP.SocketIO3): SocketManager and SocketOptions, only what the game calls.
//
// Transport (ours, not Socket.IO's wire format): one WebSocket to <uri>/socket.io/?<AdditionalQueryParams>, one JSON
// object per text message. The same shape is written at the top of stubs/GameServer/Sockets.cs.
//   client -> server  {"type":"event","name":"<event>","args":[...],"id":<n>}   id only when an ack is expected
//   server -> client  {"type":"connect","sid":"<id>"}                          the socket is connected (Connect event)
//                     {"type":"event","name":"<event>","args":[...]}           a server event, e.g. "server:ready"
//                     {"type":"ack","id":<n>,"args":[...]}                     answer to emit <n>; args[0] is the ack payload
//                     {"type":"error","message":"<text>"}                      the Error event
// The connection closing (either side) raises Disconnect. A connection that cannot be opened raises Error.
// Everything received is handed to the player loop (PlayerLoop.Post): handlers never run on the network thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PlatformSupport.Collections.ObjectModel;
using UnityEngine;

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
        private readonly ClientWebSocket _webSocket = new ClientWebSocket();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly object _sendGate = new object();
        private readonly Task<bool> _connected;
        private Task _sendTail;
        private volatile bool _closed;

        public SocketManager(Uri uri, SocketOptions options)
        {
            _uri = uri;
            _options = options ?? new SocketOptions();
            Socket = new Socket(this);
            // As upstream, the connection opens on construction; emits made before it is open wait for it.
            _connected = Task.Run(ConnectAndReceive);
            _sendTail = _connected;
        }

        public Socket Socket { get; }

        public void Close()
        {
            if (_closed) return;
            _closed = true;
            Task.Run(async () =>
            {
                try
                {
                    if (await _connected.ConfigureAwait(false) && _webSocket.State == WebSocketState.Open)
                    {
                        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
                        await _webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", timeout.Token).ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                    // Closing a connection that is already gone.
                }
                _cancel.Cancel();
            });
        }

        internal Uri ConnectUri()
        {
            var query = string.Join("&", (_options.AdditionalQueryParams ?? new ObservableDictionary<string, string>())
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            var builder = new UriBuilder(_uri)
            {
                Scheme = _uri.Scheme == "https" ? "wss" : "ws",
                Path = _uri.AbsolutePath.TrimEnd('/') + "/socket.io/",
                Query = query,
            };
            return builder.Uri;
        }

        /// <summary>Sends one message once the connection is open, after the messages sent before it.</summary>
        internal void Send(JObject message)
        {
            if (_closed) return;
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None));
            lock (_sendGate)
            {
                _sendTail = _sendTail.ContinueWith(async previous =>
                {
                    if (!await _connected.ConfigureAwait(false) || _closed) return;
                    try
                    {
                        await _webSocket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, _cancel.Token)
                            .ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Post(() => Socket.RaiseError(e.Message));
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
            }
        }

        private async Task<bool> ConnectAndReceive()
        {
            try
            {
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(_cancel.Token);
                if (_options.Timeout > TimeSpan.Zero) timeout.CancelAfter(_options.Timeout);
                await _webSocket.ConnectAsync(ConnectUri(), timeout.Token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Post(() => Socket.RaiseError(e.Message));
                return false;
            }
            _ = Task.Run(Receive);
            return true;
        }

        private async Task Receive()
        {
            var buffer = new byte[16 * 1024];
            var text = new StringBuilder();
            try
            {
                while (_webSocket.State == WebSocketState.Open)
                {
                    var result = await _webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (!result.EndOfMessage) continue;
                    JObject message = JObject.Parse(text.ToString());
                    text.Clear();
                    Post(() => Socket.Receive(message));
                }
            }
            catch (Exception)
            {
                // The connection broke or was closed by Close.
            }
            Post(Socket.RaiseDisconnect);
        }

        // Runs the work on the player loop, unless the manager was closed meanwhile.
        private void Post(Action work)
        {
            PlayerLoop.Post(() =>
            {
                if (!_closed) work();
            });
        }
    }
}
