using Quanedex.ApplicationManagement.Feed;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Legt Verknüpfungen und Dateitypzuordnungen für die Starter einer Anwendung an</summary>
    public interface ILauncherHelper
    {
        /// <summary>
        /// Creates the launcher's shortcuts and file type associations and records each in
        /// additionalInstallElements; the desktop shortcut only when generateLauncher is set.
        /// </summary>
        void InstallLauncher(string rootPath, string localName, bool generateLauncher, LauncherType launcher, AdditionalInstallElements additionalInstallElements);

        /// <summary>Tells the shell that shortcuts or associations changed.</summary>
        void NotifyOperatingSystem();
    }
}
