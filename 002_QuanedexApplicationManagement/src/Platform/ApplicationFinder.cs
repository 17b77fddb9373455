/*
 * Finds the full path of an executable once, on first use, and keeps the answer. A finder either
 * takes a fixed path, which only has to exist, or a program name plus a list of folders. With a
 * name, the machine-wide setting named Path_ plus the name wins if it points at an existing file.
 * Otherwise every folder is tried with each executable extension of the current platform.
 * Subclasses supply their own folder lists, and GetDebugPaths lists build output folders under the
 * solution root, newest framework first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>
    /// Versucht, den Pfad des angegebenen Programms zu finden.
    /// </summary>
    public class ApplicationFinder
    {
        /// <summary>
        /// Holds the search result, where null means nothing was found. Because it is lazy, no
        /// registry, file or log access happens until Found or Path is first read, and the search
        /// then runs only once.
        /// </summary>
        private readonly Lazy<string?> _foundPath;

        public ApplicationFinder(string applicationName, params string[] searchDirectories)
            : this(applicationName, (IEnumerable<string>)searchDirectories)
        {
        }
        
        public ApplicationFinder(string applicationName, IEnumerable<string> searchDirectories)
        {
            _foundPath = new Lazy<string?>(() => FindPath(applicationName, searchDirectories));
        }
        
        public ApplicationFinder(string applicationPath)
        {
            // Skips the configuration lookup and the folder search: the given path is accepted
            // only if the file exists when first asked.
            _foundPath = new Lazy<string?>(() => File.Exists(applicationPath) ? applicationPath : null);
        }
        
        public bool Found => _foundPath.Value != null;

        /// <summary>
        /// Gives an empty string instead of null when nothing was found, so callers should check
        /// Found first.
        /// </summary>
        public string Path => _foundPath.Value ?? string.Empty;
        
        /// <summary>
        /// Being an iterator, none of this runs until the sequence is enumerated. With no solution
        /// root or no bin\Debug folder, the sequence is simply empty.
        /// </summary>
        protected static IEnumerable<string> GetDebugPaths(string projectName)
        {
            var solutionRoot = GetSolutionRoot();
            if (solutionRoot == null)
            {
                yield break;
            }
            
            var debugBase = System.IO.Path.Combine(solutionRoot, projectName, "bin", "Debug");
            if (!Directory.Exists(debugBase))
            {
                yield break;
            }
            
            // Zuerst die Versionstypen heraussuchen (net8.0 etc.)
            foreach (var buildType in Directory.EnumerateDirectories(debugBase)
                         .OrderByDescending(System.IO.Path.GetFileName, DotnetVersionComparer.Instance))
            {
                yield return buildType;
            }
        }

        private string? FindPath(string applicationName, IEnumerable<string> searchDirectories)
        {
            // Example: for the name quanedex-verctl the setting Path_quanedex-verctl is read. A
            // value naming a missing file is ignored and the folder search continues.
            var configuredPath = PlatformDependent.Get()
                .GetGlobalConfigurationValue("Path_" + applicationName);
            if (configuredPath != null && File.Exists(configuredPath))
            {
                return configuredPath;
            }
            
            var executableExtensions = PlatformDependent.Get().ValidExecutableExtensions;
            foreach (var directory in searchDirectories)
            {
                // Null entries in the folder list are skipped, because Path.Combine would throw on
                // them.
                if (directory == null)
                {
                    continue;
                }

                foreach (var executableExtension in executableExtensions)
                {
                    // ChangeExtension replaces any extension already in the name. With "exe",
                    // ApplicationManagement becomes ApplicationManagement.exe; with the null entry
                    // of the Unix list, the extension is removed and the bare name is tried.
                    var combined = System.IO.Path.Combine(directory,
                        System.IO.Path.ChangeExtension(applicationName, executableExtension));
                    if (File.Exists(combined))
                    {
                        Logger.Log("Anwendung " + applicationName + " gefunden unter " + combined);
                        return combined;
                    }

                    Logger.Log("Anwendung " + applicationName + " nicht gefunden unter " + combined);
                }
            }
            
            return null;
        }
        
        internal static string? GetSolutionRoot()
        {
            // Walks upward from the folder of this assembly, one parent at a time, and returns the
            // first folder containing any .sln file, or null once it has passed the drive or
            // filesystem root.
            for (var searchRoot = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                searchRoot != null;
                searchRoot = System.IO.Path.GetDirectoryName(searchRoot))
            {
                // Suche nach *.sln im Verzeichnis
                if (Directory.EnumerateFiles(searchRoot, "*.sln").Any())
                {
                    return searchRoot;
                }
            }

            return null;
        }

        /// <summary>Vergleicht Build-Verzeichnisnamen (net48, net8.0 etc.) nach ihrer Version</summary>
        protected class DotnetVersionComparer : IComparer<string>
        {
            public int Compare(string? x, string? y)
            {
                // Null and unparsable names both become 0, so they compare equal to each other and
                // sort below every recognised version.
                var xval = ParseVersion(x);
                var yval = ParseVersion(y);
                return xval.CompareTo(yval);
            }
            
            /// <summary>
            /// Turns a folder name into a comparable number. Names that do not start with net, or
            /// whose rest is not a plain decimal (such as netstandard2.0), count as 0.
            /// </summary>
            private static decimal ParseVersion(string? x)
            {
                if (x == null)
                {
                    return 0;
                }

                var hasOldStyleVersionNumber = x.Contains('.');
                if (x.StartsWith("net") &&
                    decimal.TryParse(x.Substring(3), NumberStyles.AllowDecimalPoint,
                        CultureInfo.InvariantCulture, out var parsed))
                {
                    // Compact names without a dot are scaled down so they order below the dotted
                    // newer names: net48 parses as 48 and becomes 0.48, while net8.0 gives 8.0, so
                    // descending order puts net8.0 first.
                    if (!hasOldStyleVersionNumber && parsed >= 20 && parsed <= 48)
                    {
                        parsed /= 100;
                    }
                    return parsed;
                }

                return 0;
            }

            public static readonly DotnetVersionComparer Instance = new DotnetVersionComparer();
        }
    }
}
