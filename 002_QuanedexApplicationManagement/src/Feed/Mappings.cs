/*
 * Converts feed data between the V1 serialization classes and the domain types of the same names,
 * with one Map overload for each type in each direction. Incoming conversions pass the fields a
 * domain constructor needs through Require, parse revision strings to integers through RequireInt,
 * and turn missing optional flags into false. Outgoing conversions pass optional strings through
 * NonEmptyOrNull and write false flags as null. Nested objects and lists are converted by calling
 * the matching overload, so a FeedType pulls its channels, agreements and cancel entries through
 * this same class. Most list overloads return null for a null list, but channel and feed lists are
 * mandatory on the way in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanedex.ApplicationManagement.Feed.V1;

namespace Quanedex.ApplicationManagement.Feed
{
    /// <summary>
    /// Overloads are picked by parameter type, so Select(Map) in each list method resolves to the
    /// single-item overload for that list's element type, in either direction.
    /// </summary>
    internal static class Mappings    
    {
        /// <summary>
        /// Key is passed through Require and Value is copied unchanged. value itself is
        /// dereferenced without a null check, so a null item inside a metadata list would fail
        /// here.
        /// </summary>
        public static MetadataType Map(Quanedex.ApplicationManagement.Feed.V1.MetadataType value)
        {
            return new MetadataType(
                value.key.Require(),
                value.Value);
        }

        /// <summary>
        /// On the way out, Value goes through NonEmptyOrNull, while Key is written as the domain
        /// object holds it.
        /// </summary>
        public static Quanedex.ApplicationManagement.Feed.V1.MetadataType Map(MetadataType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.MetadataType
            {
                key = value.Key,
                Value = value.Value.NonEmptyOrNull()
            };
        }

        /// <summary>
        /// A null list gives null through the null-conditional, not an empty list. The same holds
        /// for every list overload in this class written with ?.
        /// </summary>
        public static List<MetadataType> Map(List<Quanedex.ApplicationManagement.Feed.V1.MetadataType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.MetadataType> Map(List<MetadataType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// The URL, held in Value on the V1 side, and maximumVersion are both passed through
        /// Require before the domain object is constructed.
        /// </summary>
        public static CancelWithUrlType Map(Quanedex.ApplicationManagement.Feed.V1.CancelWithUrlType value)
        {
            return new CancelWithUrlType(value.Value.Require(), value.maximumVersion.Require());
        }

        /// <summary>
        /// The URL is written back into Value, mirroring the incoming mapping.
        /// </summary>
        public static Quanedex.ApplicationManagement.Feed.V1.CancelWithUrlType Map(CancelWithUrlType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.CancelWithUrlType()
            {
                Value = value.Url,
                maximumVersion = value.MaximumVersion
            };
        }

        public static List<CancelWithUrlType> Map(List<Quanedex.ApplicationManagement.Feed.V1.CancelWithUrlType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.CancelWithUrlType> Map(List<CancelWithUrlType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// The V1 RolloutType is a wrapper whose Item holds one of the two concrete V1 rollout
        /// classes. A null wrapper maps to null, meaning no rollout. A wrapper holding anything
        /// else, including a null Item (type patterns never match null), raises
        /// InvalidInputException.
        /// </summary>
        public static IRolloutType Map(Quanedex.ApplicationManagement.Feed.V1.RolloutType value)
        {
            if (value == null)
            {
                return null;
            }
            switch (value.Item)
            {
                case Quanedex.ApplicationManagement.Feed.V1.ManualRolloutType manual:
                    return Map(manual);
                case Quanedex.ApplicationManagement.Feed.V1.StagedRolloutType staged:
                    return Map(staged);
                default:
                    throw new InvalidInputException("Unknown rollout type");
            }
        }

        /// <summary>
        /// Builds the wrapper around the converted concrete rollout. A domain IRolloutType other
        /// than the two known classes raises InvalidInputException, so a new rollout kind needs an
        /// arm both here and in the incoming overload.
        /// </summary>
        public static Quanedex.ApplicationManagement.Feed.V1.RolloutType Map(IRolloutType value)
        {
            if (value == null)
            {
                return null;
            }
            // The (object) cast in the first arm gives the switch expression object as its common
            // result type, which is the type Item is assigned from.
            return new Quanedex.ApplicationManagement.Feed.V1.RolloutType()
            {
                Item = value switch
                {
                    ManualRolloutType manual => (object)Map(manual),
                    StagedRolloutType staged => Map(staged),
                    _ => throw new InvalidInputException("Unknown rollout type")
                }
            };
        }

        /// <summary>
        /// A manual rollout carries no data, so the V1 instance is not read and a fresh domain
        /// object is returned.
        /// </summary>
        public static ManualRolloutType Map(Quanedex.ApplicationManagement.Feed.V1.ManualRolloutType value)
        {
            return new ManualRolloutType();
        }

        public static Quanedex.ApplicationManagement.Feed.V1.ManualRolloutType Map(ManualRolloutType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.ManualRolloutType();
        }

        /// <summary>
        /// Unlike the manual case, a staged rollout depends on its days value, which is passed
        /// through Require before StagedRolloutType is built.
        /// </summary>
        public static StagedRolloutType Map(Quanedex.ApplicationManagement.Feed.V1.StagedRolloutType value)
        {
            return new StagedRolloutType(value.days.Require());
        }

        public static Quanedex.ApplicationManagement.Feed.V1.StagedRolloutType Map(StagedRolloutType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.StagedRolloutType
            {
                days = value.Days
            };
        }

        /// <summary>
        /// The V1 class keeps requiredVerctlRevision as a string and the domain type keeps it as an
        /// int. RequireInt parses it here (for example "7" becomes 7), and the outgoing overload
        /// writes it back with ToString. ReleaseDate and CompatibleSourceVersion are copied without
        /// checks, and Rollout and Metadata come out null when absent.
        /// </summary>
        public static VersionInfoType Map(Quanedex.ApplicationManagement.Feed.V1.VersionInfoType value)
        {
            return new VersionInfoType(
                value.version.Require(),
                value.ReleaseDate,
                RequireInt(value.requiredVerctlRevision))
            {
                CompatibleSourceVersions = value.CompatibleSourceVersion,
                Rollout = Map(value.Rollout),
                Metadata = Map(value.Metadata)
            };
        }

        public static Quanedex.ApplicationManagement.Feed.V1.VersionInfoType Map(VersionInfoType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.VersionInfoType
            {
                version = value.Version,
                requiredVerctlRevision = value.RequiredVerctlRevision.ToString(),
                ReleaseDate = value.ReleaseDate,
                CompatibleSourceVersion = value.CompatibleSourceVersions,
                Rollout = Map(value.Rollout),
                Metadata = Map(value.Metadata)
            };
        }

        /// <summary>
        /// This pair has no null-conditional, unlike most list overloads here. A null list
        /// therefore reaches Enumerable.Select, which throws ArgumentNullException.
        /// </summary>
        public static List<VersionInfoType> Map(List<Quanedex.ApplicationManagement.Feed.V1.VersionInfoType> value)
        {
            return value.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.VersionInfoType> Map(List<VersionInfoType> value)
        {
            return value.Select(Map).ToList();
        }

        /// <summary>
        /// The channel content is only its Version data, converted through the matching
        /// VersionInfoType overload.
        /// </summary>
        public static ChannelContentType Map(Quanedex.ApplicationManagement.Feed.V1.ChannelContentType value)
        {
            return new ChannelContentType(Map(value.Version));
        }

        public static Quanedex.ApplicationManagement.Feed.V1.ChannelContentType Map(ChannelContentType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.ChannelContentType
            {
                Version = Map(value.Version)
            };
        }

        /// <summary>
        /// Only ContentHash goes through Require. DownloadSize and Signature are passed as
        /// received, in the constructor's order.
        /// </summary>
        public static DataBlobType Map(Quanedex.ApplicationManagement.Feed.V1.DataBlobType value)
        {
            return new DataBlobType(
                value.ContentHash.Require(),
                value.DownloadSize,
                value.Signature);
        }

        public static Quanedex.ApplicationManagement.Feed.V1.DataBlobType Map(DataBlobType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.DataBlobType
            {
                ContentHash = value.ContentHash,
                Signature = value.Signature,
                DownloadSize = value.DownloadSize
            };
        }

        /// <summary>
        /// Takes the same three blob fields as DataBlobType plus path, which, unlike the hash, is
        /// not passed through Require.
        /// </summary>
        public static FileType Map(Quanedex.ApplicationManagement.Feed.V1.FileType value)
        {
            return new FileType(
                value.ContentHash.Require(),
                value.DownloadSize,
                value.Signature,
                value.path);
        }

        public static Quanedex.ApplicationManagement.Feed.V1.FileType Map(FileType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.FileType()
            {
                ContentHash = value.ContentHash,
                DownloadSize = value.DownloadSize,
                Signature = value.Signature,
                path = value.Path
            };
        }

        public static List<FileType> Map(List<Quanedex.ApplicationManagement.Feed.V1.FileType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.FileType> Map(List<FileType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<DataBlobType> Map(List<Quanedex.ApplicationManagement.Feed.V1.DataBlobType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.DataBlobType> Map(List<DataBlobType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// failSilently is optional in V1, and a missing value becomes false. The outgoing overload
        /// writes true as true and false as null, so false travels as absent: FailSilently false
        /// gives failSilently null, which maps back to false.
        /// </summary>
        public static CommandType Map(Quanedex.ApplicationManagement.Feed.V1.CommandType value)
        {
            return new CommandType(value.path.Require(), value.arguments)
            {
                FailSilently = value.failSilently ?? false
            };
        }

        /// <summary>
        /// arguments passes through NonEmptyOrNull, while path is written as the domain object
        /// holds it.
        /// </summary>
        public static Quanedex.ApplicationManagement.Feed.V1.CommandType Map(CommandType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.CommandType()
            {
                arguments = value.Arguments.NonEmptyOrNull(),
                path = value.Path,
                failSilently = value.FailSilently ? true : (bool?)null
            };
        }

        public static List<CommandType> Map(List<Quanedex.ApplicationManagement.Feed.V1.CommandType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.CommandType> Map(List<CommandType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// The revision is parsed and version passed through Require as constructor arguments,
        /// which C# evaluates before the object initializer converts File, the execute and
        /// uninstall commands, Launcher and Metadata. Each of those stays null when missing in the
        /// source. The V1 name Launcher corresponds to Launchers on the domain side.
        /// </summary>
        public static VersionContentType Map(Quanedex.ApplicationManagement.Feed.V1.VersionContentType value)
        {
            return new VersionContentType(
                RequireInt(value.requiredVerctlRevision),
                value.version.Require())
            {
                File = Map(value.File),
                BeforeExecute = Map(value.BeforeExecute),
                AfterExecute = Map(value.AfterExecute),
                BeforeUninstall = Map(value.BeforeUninstall),
                Launchers = Map(value.Launcher),
                Metadata = Map(value.Metadata)
            };
        }

        public static Quanedex.ApplicationManagement.Feed.V1.VersionContentType Map(VersionContentType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.VersionContentType
            {
                requiredVerctlRevision = value.RequiredVerctlRevision.ToString(),
                version = value.Version,
                File = Map(value.File),
                BeforeExecute = Map(value.BeforeExecute),
                AfterExecute = Map(value.AfterExecute),
                BeforeUninstall = Map(value.BeforeUninstall),
                Launcher = Map(value.Launchers),
                Metadata = Map(value.Metadata)
            };
        }

        public static ChannelInfoType Map(Quanedex.ApplicationManagement.Feed.V1.ChannelInfoType value)
        {
            return new ChannelInfoType(value.name.Require())
            {
                MigrateToChannel = value.MigrateToChannel,
                Default = value.@default ?? false,
                Metadata = Map(value.Metadata)
            };
        }

        public static Quanedex.ApplicationManagement.Feed.V1.ChannelInfoType Map(ChannelInfoType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.ChannelInfoType
            {
                name = value.Name,
                MigrateToChannel = value.MigrateToChannel.NonEmptyOrNull(),
                @default = value.Default ? true : (bool?)null,
                Metadata = Map(value.Metadata)
            };
        }

        /// <summary>
        /// Channels are mandatory on the way in: a null V1 list raises InvalidInputException
        /// instead of giving null. The outgoing overload below has no null check.
        /// </summary>
        public static List<ChannelInfoType> Map(List<Quanedex.ApplicationManagement.Feed.V1.ChannelInfoType> value)
        {
            if (value == null)
            {
                throw new InvalidInputException("Channels not set");
            }
            return value.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.ChannelInfoType> Map(List<ChannelInfoType> value)
        {
            return value.Select(Map).ToList();
        }

        /// <summary>
        /// Application and Publisher go through Require, and the channel list is converted as a
        /// constructor argument, so a missing channel list stops construction. CancelWithUrl and
        /// LegalAgreement are optional and stay null when absent.
        /// </summary>
        public static FeedType Map(Quanedex.ApplicationManagement.Feed.V1.FeedType value)
        {
            return new FeedType(
                value.Application.Require(),
                value.Publisher.Require(),
                Map(value.Channel))
            {
                CancelWithUrl = Map(value.CancelWithUrl),
                LegalAgreements = Map(value.LegalAgreement)
            };
        }

        public static Quanedex.ApplicationManagement.Feed.V1.FeedType Map(FeedType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.FeedType()
            {
                Application = value.Application,
                Publisher = value.Publisher,
                Channel = Map(value.Channels),
                CancelWithUrl = Map(value.CancelWithUrl),
                LegalAgreement = Map(value.LegalAgreements)
            };
        }

        /// <summary>
        /// Follows the same rule as channels: a null incoming feed list raises
        /// InvalidInputException, while the outgoing overload has no null check.
        /// </summary>
        public static List<FeedType> Map(List<Quanedex.ApplicationManagement.Feed.V1.FeedType> value)
        {
            if (value == null)
            {
                throw new InvalidInputException("Feeds not set");
            }
            return value.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.FeedType> Map(List<FeedType> value)
        {
            return value.Select(Map).ToList();
        }

        /// <summary>
        /// A local feed only wraps a feed collection, so both directions delegate to the feed
        /// overloads.
        /// </summary>
        public static LocalFeedType Map(Quanedex.ApplicationManagement.Feed.V1.LocalFeedType value)
        {
            return new LocalFeedType(Map(value.Feed));
        }

        public static Quanedex.ApplicationManagement.Feed.V1.LocalFeedType Map(LocalFeedType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.LocalFeedType
            {
                Feed = Map(value.Feed)
            };
        }

        /// <summary>
        /// extension goes through Require. mimeType is optional and goes through NonEmptyOrNull
        /// only when written.
        /// </summary>
        public static FileTypeAssociationType Map(Quanedex.ApplicationManagement.Feed.V1.FileTypeAssociationType value)
        {
            return new FileTypeAssociationType(
                value.extension.Require(),
                value.mimeType);
        }

        public static Quanedex.ApplicationManagement.Feed.V1.FileTypeAssociationType Map(FileTypeAssociationType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.FileTypeAssociationType
            {
                extension = value.Extension,
                mimeType = value.MimeType.NonEmptyOrNull()
            };
        }

        public static List<FileTypeAssociationType> Map(List<Quanedex.ApplicationManagement.Feed.V1.FileTypeAssociationType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.FileTypeAssociationType> Map(List<FileTypeAssociationType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// name, path and programId are constructor arguments passed through Require. The remaining
        /// fields are optional and copied as received, with the association list becoming null when
        /// missing.
        /// </summary>
        public static LauncherType Map(Quanedex.ApplicationManagement.Feed.V1.LauncherType value)
        {
            return new LauncherType(
                value.name.Require(),
                value.path.Require(),
                value.programId.Require())
            {
                AppUserModelId = value.appUserModelId,
                Arguments = value.arguments,
                Company = value.company,
                Description = value.description,
                FileTypeAssociations = Map(value.FileTypeAssociation),
                IconImagePath = value.iconImagePath,
                IconIndex = value.iconIndex,
                IconPath = value.iconPath,
            };
        }

        /// <summary>
        /// Every optional string is passed through NonEmptyOrNull when written. iconIndex is copied
        /// directly, and the three required fields are written as held.
        /// </summary>
        public static Quanedex.ApplicationManagement.Feed.V1.LauncherType Map(LauncherType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.LauncherType
            {
                appUserModelId = value.AppUserModelId.NonEmptyOrNull(),
                arguments = value.Arguments.NonEmptyOrNull(),
                company = value.Company.NonEmptyOrNull(),
                description = value.Description.NonEmptyOrNull(),
                FileTypeAssociation = Map(value.FileTypeAssociations),
                iconImagePath = value.IconImagePath.NonEmptyOrNull(),
                iconIndex = value.IconIndex,
                iconPath = value.IconPath.NonEmptyOrNull(),
                name = value.Name,
                path = value.Path,
                programId = value.ProgramId,
            };
        }

        public static List<LauncherType> Map(List<Quanedex.ApplicationManagement.Feed.V1.LauncherType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.LauncherType> Map(List<LauncherType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// Only ContentHash is passed through Require. id, description, version and mimeType are
        /// copied as received in both directions, with no NonEmptyOrNull on the way out.
        /// </summary>
        public static LegalAgreementType Map(Quanedex.ApplicationManagement.Feed.V1.LegalAgreementType value)
        {
            return new LegalAgreementType(
                value.ContentHash.Require(),
                value.DownloadSize,
                value.Signature,
                value.id,
                value.description,
                value.version,
                value.mimeType);
        }

        public static Quanedex.ApplicationManagement.Feed.V1.LegalAgreementType Map(LegalAgreementType value)
        {
            return new Quanedex.ApplicationManagement.Feed.V1.LegalAgreementType()
            {
                ContentHash = value.ContentHash,
                DownloadSize = value.DownloadSize,
                Signature = value.Signature,
                id = value.Id,
                description = value.Description,
                version = value.Version,
                mimeType = value.MimeType
            };
        }

        public static List<LegalAgreementType> Map(List<Quanedex.ApplicationManagement.Feed.V1.LegalAgreementType> value)
        {
            return value?.Select(Map).ToList();
        }

        public static List<Quanedex.ApplicationManagement.Feed.V1.LegalAgreementType> Map(List<LegalAgreementType> value)
        {
            return value?.Select(Map).ToList();
        }

        /// <summary>
        /// Passes the input through Require and then parses it with int.TryParse. Text that is not
        /// a whole number within int range, such as "2.5", "abc" or "3000000000", raises
        /// InvalidInputException. Used for requiredVerctlRevision in both version types.
        /// </summary>
        private static int RequireInt(string input)
        {
            if (!int.TryParse(input.Require(), out int result))
            {
                throw new InvalidInputException("Ein ganzzahliger Wert ist erforderlich");
            }
            return result;
        }
    }
}
