/*
 * Tracks the extra files and registry keys an installation owns. It compares the set recorded by
 * an earlier installation with the set added in the current run, so either side can be deleted.
 * Callers load earlier items with AddPreviousItemList and record new paths with AddFilePath and
 * AddRegistryKeyPath. RemoveObsolete then deletes what the earlier state had and the current one
 * lacks, while Undo deletes what only the current state added. GetCurrentItemList builds the list
 * to store for the next run, and every single deletion logs and swallows its own error.
 */
using System;
using System.Collections.Generic;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement
{
    public class AdditionalInstallElements
    {
        /// <summary>
        /// Previous sets are filled only by AddPreviousItemList and current sets only by the
        /// Add*Path methods. The default string comparer is used, so paths that differ only in case
        /// count as separate entries.
        /// </summary>
        private readonly HashSet<string> _previousAdditionalFileSet = new();
        private readonly HashSet<string> _currentAdditionalFileSet = new();
        private readonly HashSet<string> _previousAdditionalRegistryKeySet = new();
        private readonly HashSet<string> _currentAdditionalRegistryKeySet = new();

        public void AddPreviousItemList(IEnumerable<IInstalledAdditionalItem> previousItems)
        {
            foreach (var item in previousItems)
            {
                switch (item)
                {
                    case InstalledAdditionalFileType fileType:
                        _previousAdditionalFileSet.Add(fileType.Path);
                        break;
                    
                    case InstalledRegistryKeyType regKeyType:
                        _previousAdditionalRegistryKeySet.Add(regKeyType.Path);
                        break;
                    
                    default:
                        // Throws on the first item of an unknown type, and items earlier in the
                        // sequence stay recorded. Duplicate paths collapse into one set entry.
                        throw new InvalidInputException("Unbekannter Elementtyp");
                }
            }
        }

        public List<IInstalledAdditionalItem> GetCurrentItemList()
        {
            List<IInstalledAdditionalItem> items = new();

            foreach (string path in _currentAdditionalFileSet)
                items.Add(new InstalledAdditionalFileType(path));

            foreach (string path in _currentAdditionalRegistryKeySet)
                items.Add(new InstalledRegistryKeyType(path));

            // Returns null rather than an empty list when nothing was recorded. File items come
            // before registry key items.
            return items.Count != 0 ? items : null;
        }

        public void AddFilePath(string path) => _currentAdditionalFileSet.Add(path);

        public void AddRegistryKeyPath(string path) => _currentAdditionalRegistryKeySet.Add(path);

        public IEnumerable<string> GetObsoleteFilePaths()
        {
            HashSet<string> obsolete = new(_previousAdditionalFileSet);
            // Previous minus current: previous {a, b} with current {b, c} gives {a}.
            obsolete.ExceptWith(_currentAdditionalFileSet);

            return obsolete;
        }

        public IEnumerable<string> GetObsoleteRegistryKeyPaths()
        {
            HashSet<string> obsolete = new(_previousAdditionalRegistryKeySet);
            obsolete.ExceptWith(_currentAdditionalRegistryKeySet);

            return obsolete;
        }

        public void Undo()
        {
            HashSet<string> obsoleteFiles = new(_currentAdditionalFileSet);
            // The reverse of the obsolete calculation, current minus previous: previous {a, b}
            // with current {b, c} removes only {c}, so anything the earlier install already owned
            // survives a rollback.
            obsoleteFiles.ExceptWith(_previousAdditionalFileSet);

            foreach (string path in obsoleteFiles)
                RemoveObsoleteFile(path);

            HashSet<string> obsoleteRegKeys = new(_currentAdditionalRegistryKeySet);
            obsoleteRegKeys.ExceptWith(_previousAdditionalRegistryKeySet);

            foreach (string path in obsoleteRegKeys)
                RemoveObsoleteRegistryKey(path);
        }

        public void RemoveObsolete()
        {
            foreach (string path in GetObsoleteFilePaths())
                RemoveObsoleteFile(path);

            foreach (string path in GetObsoleteRegistryKeyPaths())
                RemoveObsoleteRegistryKey(path);
        }

        private void RemoveObsoleteFile(string path)
        {
            try
            {
                Logger.Log("Löschen von " + path);
                // A failure in validation or deletion is logged and swallowed, so the remaining
                // paths are still processed. A file that no longer exists is skipped without
                // error.
                SafeAccess.ValidatePath(path);

                if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            }
            catch (Exception e)
            {
                Logger.Log(e, "Datei " + path + " konnte nicht gelöscht werden");
            }
        }

        private void RemoveObsoleteRegistryKey(string path)
        {
            try
            {
                Logger.Log("Löschen von Registrierungsschlüssel " + path);
                SafeAccess.ValidateRegistryKey(path);
                // Removal is delegated to the platform layer after validation; errors are handled
                // as for files.
                PlatformDependent.Get().RemoveRegistryKey(path);
            }
            catch (Exception e)
            {
                Logger.Log(e, "Registrierungsschlüssel " + path + " konnte nicht gelöscht werden");
            }
        }
    }
}
