/*
 * Represents an installed application found by a root directory that holds appInfo.xml (its
 * configuration) and, optionally, versionInfo.xml (its recorded version state). Both constructors
 * work out the two file paths and read the version file if it is present. The configuration either
 * comes from the caller or is deserialized from appInfo.xml, which the one-argument constructor
 * requires to exist. GetFeedUrls yields the configured feeds in order and inserts a globally
 * configured mirror before the first http-prefixed feed, unless an override URL replaces them all.
 * SetVersionInfo and ReloadConfigurationFromRootPath keep the cached values in step with the files
 * on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.Verctl;

namespace Quanedex.ApplicationManagement.Update
{
    public class Application
    {
        /// <summary>
        /// Treats applications as equal when their AppInfoPath strings match exactly
        /// (case-sensitive), so two instances for the same root count as duplicates in sets.
        /// </summary>
        public class TargetPathComparer : IEqualityComparer<Application>
        {
            private TargetPathComparer()
            {
            }

            public static readonly Application.TargetPathComparer Instance =
                new Application.TargetPathComparer();

            public bool Equals(Application x, Application y)
            {
                if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
                {
                    return true;
                }

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }

                return x.AppInfoPath.Equals(y.AppInfoPath);
            }

            public int GetHashCode(Application obj)
            {
                return obj.AppInfoPath.GetHashCode();
            }
        }

        /// <summary>
        /// Takes the given configuration without reading appInfo.xml, so that file need not exist
        /// yet; VersionInfo is still read from disk.
        /// </summary>
        public Application(string rootPath, ApplicationType configuration)
        {
            AppInfoPath = GetAppInfoPath(rootPath);
            RootPath = rootPath;
            Configuration = configuration;
            VersionInfoPath = GetVersionInfoPath(RootPath);
            VersionInfo = GetVersionInfo();
        }

        public Application(string rootPath)
        {
            AppInfoPath = GetAppInfoPath(rootPath);

            // Fails with TargetNotFound before any other file is read.
            if (!File.Exists(AppInfoPath))
            {
                throw new ApplicationManagementException(
                    ErrorCode.TargetNotFound, "Die Anwendung wurde nicht gefunden", null);
            }

            RootPath = rootPath;
            VersionInfoPath = GetVersionInfoPath(RootPath);
            VersionInfo = GetVersionInfo();
            using (var fileStream = File.OpenRead(AppInfoPath))
            {
                Configuration = ConfigurationSerializer.DeserializeApplicationType(fileStream);
            }
        }

        public string AppInfoPath { get; }
        public string RootPath { get; }
        public string VersionInfoPath { get; }
        public ApplicationType Configuration { get; private set; }
        public VersionInfoType VersionInfo { get; private set; }

        /// <summary>
        /// When set, GetFeedUrls yields only this URL and skips both the configured feeds and the
        /// mirror.
        /// </summary>
        public string OverrideFeedUrl { get; set; }

        private static string GetAppInfoPath(string rootPath)
        {
            return Path.Combine(rootPath, "appInfo.xml");
        }

        private string GetVersionInfoPath(string rootPath)
        {
            return Path.Combine(rootPath, "versionInfo.xml");
        }

        public static bool IsValidRootPath(string rootPath)
        {
            return File.Exists(GetAppInfoPath(rootPath));
        }

        public IEnumerable<string> GetFeedUrls()
        {
            if (OverrideFeedUrl != null)
            {
                yield return OverrideFeedUrl;
            }
            else
            {
                string feedMirror = PlatformDependent.Get().GetGlobalConfigurationValue("FeedMirror");
                bool hasReturnedMirror = false;
                foreach (var feedUrl in Configuration.FeedUrls)
                {
                    // The flag is set even when no mirror exists, so only the first http or https
                    // feed is considered for the mirror.
                    if (feedUrl.StartsWith("http") && !hasReturnedMirror)
                    {
                        if (feedMirror != null)
                        {
                            Logger.Log($"Feed-Mirror konfiguriert: {feedMirror}");
                            yield return feedMirror;
                        }

                        hasReturnedMirror = true;
                    }

                    yield return feedUrl;
                }
            }
        }

        public ApplicationInfoType GetApplicationInfo(InvocationInfo info)
        {
            return new ApplicationInfoType(Configuration.Product, RootPath, info.IsRootPathOfInstalledApplicationManagement(RootPath))
            {
                IconPath = Configuration.Icon?.Path,
                IconIndex = Configuration.Icon?.Index,
                IconImagePath = Configuration.Icon?.ImagePath,
                IgnoredRunningApplications = Configuration.IgnoredRunningApplications,
                Metadata = Configuration.Metadata
            };
        }

        public void SetVersionInfo(VersionInfoType versionInfo)
        {
            // File.Create overwrites any existing file, and the cached value changes only if
            // Serialize returns without throwing.
            using (FileStream outStream = File.Create(VersionInfoPath))
            {
                ConfigurationSerializer.Serialize(outStream, versionInfo);
                this.VersionInfo = versionInfo;
            }
        }

        public void ReloadConfigurationFromRootPath()
        {
            // If appInfo.xml is missing, the previous Configuration is kept.
            if (File.Exists(AppInfoPath))
            {
                using (var fileStream = File.OpenRead(AppInfoPath))
                {
                    Configuration = ConfigurationSerializer.DeserializeApplicationType(fileStream);
                }
            }
        }

        private VersionInfoType GetVersionInfo()
        {
            // A missing version file gives a null VersionInfo rather than an exception.
            if (!File.Exists(VersionInfoPath))
            {
                return null;
            }

            using (var fileStream = File.OpenRead(VersionInfoPath))
            {
                return ConfigurationSerializer.DeserializeVersionInfoType(fileStream);
            }
        }
    }
}
