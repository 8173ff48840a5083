// Stand-in for Unity: UnityEngine.MonoBehaviour (messages found by reflection, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled;
        internal bool enableCalled;
        internal bool startCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal Messages messages => Messages.For(GetType());

        /// <summary>Called when the object becomes active in the hierarchy (or the behaviour is enabled).</summary>
        internal void Activated()
        {
            if (destroyed) return;
            if (SceneManager.DeferActivation)
            {
                SceneManager.DeferredActivations.Add(this);
                return;
            }
            if (!awakeCalled)
            {
                awakeCalled = true;
                PlayerLoop.Call(this, messages.Awake);
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled && !enableCalled)
            {
                enableCalled = true;
                PlayerLoop.Call(this, messages.OnEnable);
                if (!startCalled) PlayerLoop.PendingStarts.Add(this);
            }
        }

        internal void Deactivated(bool stopCoroutines = true)
        {
            if (enableCalled)
            {
                enableCalled = false;
                PlayerLoop.Call(this, messages.OnDisable);
            }
            if (stopCoroutines) StopAllCoroutines();
        }

        internal void Destroyed()
        {
            StopAllCoroutines();
            CancelInvoke();
            if (awakeCalled) PlayerLoop.Call(this, messages.OnDestroy);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            PlayerLoop.Coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no parameterless method gives null here, and m.Invoke then throws
            // NullReferenceException; Unity instead logs an error that the coroutine couldn't be
            // started.
            MethodInfo m = Messages.Find(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
            coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Runs(routine)) StopCoroutine(co);
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.MethodName == methodName) StopCoroutine(co);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time);
        public void CancelInvoke() => PlayerLoop.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvokes(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>The message methods a behaviour type declares (private ones included, as Unity finds them).</summary>
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> Cache = new Dictionary<Type, Messages>();

        /// <summary>
        /// FixedUpdate isn't among these and Tick has no fixed-step pass, so a behaviour's
        /// FixedUpdate never runs here, while Unity calls it at a fixed time step.
        /// </summary>
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnGUI, OnApplicationQuit;

        public static Messages For(Type type)
        {
            if (Cache.TryGetValue(type, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"),
                OnGUI = Find(type, "OnGUI"),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
            };
            Cache[type] = m;
            return m;
        }

        public static MethodInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0) return m;
                }
            }
            return null;
        }
    }
}
