// Stand-in for Unity's player loop (our own name): one Tick() runs a frame — Start, Update, coroutines, Invoke,
// LateUpdate, OnGUI for key presses, end-of-frame coroutines, then deferred destroys. Work posted from other threads
// (await continuations, finished web requests) runs on the loop's thread, as Unity's synchronization context does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Posted.Enqueue(() => d(state));
            /// <summary>
            /// Runs the callback at once on the calling thread; Unity's context, when Send is
            /// called from another thread, hands the work to the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        private sealed class PendingInvoke
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
        }

        private static readonly LoopContext Context = new LoopContext();
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double _lastTick;
        private static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly List<(Object target, float time)> Destroys = new List<(Object, float)>();

        internal static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int Frame;
        internal static bool InEndOfFrame;

        /// <summary>Exceptions thrown out of the game's callbacks; Unity logs them and goes on, and so does the loop.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame, with Time advanced by the real time elapsed since the last frame.</summary>
        public static void Tick()
        {
            double now = Clock.Elapsed.TotalSeconds;
            float dt = _lastTick == 0 ? 0.016f : (float)(now - _lastTick);
            _lastTick = now;
            Tick(dt);
        }

        /// <summary>Runs one frame with the given delta time.</summary>
        public static void Tick(float deltaTime)
        {
            Install();
            Frame++;
            Time.Advance(deltaTime);
            SceneManager.ProcessPendingLoads();
            RunPosted();

            foreach (MonoBehaviour mb in PendingStarts.ToArray())
            {
                if (!mb || mb.startCalled || !mb.isActiveAndEnabled) continue;
                mb.startCalled = true;
                PendingStarts.Remove(mb);
                object result = Call(mb, mb.messages.Start);
                if (result is System.Collections.IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
            }
            PendingStarts.RemoveAll(mb => !mb || mb.startCalled);

            ForEachBehaviour(m => m.Update);
            RunCoroutines();
            RunInvokes();
            RunPosted();
            ForEachBehaviour(m => m.LateUpdate);
            RunOnGUI();
            InEndOfFrame = true;
            RunCoroutines();
            InEndOfFrame = false;
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Ends the game as Unity does on quitting: OnApplicationQuit on every active behaviour.</summary>
        public static void Quit() => ForEachBehaviour(m => m.OnApplicationQuit);

        /// <summary>Queues work to run on the loop's thread during the next frame.</summary>
        public static void Post(Action action) => Posted.Enqueue(action);

        /// <summary>Makes await continuations of the calling thread come back to the loop.</summary>
        public static void Install()
        {
            if (SynchronizationContext.Current != Context) SynchronizationContext.SetSynchronizationContext(Context);
        }

        /// <summary>Destroys every object, DontDestroyOnLoad ones too, and clears the queues and the scene list (a fresh start).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (go && go.transform.parent == null) go.DestroyNow();
            }
            GameObject.All.Clear();
            PendingStarts.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Destroys.Clear();
            while (Posted.TryDequeue(out _)) { }
            Exceptions.Clear();
            SceneManager.Reset();
        }

        internal static object Call(MonoBehaviour target, MethodInfo method)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        private static void ForEachBehaviour(Func<Messages, MethodInfo> pick)
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.startCalled && mb.isActiveAndEnabled && !mb.destroyed)
                    {
                        MethodInfo m = pick(mb.messages);
                        if (m != null) Call(mb, m);
                    }
                }
            }
        }

        private static void RunOnGUI()
        {
            foreach (Event e in Event.ForFrame())
            {
                Event.current = e;
                ForEachBehaviour(m => m.OnGUI);
            }
            Event.current = null;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.Ready(InEndOfFrame)) co.Step();
            }
            Coroutines.RemoveAll(co => co.done);
        }

        private static void RunPosted()
        {
            int count = Posted.Count;
            for (int i = 0; i < count && Posted.TryDequeue(out Action a); i++)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            Invokes.Add(new PendingInvoke { Target = target, Method = method, Time = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method) =>
            Invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));

        private static void RunInvokes()
        {
            foreach (PendingInvoke inv in Invokes.OrderBy(i => i.Time).ToArray())
            {
                if (!Invokes.Contains(inv) || inv.Time > Time.time) continue;
                if (!inv.Target)
                {
                    Invokes.Remove(inv);
                    continue;
                }
                Invokes.Remove(inv);
                MethodInfo m = Messages.Find(inv.Target.GetType(), inv.Method);
                if (m == null) Debug.LogError($"Trying to Invoke method: {inv.Target.GetType().Name}.{inv.Method} couldn't be called.");
                else Call(inv.Target, m);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay) => Destroys.Add((target, Time.time + delay));

        private static void RunDestroys()
        {
            foreach (var entry in Destroys.ToArray())
            {
                if (entry.time > Time.time) continue;
                Destroys.Remove(entry);
                if (entry.target) entry.target.DestroyNow();
            }
        }
    }
}
