// Stand-in for BestHTTP (BestHTTP.SocketIO3): Socket and its acknowledged emit, only what the game calls.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO3.Events;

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

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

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

        public void Disconnect()
        {
            // transport: [dungeon] issue — leaves the namespace and raises Disconnect.
        }

        public void Emit(string eventName, params object[] args) => Send(eventName, args, null, null);

        /// <summary>The next Emit through the returned builder calls <paramref name="callback"/> with the server's ack.</summary>
        public AckEmitter ExpectAcknowledgement<T>(Action<T> callback) => new AckEmitter(this, callback, typeof(T));

        internal void Send(string eventName, object[] args, Delegate ack, Type ackType)
        {
            // transport: [dungeon] issue — sends the event with its arguments; an ack, when given, is called with
            // the server's answer read as ackType.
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
