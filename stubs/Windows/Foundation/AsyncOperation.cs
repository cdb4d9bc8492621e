// Stand-in for Windows.Foundation IAsyncOperation<T>/IAsyncAction and their handlers (the Windows
// Runtime async pattern), backed by Tasks, and for System.WindowsRuntimeSystemExtensions (which
// makes them awaitable).
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    public enum AsyncStatus { Started = 0, Completed = 1, Canceled = 2, Error = 3 }

    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
        /// <summary>Called once when the operation ends (at once if it already has); set only once.</summary>
        AsyncOperationCompletedHandler<TResult> Completed { get; set; }
    }

    /// <summary>
    /// Has no members in this stub, unlike the Windows interface, which carries Completed, Status,
    /// Cancel and GetResults.
    /// </summary>
    public interface IAsyncAction
    {
    }

    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        internal readonly Task<TResult> Task;
        private AsyncOperationCompletedHandler<TResult> completed;

        internal AsyncOperation(Task<TResult> task) { Task = task; }

        public AsyncOperationCompletedHandler<TResult> Completed
        {
            get => completed;
            set
            {
                if (completed != null)
                    throw new InvalidOperationException("Completed has already been set.");
                completed = value;
                Task.ContinueWith(t => value?.Invoke(this, t.IsCanceled ? AsyncStatus.Canceled : t.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed),
                    TaskContinuationOptions.ExecuteSynchronously);
            }
        }
    }

    internal sealed class AsyncAction : IAsyncAction
    {
        internal readonly Task Task;

        internal AsyncAction(Task task) { Task = task; }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        /// <summary>
        /// Casts to this stub's AsyncOperation, so any other implementation throws
        /// InvalidCastException; the library version awaits any IAsyncOperation.
        /// </summary>
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => ((AsyncOperation<TResult>)source).Task.GetAwaiter();

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => ((AsyncAction)source).Task.GetAwaiter();
    }
}
