/*
 * Records in a folder which application owns it, by writing the application name to a marker file
 * that is hidden on Windows. Mark skips the write when the same name is already recorded, IsMarked
 * compares the stored name, and Unmark deletes the file if it is present.
 */
using Quanedex.ApplicationManagement.Platform;
using System.IO;
using System.Text;

namespace Quanedex.ApplicationManagement.Update
{
    public static class VerctlManagedMarker
    {
        public const string FileName = ".dvctl_managed_marker";

        public static bool Mark(string path, string applicationName)
        {
            var markerPath = GetMarkerFilePath(path);
            // A marker for a different application is overwritten; false means the same name was
            // already recorded.
            if (HasMarkerAtPath(markerPath, applicationName))
                return false;

            SafeAccess.ValidatePath(markerPath);
            File.WriteAllText(markerPath, applicationName, Encoding.UTF8);

            // Auf Windows Datei und Attribute verstecken
            if (PlatformDependent.Get().IsWindows)
                File.SetAttributes(markerPath, FileAttributes.Hidden);

            Logger.Log("Zielpfad " + path + " markiert für Anwendung " + applicationName);
            return true;
        }

        public static void Unmark(string path)
        {
            var markerPath = GetMarkerFilePath(path);
            if (File.Exists(markerPath))
            {
                File.Delete(markerPath);
                Logger.Log("Markierung für Zielpfad " + path + " entfernt");
            }
        }

        public static bool IsMarked(string path, string applicationName) => HasMarkerAtPath(GetMarkerFilePath(path), applicationName);

        private static bool HasMarkerAtPath(string markerPath, string applicationName)
        {
            if (!File.Exists(markerPath))
                return false;

            // Ordinal, case-sensitive comparison after trimming both sides: a stored "App "
            // matches "App", but "app" does not.
            return File.ReadAllText(markerPath, Encoding.UTF8).Trim().Equals(applicationName.Trim());
        }

        private static string GetMarkerFilePath(string path)
        {
            return Path.Combine(path, FileName);
        }
    }
}
