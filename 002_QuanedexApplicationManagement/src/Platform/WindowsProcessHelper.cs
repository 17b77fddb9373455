/*
 * Finds running processes by the folder of their executable, and their window titles, on Windows.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Quanedex.ApplicationManagement.Platform
{
    public class WindowsProcessHelper : IProcessHelper
    {
        public IEnumerable<RunningProcess> GetRunningProcessesInDirectory(string directoryPath)
        {
            var fileSystem = new WindowsFileSystemHelper();
            foreach (var process in Process.GetProcesses())
            {
                string? path;
                try
                {
                    path = process.MainModule?.FileName;
                }
                catch (System.Exception)
                {
                    // Processes of other users or system processes deny access.
                    continue;
                }

                if (path != null && fileSystem.DirectoryIsContained(directoryPath, path))
                {
                    yield return new RunningProcess(process.Id, path);
                }
            }
        }

        public string GetProcessTitle(int processId)
        {
            using var process = Process.GetProcessById(processId);
            return string.IsNullOrEmpty(process.MainWindowTitle) ? process.ProcessName : process.MainWindowTitle;
        }
    }
}
