using System.Diagnostics;

namespace Quanedex.ApplicationManagement.Platform
{
    public static class ProcessUtil
    {
        /// <summary>Opens the address in the user's default program for it.</summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
    }
}
