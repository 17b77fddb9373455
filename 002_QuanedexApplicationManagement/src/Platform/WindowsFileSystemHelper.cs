/*
 * Answers path containment and equality questions on Windows, where paths compare without regard
 * to letter case.
 */
using System;
using System.IO;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Stellt Schnittstellen für die Arbeit mit dem Dateisystem unter Windows bereit</summary>
    public class WindowsFileSystemHelper : IFileSystemHelper
    {
        public bool DirectoryIsContained(string parent, string child)
        {
            // The trailing separator keeps C:\App from containing C:\Application.
            var parentFullPath = Path.GetFullPath(parent).TrimEnd('\\', '/') + "\\";
            var childFullPath = Path.GetFullPath(child).TrimEnd('\\', '/') + "\\";
            return childFullPath.StartsWith(parentFullPath, StringComparison.OrdinalIgnoreCase);
        }

        public bool PathsEqual(string path1, string path2)
        {
            return PathUtils.PathsEqualFast(path1, path2);
        }
    }
}
