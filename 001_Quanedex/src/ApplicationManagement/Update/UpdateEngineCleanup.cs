/*
 * Deletes temporary files that an engine left below a target folder, optionally together with
 * *.InstallLog files, and then deletes the folders these deletions left empty. Run deletes each
 * matching path on its own and logs any failure, so one locked file does not stop the rest.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quanedex.ApplicationManagement.Update
{
    public class UpdateEngineCleanup
    {
        /// <summary>
        /// Searched only when the instance was created with cleanAdditionalPaths set.
        /// </summary>
        private static readonly string[] AdditionalRemovePatterns =
        {
            "*.InstallLog",
        };

        private readonly string _targetPath;
        private readonly bool _cleanAdditionalPaths;

        public UpdateEngineCleanup(string targetPath, bool cleanAdditionalPaths)
        {
            _targetPath = targetPath;
            _cleanAdditionalPaths = cleanAdditionalPaths;
        }

        public void Run()
        {
            // A set, so a folder that held several deleted files is checked only once.
            var directoriesToBeChecked = new HashSet<string>();

            foreach (var tempPath in EnumerateCleanupPaths())
            {
                try
                {
                    SafeAccess.ValidatePath(tempPath);
                    Logger.Log("Clean-Up von " + tempPath);
                    File.Delete(tempPath);
                    string dirName = Path.GetDirectoryName(tempPath);
                    if (dirName != null)
                        directoriesToBeChecked.Add(dirName);
                }
                catch (System.Exception e)
                {
                    // A failed validation or deletion is logged, and the file's folder is not
                    // recorded for the empty-folder check.
                    Logger.Log(e, "Clean-Up von " + tempPath + " fehlgeschlagen");
                }
            }

            // Only the direct folder of each deleted file is checked; a parent that becomes empty
            // as a result stays in place.
            foreach (var directory in directoriesToBeChecked)
            {
                if (!Directory.EnumerateFileSystemEntries(directory).Any())
                {
                    try
                    {
                        Logger.Log("Clean-Up von Verzeichnis " + directory);
                        Directory.Delete(directory);
                    }
                    catch (System.Exception e)
                    {
                        Logger.Log(e, "Clean-Up von Verzeichnis " + directory + " fehlgeschlagen");
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields, from all subfolders, names that begin with a dot followed by further
        /// text, a dot and BaseEngine.TmpSuffixStart, then the additional patterns if enabled.
        /// </summary>
        private IEnumerable<string> EnumerateCleanupPaths()
        {
            // Lösche temporäre Dateien vom Start her
            foreach (var path in Directory.EnumerateFiles(_targetPath, ".*." + BaseEngine.TmpSuffixStart + "*", SearchOption.AllDirectories))
                yield return path;

            if (_cleanAdditionalPaths)
            {
                // Zusätzliche Datei-Patterns für z.B. automatisches Backup
                foreach (var pattern in AdditionalRemovePatterns)
                {
                    foreach (var path in Directory.EnumerateFiles(_targetPath, pattern, SearchOption.AllDirectories))
                        yield return path;
                }
            }
        }
    }
}
