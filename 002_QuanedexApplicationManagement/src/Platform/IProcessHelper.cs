using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Findet laufende Prozesse einer Anwendung</summary>
    public interface IProcessHelper
    {
        /// <summary>Processes whose executable lies in the directory or below it.</summary>
        IEnumerable<RunningProcess> GetRunningProcessesInDirectory(string directoryPath);

        /// <summary>The main window title of the process, else its name.</summary>
        string GetProcessTitle(int processId);
    }
}
