/*
 * Bundles a started task with the CancellationTokenSource whose token it received, so both can be
 * cancelled and disposed together.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.WPF
{
    internal class CancelableTask : IDisposable
    {
        private readonly bool _cancelOnDispose;

        public CancelableTask(CancellationTokenSource cancellationTokenSource, Task task, bool cancelOnDispose)
        {
            _cancelOnDispose = cancelOnDispose;

            CancellationTokenSource = cancellationTokenSource;
            Task = task;
        }

        public CancellationTokenSource CancellationTokenSource { get; }

        public Task Task { get; }

        public static CancelableTask Start(Func<CancellationToken, Task> taskFunc, bool cancelOnDispose)
        {
            var cts = new CancellationTokenSource();
            // The function runs synchronously here, so the task has already started when Start
            // returns.
            var task = taskFunc(cts.Token);
            return new CancelableTask(cts, task, cancelOnDispose);
        }

        public void Cancel()
        {
            CancellationTokenSource.Cancel();
        }

        /// <summary>
        /// With cancelOnDispose the token is cancelled first; the source is disposed either way,
        /// and the task only if it has completed.
        /// </summary>
        public void Dispose()
        {
            if (_cancelOnDispose)
            {
                Cancel();
            }

            CancellationTokenSource.Dispose();
            // A task that has not ended cannot be disposed.
            if (Task.IsCompleted)
            {
                Task.Dispose();
            }
        }
    }
}
