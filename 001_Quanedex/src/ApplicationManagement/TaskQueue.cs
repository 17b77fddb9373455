/*
 * Runs queued asynchronous jobs, each becoming eligible once its prerequisite task finishes. Run
 * repeatedly takes whichever entry's prerequisite completes first, removes it and awaits the job,
 * so jobs run one at a time. Enqueue with only a job returns a task that mirrors the job's
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement
{
    public class TaskQueue
    {
        private readonly List<EnqueuedTask> _queue = new();

        public bool Empty => _queue.Count == 0;

        public Task Enqueue(Func<Task> task)
        {
            TaskCompletionSource<object> tcs = new();

            // The prerequisite is already complete, so the job is eligible at once.
            _queue.Add(new(Task.FromResult(0), _ => LinkTcs(Task.Run(task), tcs)));

            return tcs.Task;
        }

        public void Enqueue(Task waitFor, Func<Task> task)
        {
            // A null prerequisite counts as complete. This overload gives the caller no task for
            // the job's outcome.
            _queue.Add(new(waitFor ?? Task.FromResult(0), _ => Task.Run(task)));
        }

        public async Task Run(CancellationToken ct = default)
        {
            while (_queue.Count > 0)
            {
                // Cancellation is checked only between jobs, and a running job is not interrupted.
                ct.ThrowIfCancellationRequested();

                // A faulted prerequisite makes Result throw, which ends Run with the remaining
                // entries still queued.
                EnqueuedTask nextSignaled = (await Task.WhenAny(_queue.Select(x => x.WaitingForSelf))).Result;
                _queue.Remove(nextSignaled);

                // The job is awaited, so its failure propagates out of Run.
                await nextSignaled.Invoker(nextSignaled.WaitingFor);
            }
        }

        private static Task LinkTcs(Task task, TaskCompletionSource<object> tcs)
        {
            task.ContinueWith(completed =>
            {
                // Success completes with null, cancellation cancels, and anything else passes on
                // the job's exception.
                if (completed.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) tcs.TrySetResult(null);
                else if (completed.IsCanceled) tcs.TrySetCanceled();
                else tcs.TrySetException(completed.Exception ?? new Exception("Es wurde ein Exception-Objekt erwartet"));
            });
            return task;
        }

        private class EnqueuedTask
        {
            public EnqueuedTask(Task waitingFor, Func<Task, Task> invoker)
            {
                WaitingFor = waitingFor;
                Invoker = invoker;
                // Started once in the constructor, so repeated WhenAny calls reuse the same task
                // per entry.
                WaitingForSelf = WaitForSelf();
            }

            public Task WaitingFor { get; }
            public Task<EnqueuedTask> WaitingForSelf { get; }
            public Func<Task, Task> Invoker { get; }

            private async Task<EnqueuedTask> WaitForSelf()
            {
                await WaitingFor;
                return this;
            }
        }
    }
}
