using System;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.Verctl
{
    /// <summary>
    /// A task request running in this process: each progress report becomes the task's Status at
    /// once, and the result of the run becomes its ResultFlags.
    /// </summary>
    public class VerctlTask : IpcTask
    {
        private readonly Task _task;

        public VerctlTask(Func<IProgress<TaskStatus>, Task<ResultFlags>> run)
        {
            var progress = new StatusProgress(this);
            _task = Task.Run(async () => ResultFlags = await run(progress));
        }

        public override Task AsTask() => _task;

        /// <summary>
        /// Unlike System.Progress, reports synchronously, so no report comes after the task ended.
        /// </summary>
        private class StatusProgress : IProgress<TaskStatus>
        {
            private readonly VerctlTask _task;

            public StatusProgress(VerctlTask task)
            {
                _task = task;
            }

            public void Report(TaskStatus value) => _task.Status = value;
        }
    }
}
