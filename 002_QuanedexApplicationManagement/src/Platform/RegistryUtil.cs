/*
 * Opens a registry key from a full textual path whose first segment names a predefined root, so
 * callers can keep keys as plain strings.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>
    /// Hilfsfunktionen für die Registrierung.
    /// </summary>
    public class RegistryUtil
    {
        private static readonly Dictionary<string, RegistryKey> KeyMappings = new Dictionary<string, RegistryKey>
        {
            {"HKEY_CLASSES_ROOT", Registry.ClassesRoot},
            {"HKEY_CURRENT_USER", Registry.CurrentUser},
            {"HKEY_CURRENT_CONFIG", Registry.CurrentConfig},
            {"HKEY_LOCAL_MACHINE", Registry.LocalMachine},
            {"HKEY_PERFORMANCE_DATA", Registry.PerformanceData},
            {"HKEY_USERS", Registry.Users}
        };

        /// <summary>Öffnet den Registry-Schlüssel anhand des Namens</summary>
        public static RegistryKey OpenKeyNamed(string name, bool writable)
        {
            var firstSeparatorIndex = name.IndexOf('\\');
            var rootName = firstSeparatorIndex != -1 ? name.Substring(0, firstSeparatorIndex) : name;
            // The root is matched regardless of letter case by upper-casing it.
            // hkey_local_machine\Software works, but short forms such as HKLM are not in the table
            // and raise InvalidInput.
            if (!KeyMappings.TryGetValue(rootName.ToUpperInvariant(), out var rootKey))
            {
                throw new ApplicationManagementException(ErrorCode.InvalidInput,
                    "Ungültiger Registry-Schlüssel " + name, null);
            }

            var subKeyPath = firstSeparatorIndex != -1 ? name.Substring(firstSeparatorIndex + 1) : string.Empty;
            // A bare root name returns the shared root key itself, and writable has no effect
            // then.
            if (subKeyPath.Length == 0)
            {
                return rootKey;
            }
            
            // OpenSubKey returns null when the subkey does not exist, so callers must handle null.
            return rootKey.OpenSubKey(subKeyPath, writable);
        }
    }
}
