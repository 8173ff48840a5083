// Stand-in for Unity Addressables: UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T> and
// AsyncOperationStatus — a handle on an operation that finishes on a later player-loop tick.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// A ResourceOperation finishes on the first call to Succeed or Fail. Finish then sets the
    /// status and runs each Completed callback in that same call, passing any exception a callback
    /// throws to PlayerLoop.Report. Only after the callbacks does it complete the Task. A handle
    /// reads its operation through Op, which throws for a default handle or one that has been
    /// released.
    /// </summary>
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1,
        Failed = 2,
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly ResourceOperation<TObject> _op;

        internal AsyncOperationHandle(ResourceOperation<TObject> op) => _op = op;

        internal ResourceOperation<TObject> Operation => _op;

        /// <summary>False for a default handle and once the handle has been released.</summary>
        public bool IsValid() => _op != null && !_op.Released;

        public bool IsDone => Op.IsDone;
        public TObject Result => Op.Result;
        public AsyncOperationStatus Status => Op.Status;
        public Exception OperationException => Op.Exception;

        /// <summary>Gives the result (default when the operation failed) once done.</summary>
        public Task<TObject> Task => Op.Task;

        /// <summary>Raised on the loop's thread when done; added after that, it is raised on the next tick.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => Op.AddCompleted(value);
            remove => Op.RemoveCompleted(value);
        }

        private ResourceOperation<TObject> Op => IsValid() ? _op : throw new Exception("Attempting to use an invalid operation handle");
    }

    /// <summary>The work behind a handle: its state, result and callbacks.</summary>
    internal sealed class ResourceOperation<TObject>
    {
        private readonly TaskCompletionSource<TObject> _task = new TaskCompletionSource<TObject>();
        private Action<AsyncOperationHandle<TObject>> _completed;

        public bool IsDone { get; private set; }
        public bool Released { get; set; }
        public TObject Result { get; private set; }
        public AsyncOperationStatus Status { get; private set; }
        public Exception Exception { get; private set; }
        public Task<TObject> Task => _task.Task;
        public AsyncOperationHandle<TObject> Handle => new AsyncOperationHandle<TObject>(this);

        public void Succeed(TObject result)
        {
            Result = result;
            Finish(AsyncOperationStatus.Succeeded);
        }

        public void Fail(Exception exception)
        {
            Exception = exception;
            Debug.LogException(exception);
            Finish(AsyncOperationStatus.Failed);
        }

        private void Finish(AsyncOperationStatus status)
        {
            if (IsDone) return;
            Status = status;
            IsDone = true;
            Action<AsyncOperationHandle<TObject>> callbacks = _completed;
            _completed = null;
            if (callbacks != null)
            {
                foreach (Action<AsyncOperationHandle<TObject>> callback in callbacks.GetInvocationList()) Raise(callback);
            }
            _task.TrySetResult(Result);
        }

        public void AddCompleted(Action<AsyncOperationHandle<TObject>> callback)
        {
            if (callback == null) return;
            if (IsDone) PlayerLoop.Post(() => Raise(callback));
            else _completed += callback;
        }

        public void RemoveCompleted(Action<AsyncOperationHandle<TObject>> callback) => _completed -= callback;

        private void Raise(Action<AsyncOperationHandle<TObject>> callback)
        {
            try
            {
                callback(Handle);
            }
            catch (Exception e)
            {
                PlayerLoop.Report(e);
            }
        }
    }
}
