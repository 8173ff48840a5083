// Stand-in for Unity: coroutines and yield instructions (Coroutine, WaitForSeconds, WaitUntil, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingFor;
        private int _yieldFrame;
        private bool _yieldedAtEndOfFrame;
        private float _resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
            string typeName = routine.GetType().Name;
            int open = typeName.IndexOf('<'), close = typeName.IndexOf('>');
            MethodName = open >= 0 && close > open ? typeName.Substring(open + 1, close - open - 1) : typeName;
        }

        internal string MethodName { get; }
        internal bool Runs(IEnumerator routine) => _stack.Contains(routine);

        internal void Stop()
        {
            done = true;
            _stack.Clear();
        }

        /// <summary>Whether the instruction the routine waits on lets it go on in this phase of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            switch (_waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && (!_yieldedAtEndOfFrame || PlayerLoop.Frame > _yieldFrame);
                case WaitForSeconds _:
                    return !endOfFrame && PlayerLoop.Frame > _yieldFrame && Time.time >= _resumeTime;
                case Coroutine other:
                    return !endOfFrame && other.done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case CustomYieldInstruction custom:
                    return !endOfFrame && PlayerLoop.Frame > _yieldFrame && !custom.keepWaiting;
                default:
                    return !endOfFrame && PlayerLoop.Frame > _yieldFrame;
            }
        }

        /// <summary>Runs the routine to its next yield, entering nested routines at once, as Unity does.</summary>
        internal void Step()
        {
            while (!done && _stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    PlayerLoop.Exceptions.Add(e);
                    Stop();
                    break;
                }
                // Stopped from inside its own step (e.g. StopCoroutine on itself): its stack is gone.
                if (done) break;
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                // A custom instruction (WaitUntil, ...) is first asked the next frame, after Update.
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingFor = yielded;
                _yieldFrame = PlayerLoop.Frame;
                _yieldedAtEndOfFrame = PlayerLoop.InEndOfFrame;
                if (yielded is WaitForSeconds w) _resumeTime = Time.time + w.seconds;
                return;
            }
            done = true;
            _owner?.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        private float _progress;

        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : _progress;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value?.Invoke(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        /// <summary>Stand-in API: marks the operation done on the player loop's thread and raises <see cref="completed"/>.</summary>
        protected internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            _completed?.Invoke(this);
        }

        protected internal void SetProgress(float value) => _progress = value;
    }
}
