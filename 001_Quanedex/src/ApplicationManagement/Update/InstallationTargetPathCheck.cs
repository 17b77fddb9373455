using System.IO;
using System.Linq;

namespace Quanedex.ApplicationManagement.Update
{
    public static class InstallationTargetPathCheck
    {
        /*
         * If the marker file or any files that may have been created from a previous (failed) installation
         * are present, assume that it will be OK to proceed with the installation
         */
        private static readonly string[] AllowedFileNames = new[]
        {
            BaseEngine.LockFileName,
            VerctlManagedMarker.FileName,
        };

        public static bool IsInstallationTargetPathEmpty(string target, string applicationName)
        {
            if (!Directory.Exists(target))
                return true;
            if (VerctlManagedMarker.IsMarked(target, applicationName))
                return true;

            return Directory.EnumerateFiles(target, "*", SearchOption.AllDirectories)
                .All(IsAllowedFileInInstallationTargetPath);
        }

        public static bool IsAllowedFileInInstallationTargetPath(string path)
        {
            return AllowedFileNames.Contains(Path.GetFileName(path), System.StringComparer.Ordinal);
        }
    }
}
