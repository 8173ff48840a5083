// Stand-in for BestHTTP (BestHTTP.SocketIO3): Socket and its acknowledged emit, only what the game calls.
// The messages it sends and reads are described at the top of SocketManager.cs. Everything here runs on the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using BestHTTP.SocketIO3.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BestHTTP.SocketIO3
{
    public sealed class Socket
    {
        private sealed class Subscription
        {
            public object Event;       // an event name, or a SocketIOEventTypes
            public Delegate Callback;  // Action, or Action<T> taking the event's payload
            public bool Once;
        }

        // Payloads fill the DTOs' readonly public fields too, as the game's DTOs are written for.
        private sealed class ReadonlyFieldsResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo field && field.IsInitOnly && field.IsPublic) property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializer Reader = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new ReadonlyFieldsResolver(),
        });

        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly Dictionary<int, (Delegate callback, Type type)> _pendingAcks = new Dictionary<int, (Delegate, Type)>();
        private int _nextAckId;
        private bool _disconnected;

        internal Socket(SocketManager manager)
        {
            Manager = manager;
        }

        internal SocketManager Manager { get; }

        public void On(string eventName, Action callback) => Subscribe(eventName, callback, false);
        public void Once(string eventName, Action callback) => Subscribe(eventName, callback, true);
        public void On(SocketIOEventTypes type, Action callback) => Subscribe(type, callback, false);
        public void On<T>(SocketIOEventTypes type, Action<T> callback) => Subscribe(type, callback, false);

        /// <summary>Removes every handler.</summary>
        public void Off() => _subscriptions.Clear();

        /// <summary>Leaves the server: raises Disconnect and closes the connection.</summary>
        public void Disconnect()
        {
            RaiseDisconnect();
            Manager.Close();
        }

        public void Emit(string eventName, params object[] args) => Send(eventName, args, null, null);

        /// <summary>The next Emit through the returned builder calls <paramref name="callback"/> with the server's ack.</summary>
        public AckEmitter ExpectAcknowledgement<T>(Action<T> callback) => new AckEmitter(this, callback, typeof(T));

        internal void Send(string eventName, object[] args, Delegate ack, Type ackType)
        {
            var message = new JObject
            {
                ["type"] = "event",
                ["name"] = eventName,
                ["args"] = new JArray((args ?? new object[0]).Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a))),
            };
            if (ack != null)
            {
                int id = ++_nextAckId;
                _pendingAcks[id] = (ack, ackType);
                message["id"] = id;
            }
            Manager.Send(message);
        }

        internal void Receive(JObject message)
        {
            JToken FirstArg() => message["args"] is JArray a && a.Count > 0 ? a[0] : null;
            switch ((string)message["type"])
            {
                case "connect":
                    _disconnected = false;
                    Raise(SocketIOEventTypes.Connect, message);
                    break;
                case "event":
                    Raise((string)message["name"], FirstArg());
                    break;
                case "ack":
                    int id = (int)message["id"];
                    if (_pendingAcks.TryGetValue(id, out var pending))
                    {
                        _pendingAcks.Remove(id);
                        Call(pending.callback, Read(FirstArg(), pending.type));
                    }
                    break;
                case "error":
                    RaiseError((string)message["message"]);
                    break;
            }
        }

        internal void RaiseError(string text) => Raise(SocketIOEventTypes.Error, new JObject { ["message"] = text });

        internal void RaiseDisconnect()
        {
            if (_disconnected) return;
            _disconnected = true;
            Raise(SocketIOEventTypes.Disconnect, null);
        }

        // Calls the handlers of the event in the order they were added; Once handlers are removed first.
        private void Raise(object eventKey, JToken payload)
        {
            var matching = _subscriptions.Where(s => Equals(s.Event, eventKey)).ToList();
            _subscriptions.RemoveAll(s => s.Once && matching.Contains(s));
            // A handler that throws does not keep the others from running; the first exception goes on to the loop.
            ExceptionDispatchInfo first = null;
            foreach (Subscription s in matching)
            {
                try
                {
                    if (s.Callback is Action plain) plain();
                    else Call(s.Callback, Read(payload, s.Callback.GetType().GetGenericArguments()[0]));
                }
                catch (Exception e)
                {
                    first ??= ExceptionDispatchInfo.Capture(e);
                }
            }
            first?.Throw();
        }

        private static void Call(Delegate callback, object argument)
        {
            try
            {
                callback.DynamicInvoke(argument);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static object Read(JToken payload, Type type)
        {
            if (payload == null || payload.Type == JTokenType.Null) return null;
            return payload.ToObject(type, Reader);
        }

        private void Subscribe(object eventKey, Delegate callback, bool once)
        {
            _subscriptions.Add(new Subscription { Event = eventKey, Callback = callback, Once = once });
        }
    }

    /// <summary>What ExpectAcknowledgement returns: an Emit that waits for the server's acknowledgement.</summary>
    public sealed class AckEmitter
    {
        private readonly Socket _socket;
        private readonly Delegate _callback;
        private readonly Type _ackType;

        internal AckEmitter(Socket socket, Delegate callback, Type ackType)
        {
            _socket = socket;
            _callback = callback;
            _ackType = ackType;
        }

        public void Emit(string eventName, params object[] args) => _socket.Send(eventName, args, _callback, _ackType);
    }
}
