/*
 * Carries the inputs of a download-and-install run. Instances are created only through three
 * factory methods, which fix which values are set for an update, a first install or a repair.
 */
using Quanedex.ApplicationManagement.Configuration;

namespace Quanedex.ApplicationManagement.Update
{
    public class DownloadInstallParameters
    {
        /// <summary>
        /// Private, so the factory methods below are the only way to combine these arguments.
        /// </summary>
        private DownloadInstallParameters(VersionInfoType? installedVersionInfo, string targetVersion, string? installLocalName, string? overrideChannel, RequestFlags flags)
        {
            InstalledVersionInfo = installedVersionInfo;
            TargetVersion        = targetVersion;
            InstallLocalName     = installLocalName;
            OverrideChannel      = overrideChannel;
            Flags                = flags;
        }

        public VersionInfoType? InstalledVersionInfo { get; private set; }
        public string TargetVersion { get; private set; }
        public string? InstallLocalName { get; private set; }
        public string? OverrideChannel { get; private set; }
        public RequestFlags Flags { get; private set; }
        /// <summary>
        /// Set to true only by ForRepair; false for update and install.
        /// </summary>
        public bool IgnoreBeforeCommandErrors { get; private set; }

        public static DownloadInstallParameters ForUpdate(VersionInfoType? installedVersionInfo, string targetVersion, RequestFlags flags)
        {
            return new DownloadInstallParameters(installedVersionInfo, targetVersion, null, null, flags);
        }

        /// <summary>
        /// Passes no installed version info, which marks a fresh install; the local name and the
        /// channel override are set only here.
        /// </summary>
        public static DownloadInstallParameters ForInstall(string? installLocalName, string? overrideChannel, string targetVersion, RequestFlags flags)
        {
            return new DownloadInstallParameters(null, targetVersion, installLocalName, overrideChannel, flags);
        }

        /// <summary>
        /// Same values as ForUpdate, plus errors of 'before' commands are to be ignored.
        /// </summary>
        public static DownloadInstallParameters ForRepair(VersionInfoType? installedVersionInfo, string targetVersion, RequestFlags flags)
        {
            var result = ForUpdate(installedVersionInfo, targetVersion, flags);
            result.IgnoreBeforeCommandErrors = true;
            return result;
        }
    }
}
