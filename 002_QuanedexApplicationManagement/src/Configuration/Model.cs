/*
 * Plain data classes that ConfigurationSerializer builds from the V1 XML types, and turns back
 * into them, through Mappings.Map, grouped by the stored file: application description, installed
 * version info, link targets, in-progress downloads and accepted legal agreements. They hold no
 * logic. Constructors set only the members they take, so any other list or object property stays
 * null until a caller or the mapping assigns it. AcceptedLegalAgreements loads and saves the
 * agreement types and updates their versions in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.Configuration
{
    #region Application.xml

    #region ApplicationType

    public class IconType
    {
        public string Path { get; set; }

        /// <summary>
        /// Nullable, so a missing index can be told apart from index 0.
        /// </summary>
        public int? Index { get; set; }

        public string ImagePath { get; set; }
    }

    public class ApplicationType
    {
        public ApplicationType(string name, string product, List<string> feedUrls, List<byte[]> validAuthorities)
        {
            Name = name;
            Product = product;
            FeedUrls = feedUrls;
            ValidAuthorities = validAuthorities;
        }

        public string Name { get; set; }

        public string Product { get; set; }

        public IconType Icon { get; set; }

        public List<string> FeedUrls { get; set; }

        public List<byte[]> ValidAuthorities { get; set; }

        /// <summary>
        /// Has no initializer and may be null, so readers must check before enumerating.
        /// </summary>
        public List<string> IgnoredRunningApplications { get; set; }

        public List<MetadataType> Metadata { get; set; }
    }

    #endregion

    #endregion


    #region VersionInfo.xml

    #region VersionInfoType

    public class InstalledFileType
    {
        public InstalledFileType(string path, string hash)
        {
            Path = path;
            Hash = hash;
        }

        public string Path { get; set; }

        public string Hash { get; set; }
    }

    public class InstalledAdditionalFileType : IInstalledAdditionalItem
    {
        public InstalledAdditionalFileType(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class InstalledRegistryKeyType : IInstalledAdditionalItem
    {
        public InstalledRegistryKeyType(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class VersionInfoType
    {
        public VersionInfoType(string currentVersion, string currentChannel)
        {
            CurrentVersion = currentVersion;
            CurrentChannel = currentChannel;
        }

        public string CurrentVersion { get; set; }

        public string CurrentChannel { get; set; }

        public string LocalName { get; set; }

        public bool NoLauncher { get; set; }

        public List<InstalledFileType> InstalledFiles { get; set; }

        /// <summary>
        /// Mixes InstalledAdditionalFileType and InstalledRegistryKeyType entries through the
        /// shared interface. Both carry only a Path, so the runtime type is what tells a file from
        /// a registry key.
        /// </summary>
        public List<IInstalledAdditionalItem> InstalledAdditionalItems { get; set; }

        public List<CommandType> BeforeUninstall { get; set; }
    }

    #endregion

    #endregion


    #region Targets.xml

    #region TargetConfigurationType

    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    public class TargetConfigurationType
    {
        /// <summary>
        /// Has no initializer and may be null when the stored file lists no targets.
        /// </summary>
        public List<TargetType> Targets { get; set; }
    }

    public class TargetType
    {
        public TargetType(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    #endregion

    #endregion


    #region InProgressDownload.xml

    #region InProgressDownloadType

    public class LoadedBlobType
    {
        public LoadedBlobType(string hash, byte[] signature)
        {
            Hash = hash;
            Signature = signature;
        }

        public string Hash { get; set; }

        public byte[] Signature { get; set; }
    }

    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    public class InProgressDownloadType
    {
        /// <summary>
        /// Has no initializer and may be null, like the other lists in this file.
        /// </summary>
        public List<LoadedBlobType> LoadedBlobs { get; set; }
    }

    #endregion

    #endregion


    #region AcceptedLegalAgreements.xml

    #region LegalAgreementType

    /// <summary>
    /// Eine etwaige rechtlich bindende Vereinbarung mit einer bestimmen Version, die von dem Benutzer akzeptiert wurde.
    /// </summary>
    public class LegalAgreementType
    {
        public LegalAgreementType(string id, string version)
        {
            Id = id;
            // Must be parsable by System.Version, because AcceptedLegalAgreements.Accept calls
            // Version.Parse on it and throws otherwise. Accept only replaces it with a higher
            // version, and the parts compare as numbers: after "1.2", accepting "1.10" stores
            // "1.10", and accepting "1.1" keeps "1.2".
            Version = version;
        }

        /// <summary>
        /// Die Id der rechtlich bindenen Vereinbarung
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Die akzeptierte Version der rechtlich bindenden Vereinbarung
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// Einstiegspunkt für die Liste der Vereinbarungen, die von dem Benutzer akzeptiert wurde
    /// </summary>
    public class AcceptedLegalAgreementsType
    {
        /// <summary>
        /// May be null after deserialisation, so AcceptedLegalAgreements.Load checks it before
        /// copying. Save always sets it to a fresh list copied from its collection.
        /// </summary>
        public List<LegalAgreementType> LegalAgreements { get; set; }
    }

    #endregion

    #endregion
}
