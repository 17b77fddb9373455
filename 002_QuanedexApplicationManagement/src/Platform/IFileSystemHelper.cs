namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Stellt Schnittstellen für die Arbeit mit dem Dateisystem bereit</summary>
    public interface IFileSystemHelper
    {
        /// <summary>True if child is parent itself or lies below it.</summary>
        bool DirectoryIsContained(string parent, string child);

        bool PathsEqual(string path1, string path2);
    }
}
