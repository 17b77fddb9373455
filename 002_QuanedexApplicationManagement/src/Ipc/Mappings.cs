/*
 * Converts IPC messages in both directions between the wire classes under Ipc.V1 and the domain
 * types of this namespace, with one overload per type and per list of that type. Input is checked
 * on the inbound path, from wire to domain: required strings pass through Require(), optional
 * strings through NonEmptyOrNull(), and missing nullable booleans default to false. Unknown enum
 * values and absent mandatory lists raise InvalidInputException. The outbound path mostly copies
 * fields back and writes the defaulted booleans as null when they are false. RequestType and
 * ResponseType are the entry points; they dispatch on the runtime type of their payload to the
 * per-message overloads, which in turn call the element, list and enum overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// Almost every conversion is named Map, so the compiler chooses the overload from the
    /// argument's static type. In calls like Select(Map), the list's element type decides which
    /// element overload runs. The two MapOptional methods have their own name because a nullable
    /// reference parameter cannot form a separate overload: Map(InstallRequestTargetType) and
    /// Map(InstallRequestTargetType?) would have the same signature.
    /// </summary>
    internal static class Mappings
    {
        /// <summary>
        /// Members are matched by name, not by numeric value, so the two enums may number their
        /// members differently. The discard arm catches any value outside the seven named members,
        /// such as a raw 99 cast to the wire enum. It turns that value into InvalidInputException
        /// instead of passing an undefined operator on.
        /// </summary>
        public static ValueFilterOperatorType Map(Ipc.V1.ValueFilterOperatorType value) => value switch
        {
            Ipc.V1.ValueFilterOperatorType.Equal => ValueFilterOperatorType.Equal,
            Ipc.V1.ValueFilterOperatorType.NotEqual => ValueFilterOperatorType.NotEqual,
            Ipc.V1.ValueFilterOperatorType.GreaterThan => ValueFilterOperatorType.GreaterThan,
            Ipc.V1.ValueFilterOperatorType.GreaterThanOrEqual => ValueFilterOperatorType.GreaterThanOrEqual,
            Ipc.V1.ValueFilterOperatorType.LessThan => ValueFilterOperatorType.LessThan,
            Ipc.V1.ValueFilterOperatorType.LessThanOrEqual => ValueFilterOperatorType.LessThanOrEqual,
            Ipc.V1.ValueFilterOperatorType.Contains => ValueFilterOperatorType.Contains,
            _ => throw new InvalidInputException("Ungültiger Operator"),
        };
        /// <summary>
        /// Mirrors the inbound operator switch. A domain operator added later has to get an arm in
        /// both switches, otherwise sending it throws the same InvalidInputException.
        /// </summary>
        public static Ipc.V1.ValueFilterOperatorType Map(ValueFilterOperatorType value) => value switch
        {
            ValueFilterOperatorType.Equal => Ipc.V1.ValueFilterOperatorType.Equal,
            ValueFilterOperatorType.NotEqual => Ipc.V1.ValueFilterOperatorType.NotEqual,
            ValueFilterOperatorType.GreaterThan => Ipc.V1.ValueFilterOperatorType.GreaterThan,
            ValueFilterOperatorType.GreaterThanOrEqual => Ipc.V1.ValueFilterOperatorType.GreaterThanOrEqual,
            ValueFilterOperatorType.LessThan => Ipc.V1.ValueFilterOperatorType.LessThan,
            ValueFilterOperatorType.LessThanOrEqual => Ipc.V1.ValueFilterOperatorType.LessThanOrEqual,
            ValueFilterOperatorType.Contains => Ipc.V1.ValueFilterOperatorType.Contains,
            _ => throw new InvalidInputException("Ungültiger Operator"),
        };
        /// <summary>
        /// Only the key goes through Require(), because the domain constructor needs it. The
        /// operator is converted by the enum overload, which throws on unknown values. Value is
        /// handed over without any check.
        /// </summary>
        public static ValueFilterType Map(Ipc.V1.ValueFilterType value)
        {
            return new ValueFilterType(value.Key.Require(), Map(value.Operator), value.Value);
        }
        /// <summary>
        /// Outbound copy with no checks; the domain filter is taken as already validated by its own
        /// constructor.
        /// </summary>
        public static Ipc.V1.ValueFilterType Map(ValueFilterType value)
        {
            return new Ipc.V1.ValueFilterType
            {
                Key = value.Key,
                Operator = Map(value.Operator),
                Value = value.Value,
            };
        }
        /// <summary>
        /// Filter lists are optional on both sides. A null list stays null instead of turning into
        /// an empty list, so callers can tell "not sent" from "sent empty". Each element goes
        /// through the single-filter overload above and can make the whole list conversion throw.
        /// </summary>
        public static List<ValueFilterType>? Map(List<Ipc.V1.ValueFilterType>? value)
        {
            return value?.Select(Map).ToList();
        }
        public static List<Ipc.V1.ValueFilterType>? Map(List<ValueFilterType>? value)
        {
            return value?.Select(Map).ToList();
        }
        /// <summary>
        /// The wire class spells its key field in lower case ("key") while the domain property is
        /// Key. Require() is applied to the key only; the value is copied unchanged.
        /// </summary>
        public static MetadataType Map(Ipc.V1.MetadataType value)
        {
            return new MetadataType(value.key.Require(), value.Value);
        }
        public static Ipc.V1.MetadataType Map(MetadataType value)
        {
            return new Ipc.V1.MetadataType
            {
                key = value.Key,
                Value = value.Value
            };
        }
        /// <summary>
        /// Same null-stays-null rule as the filter lists. These metadata overloads are reused by
        /// channels, application info and updates.
        /// </summary>
        public static List<MetadataType>? Map(List<Ipc.V1.MetadataType>? value)
        {
            return value?.Select(Map).ToList();
        }
        public static List<Ipc.V1.MetadataType>? Map(List<MetadataType>? value)
        {
            return value?.Select(Map).ToList();
        }
        /// <summary>
        /// The flag text is required; the lower-case important field goes straight into the
        /// constructor unchanged.
        /// </summary>
        public static FlagType Map(Ipc.V1.FlagType value)
        {
            return new FlagType(value.Value.Require(), value.important);
        }
        public static Ipc.V1.FlagType Map(FlagType value)
        {
            return new Ipc.V1.FlagType
            {
                important = value.Important,
                Value = value.Value
            };
        }
        /// <summary>
        /// As with the other optional lists, a missing flag list maps to null and an empty one to
        /// an empty list. Every request type below passes its flags through here.
        /// </summary>
        public static List<FlagType>? Map(List<Ipc.V1.FlagType>? value)
        {
            return value?.Select(Map).ToList();
        }
        public static List<Ipc.V1.FlagType>? Map(List<FlagType>? value)
        {
            return value?.Select(Map).ToList();
        }
        /// <summary>
        /// Name is required and IsCurrent is copied. Metadata goes through the optional-list
        /// overload, so a channel sent without metadata keeps null metadata.
        /// </summary>
        public static ChannelType Map(Ipc.V1.ChannelType value)
        {
            return new ChannelType(value.Name.Require())
            {
                IsCurrent = value.IsCurrent,
                Metadata = Map(value.Metadata),
            };
        }
        public static Ipc.V1.ChannelType Map(ChannelType value)
        {
            return new Ipc.V1.ChannelType
            {
                Name = value.Name,
                IsCurrent = value.IsCurrent,
                Metadata = Map(value.Metadata), 
            };
        }
        /// <summary>
        /// Unlike the optional lists, a channel list is mandatory on the way in. Null raises
        /// InvalidInputException instead of yielding null, which is why the return type is not
        /// nullable.
        /// </summary>
        public static List<ChannelType> Map(List<Ipc.V1.ChannelType>? value)
        {
            if (value == null) throw new InvalidInputException("Kanäle nicht gesetzt");
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// The outbound list has no null check and expects a non-null list, matching the
        /// non-nullable parameter.
        /// </summary>
        public static List<Ipc.V1.ChannelType> Map(List<ChannelType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Null application info stays null. Product is optional and normalised with
        /// NonEmptyOrNull(), RootPath is required, and a missing isApplicationManagement counts as
        /// false. The singular wire field IgnoredRunningApplication feeds the plural domain
        /// property IgnoredRunningApplications.
        /// </summary>
        public static ApplicationInfoType? Map(Ipc.V1.ApplicationInfoType? value)
        {
            if (value == null) return null;
            return new ApplicationInfoType(value.Product.NonEmptyOrNull(), value.RootPath.Require(), value.isApplicationManagement ?? false)
            {
                IconPath = value.IconPath,
                IconImagePath = value.IconImagePath,
                IconIndex = value.IconIndex,
                IgnoredRunningApplications = value.IgnoredRunningApplication,
                Metadata = Map(value.Metadata),
            };
        }
        /// <summary>
        /// isApplicationManagement is written only when true, so false leaves the field null on the
        /// wire. Read back through the inbound overload, null ?? false gives false again. Example:
        /// true goes out as true and returns as true; false goes out as null and returns as false.
        /// </summary>
        public static Ipc.V1.ApplicationInfoType? Map(ApplicationInfoType? value)
        {
            if (value == null) return null;
            return new Ipc.V1.ApplicationInfoType
            {
                Product = value.Product,
                RootPath = value.RootPath,
                IconPath = value.IconPath,
                IconImagePath = value.IconImagePath,
                IconIndex = value.IconIndex,
                isApplicationManagement = value.IsApplicationManagement ? true : null,
                IgnoredRunningApplication = value.IgnoredRunningApplications,
                Metadata = Map(value.Metadata),
            };
        }
        /// <summary>
        /// The version string is required, while metadata stays optional with null preserved.
        /// </summary>
        public static UpdateType Map(Ipc.V1.UpdateType value)
        {
            return new UpdateType(value.Version.Require())
            {
                Metadata = Map(value.Metadata), 
            };
        }
        public static Ipc.V1.UpdateType Map(UpdateType value)
        {
            return new Ipc.V1.UpdateType
            {
                Version = value.Version,
                Metadata = Map(value.Metadata), 
            };
        }
        /// <summary>
        /// Update lists are optional in both directions. A check-for-updates response target
        /// without updates keeps a null list.
        /// </summary>
        public static List<UpdateType>? Map(List<Ipc.V1.UpdateType>? value)
        {
            return value?.Select(Map).ToList();
        }
        public static List<Ipc.V1.UpdateType>? Map(List<UpdateType>? value)
        {
            return value?.Select(Map).ToList();
        }
        /// <summary>
        /// Operations are matched by name, as the filter operators are. Anything else, including an
        /// undefined numeric value, throws InvalidInputException.
        /// </summary>
        public static UpdateOperationType Map(Ipc.V1.UpdateOperationType value) => value switch
        {
            Ipc.V1.UpdateOperationType.Update => UpdateOperationType.Update,
            Ipc.V1.UpdateOperationType.DownloadOnly => UpdateOperationType.DownloadOnly,
            Ipc.V1.UpdateOperationType.Repair => UpdateOperationType.Repair,
            _ => throw new InvalidInputException("Ungültige Operation")
        };
        /// <summary>
        /// Outbound counterpart: a domain operation with no arm here cannot be sent and throws.
        /// </summary>
        public static Ipc.V1.UpdateOperationType Map(UpdateOperationType value) => value switch
        {
            UpdateOperationType.Update => Ipc.V1.UpdateOperationType.Update,
            UpdateOperationType.DownloadOnly => Ipc.V1.UpdateOperationType.DownloadOnly,
            UpdateOperationType.Repair => Ipc.V1.UpdateOperationType.Repair,
            _ => throw new InvalidInputException("Ungültige Operation")
        };
        /// <summary>
        /// The lower-case application field is required. The operation goes through the enum
        /// overload and throws on unknown values. TargetVersion passes through unchecked.
        /// </summary>
        public static UpdateRequestTargetType Map(Ipc.V1.UpdateRequestTargetType value)
        {
            return new UpdateRequestTargetType(value.application.Require(), Map(value.Operation), value.TargetVersion);
        }
        public static Ipc.V1.UpdateRequestTargetType Map(UpdateRequestTargetType value)
        {
            return new Ipc.V1.UpdateRequestTargetType
            {
                application = value.Application,
                Operation = Map(value.Operation),
                TargetVersion = value.TargetVersion,
            };
        }
        /// <summary>
        /// Update targets are mandatory: a null list aborts the conversion instead of producing an
        /// empty request.
        /// </summary>
        public static List<UpdateRequestTargetType> Map(List<Ipc.V1.UpdateRequestTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.UpdateRequestTargetType> Map(List<UpdateRequestTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Application and TargetPath are required. ToList() is called directly on ValidAuthority,
        /// so the wire array must be present. LocalName and OverrideChannel are normalised with
        /// NonEmptyOrNull(), and the outbound overload does the same, so both directions treat
        /// these two fields alike.
        /// </summary>
        public static InstallRequestTargetType Map(Ipc.V1.InstallRequestTargetType value)
        {
            return new InstallRequestTargetType(value.Application.Require(), value.TargetPath.Require(), value.TargetVersion, value.FeedUrl, value.ValidAuthority.ToList())
            {
                LocalName = value.LocalName.NonEmptyOrNull(),
                OverrideChannel = value.OverrideChannel.NonEmptyOrNull(),
            };
        }
        /// <summary>
        /// Returns null for a null target and otherwise delegates to Map. It serves the optional
        /// Install part of a check-for-updates target.
        /// </summary>
        public static InstallRequestTargetType? MapOptional(Ipc.V1.InstallRequestTargetType? value)
        {
            if (value == null) return null;
            return Map(value);
        }
        public static Ipc.V1.InstallRequestTargetType? MapOptional(InstallRequestTargetType? value)
        {
            if (value == null) return null;
            return Map(value);
        }
        /// <summary>
        /// The domain FeedUrls value is written to the wire field FeedUrl as-is. ValidAuthorities
        /// is copied into an array with ToArray(), so that list must not be null.
        /// </summary>
        public static Ipc.V1.InstallRequestTargetType Map(InstallRequestTargetType value)
        {
            return new Ipc.V1.InstallRequestTargetType
            {
                Application = value.Application,
                TargetPath = value.TargetPath,
                TargetVersion = value.TargetVersion,
                FeedUrl = value.FeedUrls,
                ValidAuthority = value.ValidAuthorities.ToArray(),
                LocalName = value.LocalName.NonEmptyOrNull(),
                OverrideChannel = value.OverrideChannel.NonEmptyOrNull(),
            };
        }
        /// <summary>
        /// Install targets are mandatory on the way in; null throws InvalidInputException.
        /// </summary>
        public static List<InstallRequestTargetType> Map(List<Ipc.V1.InstallRequestTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.InstallRequestTargetType> Map(List<InstallRequestTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// The nested target list is mandatory and the flag list optional. A request without Target
        /// therefore fails as a whole, while a missing Flag list just leaves Flags null.
        /// </summary>
        public static InstallRequestType Map(Ipc.V1.InstallRequestType value)
        {
            return new InstallRequestType(Map(value.Target))
            {
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.InstallRequestType Map(InstallRequestType value)
        {
            return new Ipc.V1.InstallRequestType
            {
                Target = Map(value.Target),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// Application is required. IncludeMetadata is copied as-is, without the ?? false default
        /// that other wire booleans get. The metadata filter list stays optional.
        /// </summary>
        public static ListChannelsRequestTargetType Map(Ipc.V1.ListChannelsRequestTargetType value)
        {
            return new ListChannelsRequestTargetType(value.application.Require())
            {
                MetadataFilter = Map(value.MetadataFilter),
                IncludeMetadata = value.IncludeMetadata,
            };
        }
        public static Ipc.V1.ListChannelsRequestTargetType Map(ListChannelsRequestTargetType value)
        {
            return new Ipc.V1.ListChannelsRequestTargetType
            {
                application = value.Application,
                MetadataFilter = Map(value.MetadataFilter),
                IncludeMetadata = value.IncludeMetadata,
            };
        }
        /// <summary>
        /// Mandatory list: null raises InvalidInputException, in the same way as the other request
        /// target lists.
        /// </summary>
        public static List<ListChannelsRequestTargetType> Map(List<Ipc.V1.ListChannelsRequestTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.ListChannelsRequestTargetType> Map(List<ListChannelsRequestTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Both the application and the target channel are required; this request has no optional
        /// parts and no flags.
        /// </summary>
        public static SwitchChannelRequestType Map(Ipc.V1.SwitchChannelRequestType value)
        {
            return new SwitchChannelRequestType(value.Application.Require(), value.TargetChannel.Require());
        }
        public static Ipc.V1.SwitchChannelRequestType Map(SwitchChannelRequestType value)
        {
            return new Ipc.V1.SwitchChannelRequestType
            {
                Application = value.Application,
                TargetChannel = value.TargetChannel
            };
        }
        /// <summary>
        /// Only Background and Manual are accepted; any other value, including an undefined numeric
        /// one, throws.
        /// </summary>
        public static RequestOriginType Map(Ipc.V1.RequestOriginType value) => value switch
        {
            Ipc.V1.RequestOriginType.Background => RequestOriginType.Background,
            Ipc.V1.RequestOriginType.Manual => RequestOriginType.Manual,
            _ => throw new InvalidInputException("Ungültige Quelle")
        };
        public static Ipc.V1.RequestOriginType Map(RequestOriginType value) => value switch
        {
            RequestOriginType.Background => Ipc.V1.RequestOriginType.Background,
            RequestOriginType.Manual => Ipc.V1.RequestOriginType.Manual,
            _ => throw new InvalidInputException("Ungültige Quelle")
        };
        /// <summary>
        /// The error is optional where it appears as a field, as in the task status, and null stays
        /// null. Once present, both code and Value are required. ResponseType also uses this
        /// overload when an error stands as the entire payload.
        /// </summary>
        public static ErrorType? Map(Ipc.V1.ErrorType? value)
        {
            if (value == null) return null;
            return new ErrorType(value.code.Require(), value.Value.Require());
        }
        public static Ipc.V1.ErrorType? Map(ErrorType? value)
        {
            if (value == null) return null;
            return new Ipc.V1.ErrorType
            {
                code = value.Code,
                Value = value.Value,
            };
        }
        /// <summary>
        /// Neither side carries data, so the input is ignored and a fresh empty object is returned.
        /// The overload exists so that ResponseType can dispatch to it like any other payload.
        /// </summary>
        public static SwitchChannelResponseType Map(Ipc.V1.SwitchChannelResponseType value)
        {
            return new SwitchChannelResponseType();
        }
        public static Ipc.V1.SwitchChannelResponseType Map(SwitchChannelResponseType value)
        {
            return new Ipc.V1.SwitchChannelResponseType();
        }
        /// <summary>
        /// A null operation returns null, and a known member maps by name. Any other value falls
        /// out of the switch without returning and reaches the throw after the if/else, so that
        /// throw is hit only for non-null, unrecognised values.
        /// </summary>
        public static TaskStatusOperation? Map(Ipc.V1.TaskStatusOperationType? value)
        {
            if (value != null)
            {
                switch (value.Value)
                {
                    case Ipc.V1.TaskStatusOperationType.Initialization:
                        return TaskStatusOperation.Initialization;
                    case Ipc.V1.TaskStatusOperationType.Download:
                        return TaskStatusOperation.Download;
                    case Ipc.V1.TaskStatusOperationType.Installation:
                        return TaskStatusOperation.Installation;
                }
            }
            else
            {
                return null;
            }
            throw new InvalidInputException("Ungültige Operation");
        }
        /// <summary>
        /// Same structure outbound: null stays null, and an unrecognised non-null operation reaches
        /// the throw after the switch.
        /// </summary>
        public static Ipc.V1.TaskStatusOperationType? Map(TaskStatusOperation? value)
        {
            if (value != null)
            {
                switch (value.Value)
                {
                    case TaskStatusOperation.Initialization:
                        return Ipc.V1.TaskStatusOperationType.Initialization;
                    case TaskStatusOperation.Download:
                        return Ipc.V1.TaskStatusOperationType.Download;
                    case TaskStatusOperation.Installation:
                        return Ipc.V1.TaskStatusOperationType.Installation;
                } 
            }
            else
            {
                return null;
            }
            throw new InvalidInputException("Ungültige Operation");
        }
        /// <summary>
        /// Progress travels as a string on the wire and as an integer in the domain. Null stays
        /// null; otherwise int.Parse converts it, so "42" becomes 42. Text that is not a whole
        /// number, such as "42.5" or "", makes int.Parse throw FormatException rather than
        /// InvalidInputException. The download counters, Description and Completed are copied
        /// unchanged, while Error and SetFlag go through their optional overloads.
        /// </summary>
        public static TaskStatusResponseType Map(Ipc.V1.TaskStatusResponseType value)
        {
            return new TaskStatusResponseType
            {
                TargetPath = value.TargetPath,
                Operation = Map(value.Operation),
                Progress = value.Progress == null ? null : int.Parse(value.Progress),
                DownloadTotalBytes = value.DownloadTotalBytes,
                DownloadBytesPerSecond = value.DownloadBytesPerSecond,
                DownloadCompletedBytes = value.DownloadCompletedBytes,
                Description = value.Description,
                Completed = value.Completed,
                Error = Map(value.Error),
                SetFlags = Map(value.SetFlag),
            };
        }
        /// <summary>
        /// Progress goes out through ToString(), so 42 is sent as "42" and null as null, and the
        /// inbound int.Parse reads it back as the same number.
        /// </summary>
        public static Ipc.V1.TaskStatusResponseType Map(TaskStatusResponseType value)
        {
            return new Ipc.V1.TaskStatusResponseType
            {
                TargetPath = value.TargetPath,
                Operation = Map(value.Operation),
                Progress = value.Progress?.ToString(),
                DownloadTotalBytes = value.DownloadTotalBytes,
                DownloadBytesPerSecond = value.DownloadBytesPerSecond,
                DownloadCompletedBytes = value.DownloadCompletedBytes,
                Description = value.Description,
                Completed = value.Completed,
                Error = Map(value.Error),
                SetFlag = Map(value.SetFlags),
            };
        }
        /// <summary>
        /// Application is copied without Require(), unlike the other request target types, so this
        /// target does not insist on an application. IncludeIntermediaries defaults to false when
        /// missing and IncludeMetadata is copied as-is. The nested install target goes through
        /// MapOptional, so it may be absent.
        /// </summary>
        public static CheckForUpdatesRequestTargetType Map(Ipc.V1.CheckForUpdatesRequestTargetType value)
        {
            return new CheckForUpdatesRequestTargetType
            {
                IncludeMetadata = value.IncludeMetadata,
                IncludeIntermediaries = value.IncludeIntermediaries ?? false,
                MetadataFilter = Map(value.MetadataFilter),
                Install = MapOptional(value.Install),
                Application = value.application,
            };
        }
        /// <summary>
        /// IncludeIntermediaries is written only when true. False becomes null, and the inbound ??
        /// false turns it back into false.
        /// </summary>
        public static Ipc.V1.CheckForUpdatesRequestTargetType Map(CheckForUpdatesRequestTargetType value)
        {
            return new Ipc.V1.CheckForUpdatesRequestTargetType
            {
                IncludeMetadata = value.IncludeMetadata,
                IncludeIntermediaries = value.IncludeIntermediaries ? true : null,
                MetadataFilter = Map(value.MetadataFilter),
                Install = MapOptional(value.Install),
                application = value.Application,
            };
        }
        public static List<CheckForUpdatesRequestTargetType> Map(List<Ipc.V1.CheckForUpdatesRequestTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.CheckForUpdatesRequestTargetType> Map(List<CheckForUpdatesRequestTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Application is required and the channel list goes through the mandatory list overload,
        /// so a response target without a Channel list throws "Kanäle nicht gesetzt".
        /// </summary>
        public static ListChannelsResponseTargetType Map(Ipc.V1.ListChannelsResponseTargetType value)
        {
            return new ListChannelsResponseTargetType(value.application.Require(), Map(value.Channel));
        }
        public static Ipc.V1.ListChannelsResponseTargetType Map(ListChannelsResponseTargetType value)
        {
            return new Ipc.V1.ListChannelsResponseTargetType
            {
                application = value.Application,
                Channel = Map(value.Channels)
            };
        }
        public static List<ListChannelsResponseTargetType> Map(List<Ipc.V1.ListChannelsResponseTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.ListChannelsResponseTargetType> Map(List<ListChannelsResponseTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Application is required and TargetPath is optional via NonEmptyOrNull(). Application
        /// info and the update list stay null when not sent.
        /// </summary>
        public static CheckForUpdatesResponseTargetType Map(Ipc.V1.CheckForUpdatesResponseTargetType value)
        {
            return new CheckForUpdatesResponseTargetType(value.application.Require(), value.TargetPath.NonEmptyOrNull())
            {
                CurrentVersion = value.CurrentVersion,
                ApplicationInfo = Map(value.ApplicationInfo),
                Updates = Map(value.Update),
            };
        }
        /// <summary>
        /// TargetPath is copied directly here; only the inbound side normalises it with
        /// NonEmptyOrNull().
        /// </summary>
        public static Ipc.V1.CheckForUpdatesResponseTargetType Map(CheckForUpdatesResponseTargetType value)
        {
            return new Ipc.V1.CheckForUpdatesResponseTargetType
            {
                application = value.Application,
                TargetPath = value.TargetPath,
                CurrentVersion = value.CurrentVersion,
                ApplicationInfo = Map(value.ApplicationInfo),
                Update = Map(value.Updates),
            };
        }
        public static List<CheckForUpdatesResponseTargetType> Map(List<Ipc.V1.CheckForUpdatesResponseTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.CheckForUpdatesResponseTargetType> Map(List<CheckForUpdatesResponseTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// All four fields are required; an error entry without application, path, code or message
        /// is rejected.
        /// </summary>
        public static CheckForUpdatesResponseErrorType Map(Ipc.V1.CheckForUpdatesResponseErrorType value)
        {
            return new CheckForUpdatesResponseErrorType(value.application.Require(), value.TargetPath.Require(), value.code.Require(), value.Message.Require());
        }
        public static Ipc.V1.CheckForUpdatesResponseErrorType Map(CheckForUpdatesResponseErrorType value)
        {
            return new Ipc.V1.CheckForUpdatesResponseErrorType
            {
                application = value.Application,
                TargetPath = value.TargetPath,
                code = value.Code,
                Message = value.Message,
            };
        }
        /// <summary>
        /// The error list is mandatory on the way in, just like the target list.
        /// </summary>
        public static List<CheckForUpdatesResponseErrorType> Map(List<Ipc.V1.CheckForUpdatesResponseErrorType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.CheckForUpdatesResponseErrorType> Map(List<CheckForUpdatesResponseErrorType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// IncludeApplicationInfo and IncludeUpToDate default to false when missing.
        /// OverrideFeedUrl is copied unchanged. The target list is mandatory, the flag list
        /// optional.
        /// </summary>
        public static CheckForUpdatesRequestType Map(Ipc.V1.CheckForUpdatesRequestType value)
        {
            return new CheckForUpdatesRequestType(Map(value.Target))
            {
                IncludeApplicationInfo = value.IncludeApplicationInfo ?? false,
                IncludeUpToDate = value.IncludeUpToDate ?? false,
                OverrideFeedUrl = value.OverrideFeedUrl,
                Flags = Map(value.Flag),
            };
        }
        /// <summary>
        /// Both booleans are written only when true, following the same false-to-null rule as the
        /// other defaulted flags.
        /// </summary>
        public static Ipc.V1.CheckForUpdatesRequestType Map(CheckForUpdatesRequestType value)
        {
            return new Ipc.V1.CheckForUpdatesRequestType
            {
                IncludeApplicationInfo = value.IncludeApplicationInfo ? true : null,
                IncludeUpToDate = value.IncludeUpToDate ? true : null,
                OverrideFeedUrl = value.OverrideFeedUrl,
                Target = Map(value.Target),
                Flag = Map(value.Flags),
            };
        }
        public static ListChannelsResponseType Map(Ipc.V1.ListChannelsResponseType value)
        {
            return new ListChannelsResponseType(Map(value.Target));
        }
        public static Ipc.V1.ListChannelsResponseType Map(ListChannelsResponseType value)
        {
            return new Ipc.V1.ListChannelsResponseType
            {
                Target = Map(value.Target)
            };
        }
        /// <summary>
        /// Both the target list and the error list go through mandatory overloads, so an incoming
        /// response needs both, even if one is empty. Required legal agreements stay optional, with
        /// null preserved.
        /// </summary>
        public static CheckForUpdatesResponseType Map(Ipc.V1.CheckForUpdatesResponseType value)
        {
            return new CheckForUpdatesResponseType(Map(value.Target), Map(value.Error))
            {
                RequiredLegalAgreements = Map(value.RequiredLegalAgreement)
            };
        }
        public static Ipc.V1.CheckForUpdatesResponseType Map(CheckForUpdatesResponseType value)
        {
            return new Ipc.V1.CheckForUpdatesResponseType
            {
                Target = Map(value.Target),
                Error = Map(value.Error),
                RequiredLegalAgreement = Map(value.RequiredLegalAgreements)
            };
        }
        /// <summary>
        /// Update targets are mandatory, OverrideFeedUrl passes through unchanged and flags stay
        /// optional.
        /// </summary>
        public static UpdateRequestType Map(Ipc.V1.UpdateRequestType value)
        {
            return new UpdateRequestType(Map(value.Target))
            {
                OverrideFeedUrl = value.OverrideFeedUrl,
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.UpdateRequestType Map(UpdateRequestType value)
        {
            return new Ipc.V1.UpdateRequestType
            {
                OverrideFeedUrl = value.OverrideFeedUrl,
                Target = Map(value.Target),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// Channel listing targets are mandatory and flags optional, as in the other request types.
        /// </summary>
        public static ListChannelsRequestType Map(Ipc.V1.ListChannelsRequestType value)
        {
            return new ListChannelsRequestType(Map(value.Target))
            {
                Flags = Map(value.Flag)
            };
        }
        public static Ipc.V1.ListChannelsRequestType Map(ListChannelsRequestType value)
        {
            return new Ipc.V1.ListChannelsRequestType
            {
                Target = Map(value.Target),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// Only flags are carried, and a cancel request may arrive with none.
        /// </summary>
        public static CancelRequestType Map(Ipc.V1.CancelRequestType value)
        {
            return new CancelRequestType()
            {
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.CancelRequestType Map(CancelRequestType value)
        {
            return new Ipc.V1.CancelRequestType
            {
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// A repair target carries nothing but its required application.
        /// </summary>
        public static RepairRequestTargetType Map(Ipc.V1.RepairRequestTargetType value)
        {
            return new RepairRequestTargetType(value.application.Require());
        }
        public static Ipc.V1.RepairRequestTargetType Map(RepairRequestTargetType value)
        {
            return new Ipc.V1.RepairRequestTargetType
            {
                application = value.Application,
            };
        }
        public static List<RepairRequestTargetType> Map(List<Ipc.V1.RepairRequestTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.RepairRequestTargetType> Map(List<RepairRequestTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Same shape as the update request: mandatory targets, an optional override feed URL and
        /// optional flags.
        /// </summary>
        public static RepairRequestType Map(Ipc.V1.RepairRequestType value)
        {
            return new RepairRequestType(Map(value.Target))
            {
                OverrideFeedUrl = value.OverrideFeedUrl,
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.RepairRequestType Map(RepairRequestType value)
        {
            return new Ipc.V1.RepairRequestType
            {
                OverrideFeedUrl = value.OverrideFeedUrl,
                Target = Map(value.Target),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// An uninstall target carries only its required application.
        /// </summary>
        public static UninstallRequestTargetType Map(Ipc.V1.UninstallRequestTargetType value)
        {
            return new UninstallRequestTargetType(value.application.Require());
        }
        public static Ipc.V1.UninstallRequestTargetType Map(UninstallRequestTargetType value)
        {
            return new Ipc.V1.UninstallRequestTargetType()
            {
                application = value.Application,
            };
        }
        public static List<UninstallRequestTargetType> Map(List<Ipc.V1.UninstallRequestTargetType>? value)
        {
            if (value == null) throw new InvalidInputException("Ziele nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.UninstallRequestTargetType> Map(List<UninstallRequestTargetType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// Mandatory uninstall targets with optional flags.
        /// </summary>
        public static UninstallRequestType Map(Ipc.V1.UninstallRequestType value)
        {
            return new UninstallRequestType(Map(value.Target))
            {
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.UninstallRequestType Map(UninstallRequestType value)
        {
            return new Ipc.V1.UninstallRequestType
            {
                Target = Map(value.Target),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// ApplicationInfo goes through the nullable overload, so an item may lack it, while
        /// application and TargetPath are required. The constructor takes the info first, in a
        /// different order from the wire fields.
        /// </summary>
        public static ListApplicationsResponseItemType Map(Ipc.V1.ListApplicationsResponseItemType value)
        {
            return new ListApplicationsResponseItemType(Map(value.ApplicationInfo), value.application.Require(), value.TargetPath.Require());
        }
        public static Ipc.V1.ListApplicationsResponseItemType Map(ListApplicationsResponseItemType value)
        {
            return new Ipc.V1.ListApplicationsResponseItemType
            {
                ApplicationInfo = Map(value.ApplicationInfo),
                application = value.Application,
                TargetPath = value.TargetPath,
            };
        }
        /// <summary>
        /// Items are mandatory on the way in; null raises InvalidInputException with its own "Items
        /// nicht gesetzt" message.
        /// </summary>
        public static List<ListApplicationsResponseItemType> Map(List<Ipc.V1.ListApplicationsResponseItemType>? value)
        {
            if (value == null) throw new InvalidInputException("Items nicht gesetzt");
            return value.Select(Map).ToList();
        }
        public static List<Ipc.V1.ListApplicationsResponseItemType> Map(List<ListApplicationsResponseItemType> value)
        {
            return value.Select(Map).ToList();
        }
        /// <summary>
        /// The singular wire field Application holds the list of items and maps to the domain's
        /// Applications.
        /// </summary>
        public static ListApplicationsResponseType Map(Ipc.V1.ListApplicationsResponseType value)
        {
            return new ListApplicationsResponseType(Map(value.Application));
        }
        public static Ipc.V1.ListApplicationsResponseType Map(ListApplicationsResponseType value)
        {
            return new Ipc.V1.ListApplicationsResponseType
            {
                Application = Map(value.Applications)
            };
        }
        /// <summary>
        /// The application filter is optional, and NonEmptyOrNull() is applied in both directions,
        /// so inbound and outbound treat an empty filter string the same way.
        /// </summary>
        public static ListApplicationsRequestType Map(Ipc.V1.ListApplicationsRequestType value)
        {
            return new ListApplicationsRequestType()
            {
                Application = value.Application.NonEmptyOrNull(),
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.ListApplicationsRequestType Map(ListApplicationsRequestType value)
        {
            return new Ipc.V1.ListApplicationsRequestType
            {
                Application = value.Application.NonEmptyOrNull(),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// Both the id and the version of an accepted agreement are required.
        /// </summary>
        public static LegalAgreementType Map(Ipc.V1.LegalAgreementType value)
        {
            return new LegalAgreementType(value.Id.Require(), value.Version.Require());
        }
        public static Ipc.V1.LegalAgreementType Map(LegalAgreementType value)
        {
            return new Ipc.V1.LegalAgreementType
            {
                Id = value.Id,
                Version = value.Version,
            };
        }
        public static List<LegalAgreementType>? Map(List<Ipc.V1.LegalAgreementType>? value)
        {
            return value?.Select(Map).ToList();
        }
        public static List<Ipc.V1.LegalAgreementType>? Map(List<LegalAgreementType>? value)
        {
            return value?.Select(Map).ToList();
        }
        /// <summary>
        /// All five fields are required, including the local path and the MIME type of the
        /// agreement document.
        /// </summary>
        public static RequiredLegalAgreementType Map(Ipc.V1.RequiredLegalAgreementType value)
        {
            return new RequiredLegalAgreementType(value.Id.Require(), value.Version.Require(), value.description.Require(), value.localPath.Require(), value.mimeType.Require());
        }
        public static Ipc.V1.RequiredLegalAgreementType Map(RequiredLegalAgreementType value)
        {
            return new Ipc.V1.RequiredLegalAgreementType
            {
                Id = value.Id,
                Version = value.Version,
                description = value.Description,
                localPath = value.LocalPath,
                mimeType = value.MimeType,
            };
        }
        /// <summary>
        /// Optional list: it is used for RequiredLegalAgreements in the check-for-updates response,
        /// where null stays null.
        /// </summary>
        public static List<RequiredLegalAgreementType>? Map(List<Ipc.V1.RequiredLegalAgreementType>? value)
        {
            return value?.Select(Map).ToList();
        }
        public static List<Ipc.V1.RequiredLegalAgreementType>? Map(List<RequiredLegalAgreementType>? value)
        {
            return value?.Select(Map).ToList();
        }
        /// <summary>
        /// The agreement list is optional here, so a request without LegalAgreement produces a null
        /// list, not an error.
        /// </summary>
        public static AcceptLegalAgreementRequestType Map(Ipc.V1.AcceptLegalAgreementRequestType value)
        {
            return new AcceptLegalAgreementRequestType()
            {
                LegalAgreements = Map(value.LegalAgreement),
                Flags = Map(value.Flag),
            };
        }
        public static Ipc.V1.AcceptLegalAgreementRequestType Map(AcceptLegalAgreementRequestType value)
        {
            return new Ipc.V1.AcceptLegalAgreementRequestType
            {
                LegalAgreement = Map(value.LegalAgreements),
                Flag = Map(value.Flags),
            };
        }
        /// <summary>
        /// An empty payload like SwitchChannelResponseType; the input carries nothing to copy.
        /// </summary>
        public static AcceptLegalAgreementResponseType Map(Ipc.V1.AcceptLegalAgreementResponseType value)
        {
            return new AcceptLegalAgreementResponseType();
        }
        public static Ipc.V1.AcceptLegalAgreementResponseType Map(AcceptLegalAgreementResponseType value)
        {
            return new Ipc.V1.AcceptLegalAgreementResponseType();
        }
        /// <summary>
        /// Decodes the top-level request. The id and origin are checked before the payload is
        /// looked at, so a bad origin fails even when the payload is valid. The payload is then
        /// matched by runtime type against ten request classes, each handled by its own overload.
        /// </summary>
        public static RequestType Map(Ipc.V1.RequestType value)
        {
            var id = value.id.Require();
            var origin = Map(value.origin);
            IRequest request;
            // Type patterns never match null, so a null Item falls to default together with any
            // unlisted payload type, and both raise InvalidInputException. A new request kind
            // needs a case here and in the outbound switch below.
            switch (value.Item)
            {
                case Ipc.V1.CheckForUpdatesRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.ListApplicationsRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.ListChannelsRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.SwitchChannelRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.UpdateRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.InstallRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.UninstallRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.RepairRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.CancelRequestType req:
                    request = Map(req);
                    break;
                case Ipc.V1.AcceptLegalAgreementRequestType req:
                    request = Map(req);
                    break;
                default:
                    throw new InvalidInputException("Ungültige Anfrage");
            }
            // The decoded payload is stored through the IRequest interface; callers recover the
            // concrete type from RequestType.Request.
            return new RequestType(id, origin, request);
        }
        /// <summary>
        /// The header fields are set first and the payload afterwards. If the domain request is of
        /// an unlisted type, the switch throws and the half-built result is discarded.
        /// </summary>
        public static Ipc.V1.RequestType Map(RequestType value)
        {
            var result = new Ipc.V1.RequestType
            {
                id = value.Id,
                origin = Map(value.Origin),
            };
            // Matches the domain request's runtime type; a null Request reaches default and
            // throws.
            switch (value.Request)
            {
                case CheckForUpdatesRequestType req:
                    result.Item = Map(req);
                    break;
                case ListApplicationsRequestType req:
                    result.Item = Map(req);
                    break;
                case ListChannelsRequestType req:
                    result.Item = Map(req);
                    break;
                case SwitchChannelRequestType req:
                    result.Item = Map(req);
                    break;
                case UpdateRequestType req:
                    result.Item = Map(req);
                    break;
                case InstallRequestType req:
                    result.Item = Map(req);
                    break;
                case UninstallRequestType req:
                    result.Item = Map(req);
                    break;
                case RepairRequestType req:
                    result.Item = Map(req);
                    break;
                case CancelRequestType req:
                    result.Item = Map(req);
                    break;
                case AcceptLegalAgreementRequestType req:
                    result.Item = Map(req);
                    break;
                default:
                    throw new InvalidInputException("Ungültige Anfrage");
            }
            return result;
        }
        /// <summary>
        /// Decodes the top-level response. requestId is required, and the payload is matched by
        /// runtime type against seven kinds. ErrorType is one of them, so an error can stand as the
        /// entire response payload.
        /// </summary>
        public static ResponseType Map(Ipc.V1.ResponseType value)
        {
            var requestId = value.requestId.Require();
            IResponse response;
            switch (value.Item)
            {
                case Ipc.V1.CheckForUpdatesResponseType resp:
                    response = Map(resp);
                    break;
                // Uses the nullable ErrorType overload, but resp is non-null inside a type
                // pattern, so the result stored in response is never null.
                case Ipc.V1.ErrorType resp:
                    response = Map(resp);
                    break;
                case Ipc.V1.ListApplicationsResponseType resp:
                    response = Map(resp);
                    break;
                case Ipc.V1.ListChannelsResponseType resp:
                    response = Map(resp);
                    break;
                case Ipc.V1.SwitchChannelResponseType resp:
                    response = Map(resp);
                    break;
                case Ipc.V1.TaskStatusResponseType resp:
                    response = Map(resp);
                    break;
                case Ipc.V1.AcceptLegalAgreementResponseType resp:
                    response = Map(resp);
                    break;
                // A null Item or an unlisted payload type ends here with "Ungültige Antwort".
                default:
                    throw new InvalidInputException("Ungültige Antwort");
            }
            return new ResponseType(requestId, response);
        }
        /// <summary>
        /// Outbound counterpart: requestId is copied first and the Item is chosen by the domain
        /// response's runtime type.
        /// </summary>
        public static Ipc.V1.ResponseType Map(ResponseType value)
        {
            var result = new Ipc.V1.ResponseType
            {
                requestId = value.RequestId,
            };
            // A null Response or a response type without a case reaches default and throws, so
            // every new response kind needs a case here and in the inbound switch.
            switch (value.Response)
            {
                case CheckForUpdatesResponseType resp:
                    result.Item = Map(resp);
                    break;
                case ErrorType resp:
                    result.Item = Map(resp);
                    break;
                case ListApplicationsResponseType resp:
                    result.Item = Map(resp);
                    break;
                case ListChannelsResponseType resp:
                    result.Item = Map(resp);
                    break;
                case SwitchChannelResponseType resp:
                    result.Item = Map(resp);
                    break;
                case TaskStatusResponseType resp:
                    result.Item = Map(resp);
                    break;
                case AcceptLegalAgreementResponseType resp:
                    result.Item = Map(resp);
                    break;
                default:
                    throw new InvalidInputException("Ungültige Antwort");
            }
            return result;
        }
    }
}
