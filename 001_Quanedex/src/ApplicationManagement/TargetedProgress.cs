/*
 * Turns string or status-with-progress reports into TaskStatus reports tagged with a fixed
 * operation and target path, and forwards them to an inner IProgress<TaskStatus>. The
 * parameterless constructor leaves the inner progress null, so its reports are dropped.
 * StatusAndProgress pairs a status text with an optional progress value.
 */
using System;

namespace Quanedex.ApplicationManagement
{
    internal class TargetedProgress : IProgress<string>, IProgress<StatusAndProgress>
    {
        private readonly IProgress<TaskStatus> _progress;
        private readonly TaskStatusOperation _operation;
        private readonly string _targetPath;

        public TargetedProgress(IProgress<TaskStatus> progress, TaskStatusOperation operation, string targetPath)
        {
            _progress = progress;
            _operation = operation;
            _targetPath = targetPath;
        }

        public TargetedProgress()
        {
            // Default tags for the no-op instance; they are never delivered because no inner
            // progress exists.
            _operation = TaskStatusOperation.Initialization;
            _targetPath = string.Empty;
        }

        public void Report(string value) =>
            _progress?.Report(new TaskStatus(_operation, _targetPath, description: value));

        public void Report(StatusAndProgress value) =>
            _progress?.Report(new TaskStatus(_operation, _targetPath, value.Progress, description: value.Status));
    }

    internal readonly struct StatusAndProgress
    {
        public readonly string Status;
        public readonly int? Progress;

        public StatusAndProgress(string status, int? progress = default)
        {
            Status = status;
            Progress = progress;
        }
    }
}
