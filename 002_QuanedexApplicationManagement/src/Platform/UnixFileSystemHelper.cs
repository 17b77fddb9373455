/*
 * Answers path containment and equality questions on Unix by making paths absolute and comparing
 * them with PathUtils.PathsEqualFast.
 */
using System.IO;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Stellt Schnittstellen für die Arbeit mit dem Dateisystem unter Unix bereit</summary>
    public class UnixFileSystemHelper : IFileSystemHelper
    {
        public bool DirectoryIsContained(string parent, string child)
        {
            var parentFullPath = Path.GetFullPath(parent);
            var currentLocation = Path.GetFullPath(child);
            // Walks the child upward one parent at a time until GetDirectoryName returns null past
            // the root, and a folder counts as contained in itself. Example: parent /opt and child
            // /opt/quanedex/bin match at the third step.
            while (currentLocation != null)
            {
                if (PathUtils.PathsEqualFast(parentFullPath, currentLocation))
                {
                    return true;
                }
                
                currentLocation = Path.GetDirectoryName(currentLocation);
            }

            return false;
        }
        
        public bool PathsEqual(string path1, string path2)
        {
            return PathUtils.PathsEqualFast(path1, path2);
        }
    }
}
