/*
 * Windows implementation of the platform layer. Data and log folders sit under local application
 * data, and the install folder under the 64-bit Program Files. Machine-wide settings come from a
 * key under HKEY_LOCAL_MACHINE, while proxy settings are looked up per user first. Allowed profile
 * paths depend on rights: an administrator gets the roaming and local application data folders of
 * every profile found through WMI and the loaded registry hives, and anyone else only their own.
 * The Program Files path and the profiles root are read once, when the instance is built.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace Quanedex.ApplicationManagement.Platform
{
    public abstract partial class PlatformDependent
    {
        private class Windows : PlatformDependent
        {
            public override bool IsWindows => true;

            /// <summary>
            /// Only "exe" is tried, so a program name resolves to name.exe.
            /// </summary>
            public override string[] ValidExecutableExtensions { get; } = {"exe"};

            public override string TargetInstallPath => Path.Combine(_programFilesPath, "QUANEDEX");

            public override string GetExecutingPath()
            {
                return WindowsPInvokeUtils.GetModuleFileNameLongPath(System.IntPtr.Zero);
            }

            public override string GetLogDirectory(string dataDirectory)
            {
                // Logs go to a Log subfolder of the given data folder, for example
                // ...\QUANEDEX\ApplicationManagement\Log.
                return Path.Combine(dataDirectory, "Log");
            }

            public override string GetDataDirectory()
            {
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), PlatformDependent.WindowsDataDirRelativeToLocalAppData);
            }

            public override string GetCurrentUserIdentifier()
            {
                // Returns the current account's SID in string form.
                return WindowsIdentity.GetCurrent().User?.Value;
            }
            
            private static string GetProgramFilesPath()
            {
                // https://learn.microsoft.com/en-us/dotnet/api/system.environment.specialfolder#remarks
                if (!System.Environment.Is64BitProcess) {
                    var programFilesDir = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                        .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion")?.GetValue("ProgramFilesDir") as string;
                    if (programFilesDir != null) {
                        return programFilesDir;
                    }
                }

                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            }

            /// <summary>Liest die externe Konfiguration für allgemeine Einstellungen, die Admin-Nutzer treffen kann (siehe #44)</summary>
            public override string? GetGlobalConfigurationValue(string name)
            {
                // Example: ProxyUri is read from the current user's key first and falls back to
                // the machine key, while DisableAutoElevation is read from the machine key only.
                // Any registry value type is returned through ToString, and a missing key or value
                // gives null.
                if (name.StartsWith("Proxy"))
                {
                    // Proxy-Einstellungen sind auch als benutzerabhängige Optionen vorgesehen
                    using var userKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Quanedex\ApplicationManagement");
                    var value = userKey?.GetValue(name)?.ToString();
                    if (value != null)
                    {
                        return value;
                    }
                }

                using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quanedex\ApplicationManagement");
                return key?.GetValue(name)?.ToString();
            }
            
            private static string GetStaticUserProfilesDirectory()
            {
                // The stored value usually contains variables such as %SystemDrive%, hence the
                // expansion. An empty or missing value falls back to C:\Users.
                var value = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList")
                    ?.GetValue("ProfilesDirectory")?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    return System.Environment.ExpandEnvironmentVariables(value);
                }
                return @"C:\Users";
            }

            public override string GetUserProfilesDirectory()
            {
                return _userProfilesDirectory;
            }

            /// <summary>
            /// One non-special profile: its SID and its profile folder.
            /// </summary>
            private readonly struct UserInfo
            {
                public readonly string Sid;
                public readonly string UserProfilePath;

                public UserInfo(string sid, string userProfilePath)
                {
                    Sid = sid;
                    UserProfilePath = userProfilePath;
                }
            }

            private static IEnumerable<UserInfo> GetUsers()
            {
                // Special = FALSE leaves out system and service profiles. The query runs only when
                // the sequence is enumerated, and entries with an empty SID or path are dropped.
                using var profileQuery =
                    new ManagementObjectSearcher(
                        "SELECT LocalPath, SID FROM Win32_UserProfile WHERE Special = FALSE AND SID IS NOT NULL AND LocalPath IS NOT NULL");
                using var profiles = profileQuery.Get();
                foreach (var profile in profiles)
                {
                    using var profileObject = profile;
                    if (profile != null)
                    {
                        var sid = profile["SID"]?.ToString();
                        var path = profile["LocalPath"]?.ToString();
                        if (!string.IsNullOrEmpty(sid) && !string.IsNullOrEmpty(path))
                        {
                            yield return new UserInfo(sid, path);
                        }
                    }
                }
            }
            
            /// <summary>
            /// Reads folder locations from one user's User Shell Folders key and resolves them for
            /// that user rather than for the current process.
            /// </summary>
            private class UserShellFolders
            {
                public UserShellFolders(RegistryKey key, string profilePath)
                {
                    _key = key;
                    _profilePath = profilePath;
                }

                public string? GetPath(string userShellFolderName)
                {
                    // DoNotExpandEnvironmentNames keeps %USERPROFILE% raw. Letting the registry
                    // expand it would insert the current process's profile instead of the owner's.
                    var result = _key.GetValue(userShellFolderName, null, RegistryValueOptions.DoNotExpandEnvironmentNames)?.ToString();
                    if (string.IsNullOrEmpty(result))
                    {
                        return null;
                    }
                    
                    // Der Pfad steht immer in der REG_EXPAND_SZ mit rohem %USERPROFILE% (bzw. SystemDrive
                    // für Standardverzeichnisse).
                    result = StringUtils.ReplaceCaseInsensitive(result, "%USERPROFILE%", _profilePath);
                        
                    return System.Environment.ExpandEnvironmentVariables(result);
                }
                
                private readonly RegistryKey _key;
                private readonly string _profilePath;
            }
            
            private readonly struct AllowedUserShellFolder
            {
               public readonly string UserShellFolderName;
               public readonly System.Environment.SpecialFolder SpecialFolder;

               public AllowedUserShellFolder(string userShellFolderName, System.Environment.SpecialFolder specialFolder)
               {
                   UserShellFolderName = userShellFolderName;
                   SpecialFolder = specialFolder;
               }
            }
            
            /// <summary>
            /// Each entry pairs the registry value name used for other users with the special
            /// folder used for the current user, so both routes cover the same two folders.
            /// </summary>
            private static readonly AllowedUserShellFolder[] AllowedUserShellFolders = new[]
            {
                new AllowedUserShellFolder("AppData", System.Environment.SpecialFolder.ApplicationData),
                new AllowedUserShellFolder("Local AppData", System.Environment.SpecialFolder.LocalApplicationData)
            };
            
            private static UserShellFolders? GetUserShellFolders(UserInfo user)
            {
                // HKEY_USERS holds only loaded hives, so a user who is not signed in usually has
                // no key here and contributes no paths.
                var key = Registry.Users.OpenSubKey(user.Sid + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders");
                if (key == null)
                {
                    return null;
                }
                return new UserShellFolders(key, user.UserProfilePath);
            }

            /// <summary>
            /// Yields only resolved paths that are not empty; a user without the key yields
            /// nothing.
            /// </summary>
            private static IEnumerable<AllowedPathSpec> GetAllowedPathsForUser(UserInfo user)
            {
                var userShellFolders = GetUserShellFolders(user);
                if (userShellFolders == null)
                {
                    yield break;
                }

                foreach (var allowedShellFolder in AllowedUserShellFolders)
                {
                    var path = userShellFolders.GetPath(allowedShellFolder.UserShellFolderName);
                    if (!string.IsNullOrEmpty(path))
                    {
                        yield return new AllowedPathSpec(path);
                    }
                }
            }
            
            private static IEnumerable<AllowedPathSpec> GetAllowedPathsForCurrentUser()
            {
                foreach (var allowedShellFolder in AllowedUserShellFolders)
                {
                    // Needs no registry access, so this route works without administrator rights.
                    var path = System.Environment.GetFolderPath(allowedShellFolder.SpecialFolder);
                    yield return new AllowedPathSpec(path);
                }
            }

            public override IEnumerable<AllowedPathSpec> GetAllowedUserProfilePaths()
            {
                // The common desktop is always allowed, but only with the .lnk suffix, and this
                // entry comes first regardless of rights.
                yield return new AllowedPathSpec(System.Environment.GetFolderPath(System.Environment.SpecialFolder
                    .CommonDesktopDirectory), ".lnk");
                
                // The rights check runs when enumeration reaches this point, not when the method
                // is called.
                if (GetIsSuperUser())
                {
                    // Benutzerabhängige Pfade aus der Registrierung abrufen
                    foreach (var path in GetUsers().SelectMany(GetAllowedPathsForUser))
                    {
                        yield return path;
                    }
                }
                else
                {
                    // Benutzerabhängige Pfade ohne Registrierung ermitteln
                    foreach (var path in GetAllowedPathsForCurrentUser())
                    {
                        yield return path;
                    }
                }
            }

            public override IEnumerable<string> GetCurrentPath()
            {
                // Splits on ';' and drops empty entries; an unset PATH gives an empty sequence.
                return System.Environment.GetEnvironmentVariable("PATH")?.Split(new[]{';'}, System.StringSplitOptions.RemoveEmptyEntries) ?? Enumerable.Empty<string>();
            }

            public override IEnumerable<string> GetCommonApplicationInstallLocations()
            {
                // In a 32-bit process both ProgramFiles and ProgramFilesX86 give the x86 folder,
                // so the same folder can appear twice.
                yield return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                yield return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
                // MSI-Standardpfad Per-User
                yield return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            }

            public override IEnumerable<string> GetForbiddenPaths()
            {
                // Das Windows-Verzeichnis ist generell gesperrt
                yield return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
            }

            /// <summary>
            /// Field initializers run when the instance is built, which is on the first
            /// PlatformDependent.Get call, so the registry is read only once.
            /// </summary>
            private readonly string _programFilesPath = GetProgramFilesPath();
            
            /// <summary>
            /// The profiles root is also read once; later registry changes are not picked up.
            /// </summary>
            private readonly string _userProfilesDirectory = GetStaticUserProfilesDirectory();
            
            public override bool GetIsSuperUser()
            {
                // Disposes the token handle after the check. Under UAC, a non-elevated token of an
                // administrator does not hold the Administrator role, so this returns false there.
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    var principal = new WindowsPrincipal(identity);
                    return principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }

            public override ILauncherHelper? GetLauncherHelper()
            {
                return new WindowsLauncherHelper();
            }

            public override IUninstallEntryHelper? GetUninstallEntryHelper()
            {
                return new WindowsUninstallEntryHelper();
            }

            public override IProcessHelper? GetProcessHelper()
            {
                return new WindowsProcessHelper();
            }
            
            public override IFileSystemHelper? GetFileSystemHelper()
            {
                return new WindowsFileSystemHelper();
            }

            public override void RemoveRegistryKey(string path)
            {
                // The path is split with file-path helpers on backslashes:
                // HKEY_CURRENT_USER\Software\A\B gives parent HKEY_CURRENT_USER\Software\A and
                // child B.
                var parentName = System.IO.Path.GetDirectoryName(path);
                if (parentName == null)
                {
                    throw new System.InvalidOperationException("Ungültiger Registrypfad " + path);
                }

                var childName = System.IO.Path.GetFileName(path);

                using var parentKey = RegistryUtil.OpenKeyNamed(parentName, true);
                // A missing parent means there is nothing to delete, so the method returns
                // quietly.
                if (parentKey == null)
                {
                    return;
                }
                
                // The check uses the opened key's own Name, so a root spelled in any letter case
                // reaches validation in its canonical form.
                SafeAccess.ValidateRegistryKey(System.IO.Path.Combine(parentKey.Name, childName));
                // With throwOnMissingSubKey false, a missing child is not an error; otherwise the
                // whole subtree is removed.
                parentKey.DeleteSubKeyTree(childName, false);
            }
        }
    }
}
