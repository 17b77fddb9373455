/*
 * Writes a fresh installation into its target without keeping any backups. Every written path is
 * recorded, so Rollback can delete those files and then remove parent directories that were left
 * empty. Commit has nothing to do because files are written directly to their final place, and
 * deleting files is not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Update
{
    public class InstallEngine : UpdateEngine
    {
        private readonly HashSet<string> _installedPaths = new HashSet<string>();

        public InstallEngine(string rootPath, RequestFlags flags, string targetVersion) : base(rootPath, flags, targetVersion)
        { }

        /// <summary>
        /// Returns an already completed task, so callers can await it as usual.
        /// </summary>
        public override Task ExecuteBeforeCommandAsync(string path, string? arguments, bool failSilently, IProgress<string>? progress, CancellationToken ct = default)
        {
            // During "Install", "before" commands from a target version are _not_ executed.
            return Task.FromResult(0);
        }

        public override async Task InstallAsync(string path, Stream dataStream, CancellationToken ct = default)
        {
            string absolutePath = Path.Combine(RootPath, path);
            SafeAccess.ValidatePath(absolutePath);

            string? dirName = Path.GetDirectoryName(absolutePath);
            if (dirName != null)
                Directory.CreateDirectory(dirName);

            Logger.Log("Installation von " + absolutePath);
            // Recorded before writing, so that a rollback also removes a partly written file.
            _installedPaths.Add(absolutePath);
            // File.Create overwrites any file already at this path, and nothing is kept to restore
            // it.
            using (var writer = File.Create(absolutePath))
                await dataStream.CopyToAsync(writer, 8192, ct);
        }

        public override void Delete(string path)
        {
            // A fresh install never removes files, so any call throws.
            throw new InvalidOperationException("InstallEngine.Delete aufgerufen");
        }

        /// <summary>
        /// Deleting files stops at the first failure and throws before the set is cleared. Removing
        /// directories afterwards is best effort and only touches the direct parents of deleted
        /// files, and only when they are empty.
        /// </summary>
        public override void Rollback()
        {
            var dirNamesToBeRemoved = new HashSet<string>();

            foreach (string path in _installedPaths)
            {
                try
                {
                    Logger.Log("Löschen von " + path);
                    SafeAccess.ValidatePath(path);
                    File.Delete(path);

                    string? dirName = Path.GetDirectoryName(path);
                    if (dirName != null)
                        dirNamesToBeRemoved.Add(dirName);
                }
                catch (Exception exc)
                {
                    throw new ApplicationManagementException(ErrorCode.FileDeleteFailed, "Konnte Datei nicht löschen: " + Path.GetFileName(path), exc);
                }
            }

            _installedPaths.Clear();

            foreach (string directory in dirNamesToBeRemoved)
            {
                // only remove empty directories
                if (Directory.EnumerateFileSystemEntries(directory).Any())
                    continue;

                try
                {
                    Logger.Log("Löschen von Verzeichnis " + directory);
                    SafeAccess.ValidatePath(directory, isDirectory: true);
                    Directory.Delete(directory);
                }
                catch (Exception exc)
                {
                    Logger.Log(exc, "Verzeichnis " + directory + " konnte nicht gelöscht werden");
                }
            }
        }

        public override void Commit()
        {
            // nothing left to do
        }
    }
}
