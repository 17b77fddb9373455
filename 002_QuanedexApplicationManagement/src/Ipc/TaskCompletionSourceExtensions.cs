/*
 * Runs a callback after a delay, but only if the TaskCompletionSource's task has not finished by
 * then.
 */
using System;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Ipc
{
    public static class TaskCompletionSourceExtensions
    {
        public static void AddTimeoutAction<T>(this TaskCompletionSource<T> tcs, int timeoutMilliseconds, Action action)
        {
            Task.Delay(timeoutMilliseconds).ContinueWith(_ =>
            {
                // IsCompleted is already true for faulted or canceled tasks, so this passes only
                // while the task is still pending.
                if (!tcs.Task.IsCompleted && !tcs.Task.IsFaulted && !tcs.Task.IsCanceled)
                {
                    action();
                }
            });
        }
    }
}
