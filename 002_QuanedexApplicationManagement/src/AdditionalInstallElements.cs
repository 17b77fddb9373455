/*
 * Tracks the extra files and registry keys an install leaves behind by comparing the set stored
 * from the previous install with the set gathered during the current run. A caller loads the
 * stored items with AddPreviousItemList and records each file or key the current install creates
 * with AddFilePath and AddRegistryKeyPath. After that it calls RemoveObsolete to delete what only
 * the previous install had, or Undo to delete what only the current run added. GetCurrentItemList
 * turns the current sets back into items for storing. Deletion failures are logged and never
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement
{
    public class AdditionalInstallElements
    {
        /// <summary>
        /// Previous sets hold what the stored item list reported and current sets hold what this
        /// run recorded; repeated paths collapse into one entry because these are hash sets.
        /// </summary>
        private readonly HashSet<string> _previousAdditionalFileSet= new HashSet<string>();
        private readonly HashSet<string> _currentAdditionalFileSet= new HashSet<string>();

        private readonly HashSet<string> _previousAdditionalRegistryKeySet= new HashSet<string>();
        private readonly HashSet<string> _currentAdditionalRegistryKeySet = new HashSet<string>();

        /// <summary>
        /// Sorts each stored item into the file or registry set by its runtime type; any other type
        /// throws InvalidInputException, and items added before it stay in the sets.
        /// </summary>
        public void AddPreviousItemList(
            IEnumerable<IInstalledAdditionalItem> previousItems)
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
                        throw new InvalidInputException("Unbekannter Elementtyp");
                }
            }
        }

        /// <summary>
        /// Files come first, then registry keys; when both sets are empty the result is null rather
        /// than an empty list, so callers must handle null.
        /// </summary>
        public List<IInstalledAdditionalItem> GetCurrentItemList()
        {
            var result = new List<IInstalledAdditionalItem>();

            foreach (var fileName in _currentAdditionalFileSet)
            {
                result.Add(new InstalledAdditionalFileType(fileName));
            }

            foreach (var registryKeyName in _currentAdditionalRegistryKeySet)
            {
                result.Add(new InstalledRegistryKeyType(registryKeyName));
            }

            return result.Count == 0 ? null : result;
        }

        public void AddFilePath(string path)
        {
            _currentAdditionalFileSet.Add(path);
        }

        public void AddRegistryKeyPath(string path)
        {
            _currentAdditionalRegistryKeySet.Add(path);
        }

        /// <summary>
        /// Builds a new set each call, leaving the fields unchanged. Example: previous {a, b} and
        /// current {b, c} give {a}.
        /// </summary>
        public IEnumerable<string> GetObsoleteFilePaths()
        {
            var obsoleteFiles = new HashSet<string>(_previousAdditionalFileSet);

            obsoleteFiles.ExceptWith(_currentAdditionalFileSet);

            return obsoleteFiles;
        }

        public IEnumerable<string> GetObsoleteRegistryKeyPaths()
        {
            var obsoleteKeys = new HashSet<string>(_previousAdditionalRegistryKeySet);

            obsoleteKeys.ExceptWith(_currentAdditionalRegistryKeySet);

            return obsoleteKeys;
        }

        /// <summary>
        /// The reverse of RemoveObsolete: only what this run added and the previous install lacked
        /// is deleted, so shared items survive. With previous {a, b} and current {b, c}, only c is
        /// removed.
        /// </summary>
        public void Undo()
        {
            var obsoleteFiles = new HashSet<string>(_currentAdditionalFileSet);
            obsoleteFiles.ExceptWith(_previousAdditionalFileSet);

            foreach (var path in obsoleteFiles)
            {
                RemoveObsoleteFile(path);
            }

            var obsoleteRegKeys = new HashSet<string>(_currentAdditionalRegistryKeySet);
            obsoleteRegKeys.ExceptWith(_previousAdditionalRegistryKeySet);

            foreach (var path in obsoleteRegKeys)
            {
                RemoveObsoleteRegistryKey(path);
            }
        }

        /// <summary>
        /// Both loops always run to the end even when single deletions fail, since the helpers
        /// catch and log every exception.
        /// </summary>
        public void RemoveObsolete()
        {
            foreach (var path in GetObsoleteFilePaths())
            {
                RemoveObsoleteFile(path);
            }

            foreach (var path in GetObsoleteRegistryKeyPaths())
            {
                RemoveObsoleteRegistryKey(path);
            }
        }


        /// <summary>
        /// Validation runs before the existence check; if it throws, the catch logs it and the file
        /// stays in place.
        /// </summary>
        static void RemoveObsoleteFile(string path)
        {
            try
            {
                Logger.Log("Löschen von " + path);
                SafeAccess.ValidatePath(path, false);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                // Fehler treten leicht auf und sollen nicht die Abbildung von Programmversionen
                // verhindern. Routinemäßige Meldungen sollen nicht als Warnung protokolliert werden.
                Logger.Log(ex, "Datei " + path + " konnte nicht gelöscht werden");
            }
        }

        /// <summary>
        /// Follows the same pattern as file removal: the key is validated first and then removed
        /// through the object returned by PlatformDependent.Get().
        /// </summary>
        static void RemoveObsoleteRegistryKey(string path)
        {
            try
            {
                Logger.Log("Löschen von Registrierungsschlüssel " + path);
                SafeAccess.ValidateRegistryKey(path);
                PlatformDependent.Get().RemoveRegistryKey(path);
            }
            catch (Exception ex)
            {
                // Fehler treten leicht auf und sollen nicht die Abbildung von Programmversionen
                // verhindern. Routinemäßige Meldungen sollen nicht als Warnung protokolliert werden.
                Logger.Log(ex, "Registrierungsschlüssel " + path + " konnte nicht gelöscht werden");
            }
        }
    }
}
