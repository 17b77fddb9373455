/*
 * Finds the quanedex-verctl executable. By default it looks in the install folders of the Windows
 * and Linux application-management entries; otherwise it takes an explicit path that only has to
 * exist.
 */
using System.Collections.Generic;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>
    /// Versucht, das Fernwartungsausrolltool zu finden.
    /// </summary>
    public class VerctlFinder : ApplicationFinder
    {
        /// <param name="allowDebugAssemblies">Abfrage nach typischen Versionsnummern im Debug-Ausgabeverzeichnis aktivieren</param>
        public VerctlFinder(bool allowDebugAssemblies) : base("quanedex-verctl", GetDefaultSearchPaths(allowDebugAssemblies))
        {
        }

        public VerctlFinder(string applicationPath) : base(applicationPath)
        {
        }

        /// <summary>
        /// Lists only the two install folders, and a Path_quanedex-verctl setting still takes
        /// precedence over both, because the base class checks it first.
        /// </summary>
        private static IEnumerable<string> GetDefaultSearchPaths(bool allowDebug)
        {
            // Kein Default auf System PATH, da das gefährlich sein kann (siehe #61)
            
            yield return CommonApplications.GetInstallPath(CommonApplications.ApplicationManagementWin);
            yield return CommonApplications.GetInstallPath(CommonApplications.ApplicationManagementLinux);
        }
    }
}
