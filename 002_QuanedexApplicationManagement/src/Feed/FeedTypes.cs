/*
 * Defines plain, mutable domain models for feed documents: a feed with its application data and
 * channels, each channel's list of released versions, each version's files, commands and
 * launchers, and a local feed that bundles several feeds. FeedSerializer converts these to and
 * from the V1 XML types through Mappings. Constructors set only some properties, and list
 * properties outside a constructor start as null.
 */
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Feed
{
    public class ChannelContentType
    {
        public ChannelContentType(List<VersionInfoType> version)
        {
            Version = version;
        }

        public List<VersionInfoType> Version { get; set; }
    }

    /// <summary>
    /// A channel's entry for one released version; the query code parses Version with Version.Parse
    /// and compares ReleaseDate for fromdate and maxdays filters.
    /// </summary>
    public class VersionInfoType
    {
        public VersionInfoType(string version, DateTime releaseDate, int requiredVerctlRevision)
        {
            Version = version;
            ReleaseDate = releaseDate;
            RequiredVerctlRevision = requiredVerctlRevision;
        }

        public int RequiredVerctlRevision { get; set; }
        public DateTime ReleaseDate { get; set; }
        /// <summary>
        /// Null unless set; FeedAdministrationExport passes the queried source versions along when
        /// it adds a version to a channel.
        /// </summary>
        public List<string> CompatibleSourceVersions { get; set; }
        /// <summary>
        /// Holds either a ManualRolloutType or a StagedRolloutType instance, or null.
        /// </summary>
        public IRolloutType Rollout { get; set; }
        public List<MetadataType> Metadata { get; set; }

        public string Version { get; set; }
    }
    
    public class CancelWithUrlType
    {
        public CancelWithUrlType(string url, string maximumVersion)
        {
            Url = url;
            MaximumVersion = maximumVersion;
        }
        
        public string Url { get; set; }
        public string MaximumVersion { get; set; }
    }

    public class ManualRolloutType : IRolloutType
    {
    }

    public class StagedRolloutType : IRolloutType
    {
        /// <summary>
        /// Days is kept as the raw string and is not parsed in this code.
        /// </summary>
        public StagedRolloutType(string days)
        {
            Days = days;
        }

        public string Days { get; set; }
    }

    public class VersionContentType
    {
        public VersionContentType(int requiredVerctlRevision, string version)
        {
            RequiredVerctlRevision = requiredVerctlRevision;
            Version = version;
        }

        public int RequiredVerctlRevision { get; set; }
        public string Version { get; set; }
        public List<FileType> File { get; set; }
        public List<CommandType> BeforeExecute { get; set; }
        public List<CommandType> AfterExecute { get; set; }
        public List<CommandType> BeforeUninstall { get; set; }
        public List<LauncherType> Launchers { get; set; }
        public List<MetadataType> Metadata { get; set; }
    }

    /// <summary>
    /// A DataBlobType with the path it is placed at; its ContentHash maps to a storage path through
    /// FeedNames.GetBlobName.
    /// </summary>
    public class FileType : DataBlobType
    {
        public FileType(string contentHash, ulong downloadSize, byte[] signature, string path) : base(contentHash,
            downloadSize, signature)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class DataBlobType
    {
        public DataBlobType(string contentHash, ulong downloadSize, byte[] signature)
        {
            ContentHash = contentHash;
            DownloadSize = downloadSize;
            Signature = signature;
        }

        public string ContentHash { get; set; }
        public ulong DownloadSize { get; set; }
        public byte[] Signature { get; set; }
    }

    public class FeedType
    {
        public FeedType(string application, string publisher, List<ChannelInfoType> channels)
        {
            Application = application;
            Publisher = publisher;
            Channels = channels;
        }

        /// <summary>
        /// FeedAdministrationExport uses this value as the name of the application's subfolder, so
        /// it must be a valid folder name.
        /// </summary>
        public string Application { get; set; }
        public string Publisher { get; set; }
        public List<ChannelInfoType> Channels { get; set; }
        public List<CancelWithUrlType> CancelWithUrl { get; set; }
        public List<LegalAgreementType> LegalAgreements { get; set; }
    }

    public class ChannelInfoType
    {
        public ChannelInfoType(string name)
        {
            Name = name;
        }

        public string MigrateToChannel { get; set; }
        public List<MetadataType> Metadata { get; set; }
        public string Name { get; set; }
        public bool Default { get; set; }
    }

    /// <summary>
    /// Wraps several feeds in one document; FeedSerializer reads and writes it with its own
    /// serializer.
    /// </summary>
    public class LocalFeedType
    {
        public LocalFeedType(List<FeedType> feed)
        {
            Feed = feed;
        }

        public List<FeedType> Feed { get; set; }
    }
}
