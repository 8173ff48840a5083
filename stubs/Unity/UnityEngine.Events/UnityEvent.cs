// Stand-in for Unity: UnityEngine.Events.UnityEventBase, UnityEvent and UnityEvent<T0> (runtime and persistent listeners).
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

        // Listeners a scene or prefab file holds (target, public method, fixed argument): serialized, so Instantiate copies
        // them with the target remapped into the copy. Added by the scene builders through UnityEditor.Events.UnityEventTools.
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        internal sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool hasArgument;
            public bool boolArgument;
        }

        internal void AddPersistentCall(Object target, string methodName, bool? boolArgument = null)
        {
            (m_PersistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall
            {
                target = target, methodName = methodName, hasArgument = boolArgument.HasValue, boolArgument = boolArgument ?? false,
            });
        }

        /// <summary>
        /// Runs the persistent calls (before the runtime listeners, as Unity does): the method with no argument or with its
        /// fixed one, whatever the event carries; a destroyed target is skipped.
        /// </summary>
        private protected void InvokePersistent()
        {
            if (m_PersistentCalls == null) return;
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] args = !call.hasArgument ? Array.Empty<object>() : new object[] { call.boolArgument };
                System.Reflection.MethodInfo method = Array.Find(call.target.GetType().GetMethods(),
                    m => m.Name == call.methodName && m.GetParameters().Length == args.Length);
                try
                {
                    method?.Invoke(call.target, args);
                }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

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
            InvokePersistent();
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
            InvokePersistent();
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
