/*
 * Rejects a version content, throwing InvalidVersionContent at the first problem. It requires at
 * least one file, an appInfo.xml among the file paths, and no versionInfo.xml. Every launcher and
 * every before- and after-execute command must also point at a listed file path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanedex.ApplicationManagement.Feed.V1;

namespace Quanedex.ApplicationManagement.Feed
{
    public static class VersionContentValidator
    {
        public static void Validate(VersionContentType version)
        {
            if (version.File == null || version.File.Count < 1)
                throw new ApplicationManagementException(ErrorCode.InvalidVersionContent, "Version enthält keine Dateien");

            // Duplicate paths collapse, and lookups use exact, case-sensitive string matching.
            var validPaths = new HashSet<string>(version.File.Select(x => x.Path));
            if (!validPaths.Contains("appInfo.xml"))
                throw new ApplicationManagementException(ErrorCode.InvalidVersionContent, "Version enthält keine appInfo.xml");
            if (validPaths.Contains("versionInfo.xml"))
                throw new ApplicationManagementException(ErrorCode.InvalidVersionContent, "Version enthält versionInfo.xml");

            if (version.Launchers != null)
                foreach (var item in version.Launchers)
                    if (!validPaths.Contains(item.Path))
                        throw new ApplicationManagementException(ErrorCode.InvalidVersionContent, $"Version enthält nicht den erforderlichen Launcher {item.Path}");
            // Null command lists are skipped, and empty lists pass.
            if (version.BeforeExecute != null)
                foreach (var item in version.BeforeExecute)
                    Validate(validPaths, item);
            if (version.AfterExecute != null)
                foreach (var item in version.AfterExecute)
                    Validate(validPaths, item);
        }

        /// <summary>
        /// Shared check used for both command lists.
        /// </summary>
        private static void Validate(HashSet<string> validPaths, CommandType command)
        {
            if (!validPaths.Contains(command.Path))
                throw new ApplicationManagementException(ErrorCode.InvalidVersionContent, $"Version enthält nicht das erforderliche Tool {command.Path}");
        }
    }
}
