/*
 * Unix implementation of the platform layer. It uses fixed folders under /opt, /var and /var/log,
 * reads the effective user id through libc, derives allowed paths from /etc/passwd and reads
 * settings from a key=value file once, on the first lookup. The launcher, uninstall-entry and
 * process helpers are absent, and registry removal does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Quanedex.ApplicationManagement.Platform
{
    public abstract partial class PlatformDependent
    {
        private class Unix : PlatformDependent
        {
            public override bool IsWindows => false;

            /// <summary>
            /// The null entry makes ApplicationFinder try the bare program name first, then the
            /// name with .exe.
            /// </summary>
            public override string[] ValidExecutableExtensions { get; } = {null, "exe"};

            public override string TargetInstallPath => "/opt/quanedex";

            public Unix()
            {
                // The configuration file is read on the first GetGlobalConfigurationValue call and
                // kept, so edits made after that are not seen by this instance.
                _globalConfiguration = new Lazy<Dictionary<string, string>>(ReadGlobalConfiguration);
            }
            
            public override string GetExecutingPath()
            {
                return Assembly.GetEntryAssembly()?.Location;
            }

            public override string GetLogDirectory(string dataDirectory)
            {
                return "/var/log/quanedex-appmg";
            }

            public override string GetDataDirectory()
            {
                // Konfigurationsdateien etc. für die Appmg selbst sind statisch;
                // veränderliche Daten (Backups, Logs etc.) liegen im Datenverzeichnis.
                return "/var/quanedex-appmg/data";
            }

            public override string GetCurrentUserIdentifier()
            {
                // Returns the effective user id as a decimal string, for example "0" for root.
                return geteuid().ToString();
            }

            public override string GetUserProfilesDirectory()
            {
                return "/home";
            }

            private static readonly string[] HomeDirAllowedPaths = new[]
            {
                ".config", // XDG Config
            };

            /// <summary>
            /// Reads /etc/passwd on every enumeration and yields home/.config for each account that
            /// can log in. Example: the line user:x:1000:1000::/home/user:/bin/bash gives
            /// /home/user/.config.
            /// </summary>
            public override IEnumerable<AllowedPathSpec> GetAllowedUserProfilePaths()
            {
                foreach(var line in File.ReadAllLines("/etc/passwd"))
                {
                    var comps = line.Split(':');
                    // Format: 1 Benutzer, 2 unbenutzt, 3 ID, 4 Primäre Gruppe, 5 Vollständiger Name, 6 Home directory, 7 Shell
                    if(comps.Length >= 7)
                    {
                        var homeDir = comps[5];
                        // Login muss möglich sein
                        var shell = comps[6];
                        // These are substring tests, so /usr/sbin/nologin and /bin/false both
                        // exclude the account, as does any shell path containing those words.
                        if(!shell.Contains("nologin") && !shell.Contains("false"))
                        {
                            // Nur absolute Home-Verzeichnisse berücksichtigen
                            if (homeDir.Length >= 2 && homeDir[0] == '/')
                            {
                                // Reached only for absolute home folders longer than "/", so a
                                // home of exactly "/" adds nothing.
                                foreach(var allowedSubDir in HomeDirAllowedPaths)
                                {
                                    yield return new AllowedPathSpec(Path.Combine(homeDir, allowedSubDir));
                                }
                            }
                        }
                    }
                }
            }

            public override IEnumerable<string> GetCurrentPath()
            {
                // Splits PATH on ':' and drops empty entries; an unset PATH gives an empty
                // sequence.
                return Environment.GetEnvironmentVariable("PATH")?.Split(new[]{':'}, StringSplitOptions.RemoveEmptyEntries) ?? Enumerable.Empty<string>();
            }

            public override IEnumerable<string> GetCommonApplicationInstallLocations()
            {
                yield return "/opt";
            }
            
            public override IEnumerable<string> GetForbiddenPaths()
            {
                // Systempfade sind generell gesperrt
                yield return "/usr";
                yield return "/etc";
                yield return "/sys";
                yield return "/proc";
                yield return "/dev";
                yield return "/bin";
                yield return "/sbin";
            }
            
            /// <summary>
            /// Calls into the C library for the effective user id rather than the real one, so a
            /// setuid process is judged by its effective user.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("libc")]
            private static extern uint geteuid();

            public override bool GetIsSuperUser()
            {
                // Superuser means effective uid 0.
                return geteuid() == 0;
            }

            public override ILauncherHelper? GetLauncherHelper()
            {
                return null;
            }

            public override IUninstallEntryHelper? GetUninstallEntryHelper()
            {
                return null;
            }

            public override IProcessHelper? GetProcessHelper()
            {
                // Keine Prozessprüfung unter Linux über Appmg bisher
                return null;
            }
            
            public override IFileSystemHelper? GetFileSystemHelper()
            {
                return new UnixFileSystemHelper();
            }
            
            public override void RemoveRegistryKey(string path)
            {
                // Existiert nur unter Windows
            }
            
            private readonly Lazy<Dictionary<string, string>> _globalConfiguration;
            private const string GlobalConfigurationPath = "/etc/quanedex-appmg.conf";

            /// <summary>
            /// Returns null for a missing key. A key written without '=' returns an empty string.
            /// </summary>
            public override string? GetGlobalConfigurationValue(string name)
            {
                if (_globalConfiguration.Value.TryGetValue(name, out var value))
                {
                    return value;
                }

                return null;
            }

            /// <summary>
            /// A missing file gives an empty dictionary, so every lookup returns null.
            /// </summary>
            private Dictionary<string, string> ReadGlobalConfiguration()
            {
                var result = new Dictionary<string, string>();
                if (File.Exists(GlobalConfigurationPath))
                {
                    var lines = File.ReadAllLines(GlobalConfigurationPath, System.Text.Encoding.UTF8);

                    foreach (var rawLine in lines)
                    {
                        var line = rawLine.Trim();
                        // Only whole-line comments are recognised, after trimming; a '#' later in
                        // a line stays part of the value.
                        if (line.StartsWith("#"))
                        {
                            continue;
                        }

                        // Splits at the first '=' without trimming either side.
                        // "DisableAutoElevation=1" gives key DisableAutoElevation and value 1,
                        // while "A = b" gives key "A " and value " b". A line without '=',
                        // including an empty line, becomes a key with an empty value.
                        var equalsIndex = line.IndexOf('=');
                        var key = equalsIndex != -1 ? line.Substring(0, equalsIndex) : line;
                        var value = equalsIndex != -1 ? line.Substring(equalsIndex + 1) : string.Empty;
                        // Indexer assignment lets a later line with the same key override an
                        // earlier one instead of throwing.
                        result[key] = value;
                    }
                }

                return result;
            }
        }
    }
}
