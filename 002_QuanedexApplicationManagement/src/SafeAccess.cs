/*
 * Decides whether the agent may write to a file-system path or registry key. A path is judged by
 * its directory: it is refused inside any forbidden platform directory, and inside the user
 * profiles root it is allowed only under an allowlisted path with that entry's optional suffix.
 * Registry keys pass only under two prefixes. Approved values go into process-wide caches that are
 * checked first, and the Validate methods throw SecurityViolation on refusal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement;

public static class SafeAccess
{
    /// <summary>
    /// Only approvals are cached, and none are ever removed; entries are exact case-sensitive
    /// strings, so other spellings of one path are checked again.
    /// </summary>
    private static readonly HashSet<string> CachedValidPaths = new();
    private static readonly HashSet<string> CachedValidRegistryKeys = new();

    public static void ValidatePath(string path, bool isDirectory = false)
    {
        if (!IsPathValid(path, isDirectory))
        {
            ThrowBlockedPath(path);
        }
    }

    public static bool IsPathValid(string path, bool isDirectory)
    {
        lock (CachedValidPaths)
        {
            if (CachedValidPaths.Contains(path))
            {
                return true;
            }
        }

        var platform = PlatformDependent.Get();
        var fsHelper = platform.GetFileSystemHelper();

        // For a file, its directory is tested, e.g. C:\Tools\app.exe is tested as C:\Tools; a root
        // such as C:\ has no directory and throws.
        var dirPath = isDirectory
            ? path
            : Path.GetDirectoryName(path) ?? throw new Exception("Ungültiger Pfad " + path);

        // Schreiben in verbotene Verzeichnisse wird IMMER blockiert
        foreach (var untouchable in platform.GetForbiddenPaths())
        {
            if (fsHelper.DirectoryIsContained(untouchable, dirPath))
            {
                return false;
            }
        }

        // Innerhalb der Benutzerprofile darf nur in erlaubte Pfade geschrieben werden
        var userProfileDir = platform.GetUserProfilesDirectory();
        // Outside the profiles root this test is skipped. Inside it, some allowlist entry must
        // contain the directory and, if that entry has a RequiredSuffix, the full path must end
        // with it, ignoring case.
        if (fsHelper.DirectoryIsContained(userProfileDir, dirPath) &&
            !platform.GetAllowedUserProfilePaths().Any(x => fsHelper.DirectoryIsContained(x.Path, dirPath) &&
                                                            (x.RequiredSuffix == null || path.EndsWith(x.RequiredSuffix, StringComparison.OrdinalIgnoreCase))))
        {
            return false;
        }

        lock (CachedValidPaths)
        {
            CachedValidPaths.Add(path);
        }

        return true;
    }
        
    public static void ValidateRegistryKey(string name)
    {
        if (!IsRegistryKeyValid(name))
        {
            ThrowBlockedRegKey(name);
        }
    }

    public static bool IsRegistryKeyValid(string name)
    {
        lock (CachedValidRegistryKeys)
        {
            if (CachedValidRegistryKeys.Contains(name))
            {
                return true;
            }
        }

        // Only the first prefix ignores case; the second uses a case-sensitive culture comparison,
        // so a lowercase hkey_local_machine key is refused.
        var ok = name.StartsWith("HKEY_CLASSES_ROOT", StringComparison.InvariantCultureIgnoreCase);
        ok |= name.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\");

        if (!ok)
        {
            return false;
        }

        lock (CachedValidRegistryKeys)
        {
            CachedValidRegistryKeys.Add(name);
        }

        return true;
    }

    private static void ThrowBlockedPath(string path)
    {
        throw new ApplicationManagementException(ErrorCode.SecurityViolation, "Der Pfad " + path + " wurde durch die Sicherheitsrichtlinie blockiert");
    }

    private static void ThrowBlockedRegKey(string path)
    {
        throw new ApplicationManagementException(ErrorCode.SecurityViolation, "Der Registrierungsschlüssel " + path + " wurde durch die Sicherheitsrichtlinie blockiert");
    }
}
