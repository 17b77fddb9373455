using System.Diagnostics;

namespace Quanedex.ApplicationManagement.WindowsService
{
    /// <summary>
    /// Sets the access rights of a service, so that ordinary users may query, start and stop it
    /// (the unelevated connector does all three).
    /// </summary>
    public static class ServiceAccessRightsHelper
    {
        /// <summary>
        /// System: full control of the service's state; administrators: everything; authenticated
        /// users: query, start, stop, interrogate and read.
        /// </summary>
        private const string SecurityDescriptor =
            "D:(A;;CCLCSWRPWPDTLOCRRC;;;SY)(A;;CCDCLCSWRPWPDTLOCRSDRCWDWO;;;BA)(A;;CCLCSWRPWPLOCRRC;;;AU)";

        public static void SetAccessRights(string serviceName)
        {
            var startInfo = new ProcessStartInfo("sc.exe", $"sdset \"{serviceName}\" {SecurityDescriptor}")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using var process = Process.Start(startInfo);
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation,
                    $"Zugriffsrechte des Dienstes {serviceName} konnten nicht gesetzt werden (Code {process.ExitCode})");
            }
        }
    }
}
