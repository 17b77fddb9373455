/*
 * Uninstalls an application from its root folder in a fixed order. Leftover temp files are cleaned
 * first, then the version info's BeforeUninstall commands run while the installed files still
 * exist. Next, shortcuts and file associations are removed, the listed installed files and the
 * folders they leave empty are deleted, and the version info file is deleted. The application is
 * then dropped from the target list held by InvocationInfo and the operating system is notified.
 * Last, the engine is disposed so its lock file is released, and PerformFinalRootPathCleanup
 * removes the ownership marker and the root folder when nothing foreign remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Quanedex.ApplicationManagement.Verctl;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Update
{
    public class Uninstaller : BaseEngine
    {
        private readonly InvocationInfo _info;
        private readonly Application _application;
        private readonly Configuration.VersionInfoType _versionInfo;

        /// <summary>
        /// Used only by RemoveInstalledFiles, to keep the upward walk over empty folders inside
        /// RootPath.
        /// </summary>
        private readonly IFileSystemHelper _fsHelper = PlatformDependent.Get().GetFileSystemHelper();

        public Uninstaller(InvocationInfo info, RequestFlags flags, Application application) : base(application.RootPath, flags)
        {
            _info = info;
            _application = application;

            // Construction fails with InvalidVersionInfo when the application has no version info,
            // so UninstallAsync and the helpers can read _versionInfo without null checks.
            _versionInfo = _application.VersionInfo ?? throw new ApplicationManagementException(
                ErrorCode.InvalidVersionInfo, "Versions-Info nicht gefunden");
        }

        /// <summary>
        /// Receiver for status updates; UninstallAsync and both helpers each wrap it in their own
        /// TargetedProgress for the application's root path.
        /// </summary>
        public IProgress<TaskStatus> Progress { get; set; }

        /// <summary>
        /// Deinstalliert die aktuelle Version der Zielanwendung.
        /// </summary>
        public async Task UninstallAsync()
        {
            var progressReporter = new TargetedProgress(Progress, TaskStatusOperation.Installation, _application.RootPath);
            progressReporter.Report(new StatusAndProgress("Starte Deinstallation"));

            // Run the clean-up steps possibly left behind
            new UpdateEngineCleanup(RootPath, true).Run();

            // Führe "BeforeUninstall"-Kommandos aus
            if (_versionInfo.BeforeUninstall != null)
                foreach (var command in _versionInfo.BeforeUninstall)
                    await ExecuteCommandAsync(command.Path, command.Arguments, command.FailSilently, progressReporter);

            // Entferne Verknüpfungen und registrierte Dateiassoziationen
            RemoveAdditionalInstallElements();

            // Entferne installierte Dateien nach Liste
            if (_versionInfo.InstalledFiles != null)
                RemoveInstalledFiles(_versionInfo.InstalledFiles);

            // Lösche Versions-Info
            try
            {
                // Validation and deletion share one try block, so a failure in either is only
                // logged and the uninstall still goes on.
                SafeAccess.ValidatePath(_application.VersionInfoPath);
                File.Delete(_application.VersionInfoPath);
            }
            catch (Exception e)
            {
                Logger.Log(e, "Konnte Versions-Info unter " + _application.VersionInfoPath + " nicht löschen");
            }

            // Wenn die Deinstallation lokal erfolgt ist, muss die Applikation aus der Targetliste entfernt und die Verknüpfungen gelöscht werden
            if (!_info.RemoveAvailableApplication(RootPath))
            {
                // RemoveAvailableApplication returns false when no target configuration is loaded
                // or when its file no longer exists to be rewritten.
                Logger.Log("Die Applikation wurde nicht aus der Target-Liste entfernt, da die Programmverwaltung nicht installiert ist");
            }

            // Benachrichtige Betriebssystem über Änderung von Programmverknüpfungen
            PlatformDependent.Get().GetLauncherHelper()?.NotifyOperatingSystem();

            // Lösche nun leeres Verzeichnis
            if (Directory.Exists(RootPath))
            {
                // The engine's lock file would keep the folder from being empty.
                Dispose();
                // Reached only if the root still exists; it may still hold files that were not
                // listed in the version info.
                PerformFinalRootPathCleanup(RootPath);
            }

            progressReporter.Report(new StatusAndProgress("Fertig."));
        }

        /// <summary>
        /// Static, so it needs nothing but a root path. Files that InstallationTargetPathCheck
        /// allows are ignored when deciding whether foreign files remain, and only when none remain
        /// is the ownership marker removed. The folder is deleted recursively only if no file at
        /// all is left, so a kept marker or an allowed file also keeps the folder.
        /// </summary>
        public static void PerformFinalRootPathCleanup(string rootPath)
        {
            new UpdateEngineCleanup(rootPath, true).Run();

            var remainingFiles = Directory.EnumerateFiles(rootPath, "*", SearchOption.AllDirectories)
                .Where(path => !InstallationTargetPathCheck.IsAllowedFileInInstallationTargetPath(path))
                .ToList();
            if (remainingFiles.Count > 0)
            {
                foreach (var path in remainingFiles)
                {
                    Logger.Log("Warnung: Übriggebliebene Datei nach Deinstallation: " + path);
                }

                Logger.Log("Ordnermarkierung wird wegen übriggebliebener Dateien beibehalten");
            }
            else
            {
                // Wenn keine "fremden" Dateien mehr übrig sind, dann entferne die Markierung
                VerctlManagedMarker.Unmark(rootPath);
            }

            // Without files, only empty folders can be left below the root.
            if (!Directory.EnumerateFiles(rootPath, "*", SearchOption.AllDirectories).Any())
                Directory.Delete(rootPath, true);
        }

        /// <summary>
        /// Deletes each listed file that lies inside the root and records the folders of the files
        /// it deleted. It then deletes those folders bottom-up while they are empty, climbing to
        /// their parents. Files that are listed but already missing are skipped without logging.
        /// </summary>
        private void RemoveInstalledFiles(IReadOnlyCollection<Configuration.InstalledFileType> files)
        {
            var progressReporter = new TargetedProgress(Progress, TaskStatusOperation.Installation, _application.RootPath);

            var changedDirectories = new HashSet<string>();

            int processed = 0;
            foreach (var f in files)
            {
                // Progress is computed before the increment: with 4 files the reports are 0, 25,
                // 50 and 75 percent.
                progressReporter.Report(new StatusAndProgress("Dateien werden entfernt", (int)(processed++ / (float)files.Count * 100)));

                // Path.Combine returns f.Path itself when it is rooted, so absolute entries reach
                // the root check below unchanged.
                var filePath = Path.Combine(_application.RootPath, f.Path);
                if (!IsWithinRootPath(filePath))
                {
                    Logger.Log("Datei " + filePath + " liegt außerhalb des Anwendungsverzeichnisses und wird übersprungen");
                    continue;
                }

                if (File.Exists(filePath))
                {
                    Logger.Log("Löschen von " + filePath);
                    SafeAccess.ValidatePath(filePath);
                    try
                    {
                        File.Delete(filePath);
                        var dir = Path.GetDirectoryName(filePath);
                        if (dir != null)
                            changedDirectories.Add(dir);
                    }
                    catch (Exception e)
                    {
                        Logger.Log(e, "Datei " + filePath + " konnte nicht gelöscht werden, verschiebe nach Temp");
                        // The folder of a file moved to temp is not recorded, so that folder is
                        // not considered for removal.
                        MoveToTemp(filePath);
                    }
                }
            }

            // The Stack constructor pushes in the given order, so the longest and therefore
            // deepest paths are popped first; root/a/b is handled before root/a.
            var directoryDeleteQueue = new Stack<string>(changedDirectories.OrderBy(x => x.Length));
            while (directoryDeleteQueue.Count > 0)
            {
                var dir = directoryDeleteQueue.Pop();
                try
                {
                    if (!Directory.Exists(dir))
                        continue; // Wird evtl. Obsolet

                    // The upward walk stops at the first folder that the helper does not report as
                    // contained in RootPath.
                    if (!_fsHelper.DirectoryIsContained(RootPath, dir))
                        continue; // Meistens, oder immer der Fall, außer in hochsensiblen Ordnern

                    // Only empty folders are deleted; a folder still holding any file or subfolder
                    // ends its branch of the walk.
                    if (!Directory.EnumerateFileSystemEntries(dir).Any())
                    {
                        Logger.Log("Löschen von Verzeichnis " + dir);
                        Directory.Delete(dir);

                        // Löschvorgang im nächsten Verzeichnis fortsetzen
                        var parentDir = Path.GetDirectoryName(dir);
                        // Pushing the parent lets the walk climb, since emptying root/a/b makes
                        // root/a a candidate. A parent can be pushed more than once, and the
                        // Exists check above skips it once it is gone.
                        if (parentDir != null)
                            directoryDeleteQueue.Push(parentDir);
                    }
                }
                catch (Exception e)
                {
                    // A failure on one folder is logged and the remaining folders are still
                    // processed.
                    Logger.Log(e, "Verzeichnis " + dir + " konnte nicht gelöscht werden");
                }
            }
        }

        /// <summary>
        /// Appends one separator to the normalized root before the prefix test. For root C:\App,
        /// the path C:\App2\x is rejected and C:\App\x is accepted. The root itself and paths that
        /// leave it through .. are rejected as well, and letter case is ignored.
        /// </summary>
        private bool IsWithinRootPath(string path)
        {
            var root = Path.GetFullPath(_application.RootPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Hands the previously installed shortcuts and associations to AdditionalInstallElements
        /// and calls RemoveObsolete without registering any current items.
        /// </summary>
        private void RemoveAdditionalInstallElements()
        {
            var progressReporter = new TargetedProgress(Progress, TaskStatusOperation.Installation, _application.RootPath);

            // This is the only progress report of this step, and it reports 0 percent.
            progressReporter.Report(new StatusAndProgress("Verknüpfungen und Assoziationen werden entfernt", 0));
            var installer = new AdditionalInstallElements();
            if (_versionInfo.InstalledAdditionalItems != null)
                installer.AddPreviousItemList(_versionInfo.InstalledAdditionalItems);
            installer.RemoveObsolete();
        }
    }
}
