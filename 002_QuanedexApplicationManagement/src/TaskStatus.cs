/*
 * Immutable progress report for one operation: its kind, plus an optional target path, progress,
 * download byte counts, rate and description, each null when not given.
 */
using System;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement;

public class TaskStatus
{
    public TaskStatus(
        TaskStatusOperation operation,
        string targetPath = null,
        int? progress = null,
        ulong? downloadTotalBytes = null,
        ulong? downloadCompletedBytes = null,
        ulong? downloadBytesPerSecond = null,
        string description = null)
    {
        Operation = operation;
        TargetPath = targetPath;
        Progress = progress;
        DownloadTotalBytes = downloadTotalBytes;
        DownloadCompletedBytes = downloadCompletedBytes;
        DownloadBytesPerSecond = downloadBytesPerSecond;
        Description = description;
    }

    public string TargetPath { get; }
    public TaskStatusOperation Operation { get; }
    /// <summary>
    /// No range is enforced on Progress, and it is stored independently of the download byte
    /// counts.
    /// </summary>
    public int? Progress { get; }
    public ulong? DownloadTotalBytes { get; }
    public ulong? DownloadCompletedBytes { get; }
    public ulong? DownloadBytesPerSecond { get; }
    public string Description { get; }
}
