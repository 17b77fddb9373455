using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// A running program that keeps an application from being changed.
    /// </summary>
    public class RunningProcessModel
    {
        public RunningProcessModel(string title, int processId)
        {
            DisplayName = title;
            ProcessId = processId;
        }

        public string DisplayName { get; }

        public int ProcessId { get; }

        /// <summary>Brings the program's main window to the front, so the user can close it.</summary>
        public void Focus()
        {
            try
            {
                using var process = Process.GetProcessById(ProcessId);
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    ShowWindow(process.MainWindowHandle, SwRestore);
                    SetForegroundWindow(process.MainWindowHandle);
                }
            }
            catch (ArgumentException)
            {
                // Der Prozess wurde bereits beendet.
            }
        }

        private const int SwRestore = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
