/*
 * Updates an existing installation in place while keeping enough to undo the change. Deleting or
 * overwriting a file first moves it aside with MoveToTemp and records both paths, and every
 * written file is recorded as well. Rollback deletes the written files and moves the originals
 * back. Commit deletes the moved-aside files and then any parent directories left empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Update
{
    public class IncrementalUpdateEngine : UpdateEngine
    {
        /// <summary>
        /// Files moved aside, in the order they were moved, for Rollback to restore or Commit to
        /// delete.
        /// </summary>
        private readonly List<PendingDeletion> _pathsToDelete = new List<PendingDeletion>();
        /// <summary>
        /// Absolute paths written by InstallAsync; because this is a set, writing the same path
        /// twice records it only once.
        /// </summary>
        private readonly HashSet<string> _installedPaths = new HashSet<string>();

        public IncrementalUpdateEngine(string rootPath, RequestFlags flags, string targetVersion) : base(rootPath, flags, targetVersion)
        {
            // Runs before any file is touched, with cleanAdditionalPaths passed as false.
            var cleanup = new UpdateEngineCleanup(rootPath, cleanAdditionalPaths: false);
            cleanup.Run();
        }

        public override async Task InstallAsync(string path, Stream dataStream, CancellationToken ct = default)
        {
            string absolutePath = Path.Combine(RootPath, path);
            // An existing file at the target is moved aside first, so Rollback can bring it back.
            DeleteAbsolute(absolutePath);

            string? dirName = Path.GetDirectoryName(absolutePath);
            if (dirName != null)
                Directory.CreateDirectory(dirName);

            Logger.Log($"Installation von {absolutePath}");
            // Recorded before writing, so that a rollback also removes a partly written file.
            _installedPaths.Add(absolutePath);
            using (var writer = File.Create(absolutePath))
                await dataStream.CopyToAsync(writer, 8192, ct);
        }

        public override void Delete(string path)
        {
            string absolutePath = Path.Combine(RootPath, path);
            DeleteAbsolute(absolutePath);
        }

        private void DeleteAbsolute(string absolutePath)
        {
            // If the file does not exist, nothing is moved and nothing is recorded for restore.
            SafeAccess.ValidatePath(absolutePath);

            if (!File.Exists(absolutePath))
                return;

            string tempPath = MoveToTemp(absolutePath);
            _pathsToDelete.Add(new PendingDeletion(absolutePath, tempPath));
        }

        /// <summary>
        /// Written files are deleted before the originals are moved back, because File.Move fails
        /// while the original path is still taken by the new file. The first failure throws at
        /// once, and each list is cleared only after its own loop has finished.
        /// </summary>
        public override void Rollback()
        {
            // remove all created files
            foreach (string installPath in _installedPaths)
            {
                SafeAccess.ValidatePath(installPath);

                try
                {
                    File.Delete(installPath);
                }
                catch (Exception exc)
                {
                    throw new ApplicationManagementException(ErrorCode.FileDeleteFailed, "Could not delete " + Path.GetFileName(installPath), exc);
                }
            }
            _installedPaths.Clear();

            // move all files back to their original location
            foreach (var deletion in _pathsToDelete)
            {
                SafeAccess.ValidatePath(deletion.CurrentPath);

                try
                {
                    File.Move(deletion.CurrentPath, deletion.OriginalPath);
                }
                catch (Exception exc)
                {
                    throw new ApplicationManagementException(ErrorCode.FileMoveFailed, "Could not move " + Path.GetFileName(deletion.CurrentPath) + " to " + Path.GetFileName(deletion.OriginalPath), exc);
                }
            }
            _pathsToDelete.Clear();
        }

        public override void Commit()
        {
            var dirNamesToBeCleared = new HashSet<string>();
            // Deleting the moved-aside files is best effort: each failure is logged and the loop
            // continues.
            foreach (var deletion in _pathsToDelete)
            {
                try
                {
                    SafeAccess.ValidatePath(deletion.CurrentPath);
                    Logger.Log("Löschen von " + deletion.CurrentPath);
                    File.Delete(deletion.CurrentPath);

                    string? dirName = Path.GetDirectoryName(deletion.CurrentPath);
                    if (dirName != null)
                        dirNamesToBeCleared.Add(dirName);
                }
                catch (Exception exc)
                {
                    Logger.Log(exc, "Datei " + deletion.CurrentPath + " konnte nicht gelöscht werden");
                }
            }

            // Only the direct parents of deleted temp files are checked, and a directory is
            // removed only when it has no entries left.
            foreach (string directory in dirNamesToBeCleared)
            {
                // directory empty?
                if (Directory.EnumerateFileSystemEntries(directory).Any())
                    continue;

                try
                {
                    Logger.Log("Löschen von Verzeichnis " + directory);
                    Directory.Delete(directory);
                }
                catch (Exception exc)
                {
                    Logger.Log(exc, "Verzeichnis " + directory + " konnte nicht gelöscht werden");
                }
            }
        }

        /// <summary>
        /// OriginalPath is where the file lived; CurrentPath is the temp name MoveToTemp gave it.
        /// </summary>
        private readonly struct PendingDeletion
        {
            public readonly string OriginalPath;
            public readonly string CurrentPath;

            public PendingDeletion(string originalPath, string currentPath)
            {
                OriginalPath = originalPath;
                CurrentPath  = currentPath;
            }
        }
    }
}
