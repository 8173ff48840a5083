// Stand-in for the game's server: the socket hub (the client's BestHTTP SocketIO3 stand-in connects here).
//
// Transport (ours, not Socket.IO's wire format): one WebSocket at <server>/socket.io/?<query>, the query holding the
// client's AdditionalQueryParams (secret, playerSecret, code, secrets). One JSON object per text message. The same shape
// is written at the top of stubs/Plugins/BestHTTP/BestHTTP.SocketIO3/SocketManager.cs.
//   client -> server  {"type":"event","name":"<event>","args":[...],"id":<n>}   id only when the client expects an ack
//   server -> client  {"type":"connect","sid":"<id>"}                          sent first, on every connection
//                     {"type":"event","name":"<event>","args":[...]}           a server event, e.g. "server:ready"
//                     {"type":"ack","id":<n>,"args":[<payload>]}               the answer to emit <n>
//                     {"type":"error","message":"<text>"}
// Areas add what they answer: Sockets.OnConnect(...) runs for each new connection (e.g. emit "server:ready" when the
// secret is theirs), Sockets.On(name, handler) answers an event: the handler's result is the ack payload, or null when
// the event is not its own (e.g. another area's instance), and then the next handler of that event is asked.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One connected client.</summary>
    public sealed class SocketClient
    {
        private readonly WebSocket _webSocket;
        private readonly SemaphoreSlim _sendGate = new SemaphoreSlim(1, 1);

        internal SocketClient(WebSocket webSocket, IQueryCollection query)
        {
            _webSocket = webSocket;
            Query = query;
        }

        public string Sid { get; } = State.NewToken();
        public IQueryCollection Query { get; }

        /// <summary>What areas keep per connection (e.g. the dungeon instance it belongs to).</summary>
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();

        public string QueryValue(string key) => Query.TryGetValue(key, out var v) ? v.ToString() : null;

        public Task Emit(string name, params JsonNode[] args) =>
            Send(new JsonObject { ["type"] = "event", ["name"] = name, ["args"] = new JsonArray(args.Select(a => a?.DeepClone()).ToArray()) });

        public Task SendError(string message) => Send(new JsonObject { ["type"] = "error", ["message"] = message });

        internal async Task Send(JsonObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
            await _sendGate.WaitAsync();
            try
            {
                if (_webSocket.State == WebSocketState.Open)
                {
                    await _webSocket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            finally
            {
                _sendGate.Release();
            }
        }
    }

    public static class Sockets
    {
        private static readonly Dictionary<string, List<Func<SocketClient, JsonArray, JsonNode>>> Handlers =
            new Dictionary<string, List<Func<SocketClient, JsonArray, JsonNode>>>();
        private static readonly List<Func<SocketClient, Task>> ConnectHandlers = new List<Func<SocketClient, Task>>();
        private static bool _mapped;

        /// <summary>Answers an event; the result is the ack payload (sent when the client asked for an ack), null: not mine.</summary>
        public static void On(string eventName, Func<SocketClient, JsonArray, JsonNode> handler)
        {
            if (!Handlers.TryGetValue(eventName, out var list)) Handlers[eventName] = list = new List<Func<SocketClient, JsonArray, JsonNode>>();
            list.Add(handler);
        }

        /// <summary>Runs for each new connection, after the connect message.</summary>
        public static void OnConnect(Func<SocketClient, Task> handler) => ConnectHandlers.Add(handler);

        /// <summary>Maps the WebSocket endpoint; needs app.UseWebSockets() before it. Mapping twice does nothing.</summary>
        public static void Map(WebApplication app)
        {
            if (_mapped) return;
            _mapped = true;
            app.Map("/socket.io", async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                using WebSocket webSocket = await context.WebSockets.AcceptWebSocketAsync();
                var client = new SocketClient(webSocket, context.Request.Query);
                app.Logger.LogInformation("socket {Sid} connected {Query}", client.Sid, context.Request.QueryString);
                await client.Send(new JsonObject { ["type"] = "connect", ["sid"] = client.Sid });
                foreach (var handler in ConnectHandlers)
                {
                    await handler(client);
                }
                await Receive(app, webSocket, client);
                app.Logger.LogInformation("socket {Sid} closed", client.Sid);
            });
        }

        private static async Task Receive(WebApplication app, WebSocket webSocket, SocketClient client)
        {
            var buffer = new byte[16 * 1024];
            var text = new StringBuilder();
            try
            {
                while (webSocket.State == WebSocketState.Open)
                {
                    var result = await webSocket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (!result.EndOfMessage) continue;
                    var message = JsonNode.Parse(text.ToString()) as JsonObject;
                    text.Clear();
                    await Handle(app, client, message);
                }
            }
            catch (WebSocketException)
            {
                // The client went away.
            }
        }

        private static async Task Handle(WebApplication app, SocketClient client, JsonObject message)
        {
            if ((string)message?["type"] != "event") return;
            var name = (string)message["name"];
            var args = message["args"] as JsonArray ?? new JsonArray();
            var id = message["id"];
            app.Logger.LogInformation("socket {Sid} <- {Name} {Args}", client.Sid, name, args.ToJsonString());
            JsonNode answer = null;
            foreach (var handler in Handlers.GetValueOrDefault(name) ?? new List<Func<SocketClient, JsonArray, JsonNode>>())
            {
                answer = handler(client, args);
                if (answer != null) break;
            }
            answer ??= new JsonObject { ["status"] = "error", ["data"] = new JsonArray("UNKNOWN_EVENT") };
            if (id != null)
            {
                await client.Send(new JsonObject { ["type"] = "ack", ["id"] = id.DeepClone(), ["args"] = new JsonArray(answer?.DeepClone()) });
            }
        }
    }
}
