// Stand-in for Unity: UnityEngine.Events.UnityEventBase, UnityEvent and UnityEvent<T0> (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a clone made by Instantiate starts with none (as in Unity).
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        private List<Delegate> Listeners => _listeners ??= new List<Delegate>();

        private protected void Add(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        private protected void Remove(Delegate call) => Listeners.RemoveAll(d => d.Equals(call));

        /// <summary>The listeners as they are when Invoke starts: changes made by a listener apply from the next Invoke.</summary>
        private protected Delegate[] Snapshot() => Listeners.ToArray();

        public void RemoveAllListeners() => Listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
