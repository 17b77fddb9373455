/*
 * Plain data shapes for the inter-process messages of application management, with no behaviour
 * beyond constructors that copy their arguments into properties. A request travels as a
 * RequestType that pairs an id and an origin with one IRequest payload. An answer travels as a
 * ResponseType that pairs a request id string with one IResponse payload. Many payloads carry a
 * Target list whose entries each name an application, plus an optional Flags list. Constructors
 * assign only their parameters, so every other property keeps its default: lists and strings stay
 * null and bools stay false until set.
 */
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Ipc
{
    #region Request and Response types

    /// <summary>
    /// A named flag value. Important is false when the constructor argument is omitted. The same
    /// type fills the Flags lists of requests and the SetFlags list of TaskStatusResponseType.
    /// </summary>
    public class FlagType
    {
        public FlagType(string value, bool important = false)
        {
            Value = value;
            Important = important;
        }
        public string Value { get; set; }
        public bool Important { get; set; }
    }

    /// <summary>
    /// Envelope for one request. The constructor stores the payload reference as given, so later
    /// changes to that IRequest object show through the envelope.
    /// </summary>
    public class RequestType
    {
        public RequestType(string id, RequestOriginType origin, IRequest request)
        {
            Id = id;
            Origin = origin;
            Request = request;
        }

        public IRequest Request { get; set; }
        public RequestOriginType Origin { get; set; }
        public string Id { get; set; }
    }

    /// <summary>
    /// Only Target is set by the constructor. IncludeUpToDate and IncludeApplicationInfo start
    /// false, and OverrideFeedUrl and Flags start null, so a sender must assign each one it wants.
    /// </summary>
    public class CheckForUpdatesRequestType : IRequest
    {
        public CheckForUpdatesRequestType(List<CheckForUpdatesRequestTargetType> target)
        {
            Target = target;
        }

        public bool IncludeUpToDate { get; set; }
        public bool IncludeApplicationInfo { get; set; }
        public string OverrideFeedUrl { get; set; }
        public List<CheckForUpdatesRequestTargetType> Target { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    /// <summary>
    /// Through Install, each target reuses InstallRequestTargetType, so one check entry can carry
    /// the same application, path, version and feed details an install request would. With no
    /// constructor, every property here starts null or false.
    /// </summary>
    public class CheckForUpdatesRequestTargetType
    {
        public List<string> IncludeMetadata { get; set; }
        public bool IncludeIntermediaries { get; set; }
        public List<ValueFilterType> MetadataFilter { get; set; }
        public InstallRequestTargetType Install { get; set; }
        public string Application { get; set; }
    }

    public class ValueFilterType
    {
        public ValueFilterType(string key, ValueFilterOperatorType @operator, string value)
        {
            Key = key;
            Operator = @operator;
            Value = value;
        }
        public string Key { get; set; }
        public ValueFilterOperatorType Operator { get; set; }
        public string Value { get; set; }
    }

    public class ListChannelsResponseType : IResponse
    {
        public ListChannelsResponseType(List<ListChannelsResponseTargetType> target)
        {
            Target = target;
        }

        public List<ListChannelsResponseTargetType> Target { get; set; }
    }

    public class ListChannelsResponseTargetType
    {
        public ListChannelsResponseTargetType(string application, List<ChannelType> channels)
        {
            Application = application;
            Channels = channels;
        }
        public List<ChannelType> Channels { get; set; }
        public string Application { get; set; }
    }

    /// <summary>
    /// Pairs an application name and target path with its ApplicationInfoType. The constructor
    /// checks nothing, so a null argument is stored as null.
    /// </summary>
    public class ListApplicationsResponseItemType
    {
        public ListApplicationsResponseItemType(ApplicationInfoType applicationInfo, string application, string targetPath)
        {
            ApplicationInfo = applicationInfo;
            Application = application;
            TargetPath = targetPath;
        }
        public ApplicationInfoType ApplicationInfo { get; set; }
        public string Application { get; set; }
        public string TargetPath { get; set; }
    }
    public class ListApplicationsResponseType : IResponse
    {
        public ListApplicationsResponseType(List<ListApplicationsResponseItemType> applications)
        {
            Applications = applications;
        }

        public List<ListApplicationsResponseItemType> Applications { get; set; }
    }

    public class ListApplicationsRequestType : IRequest
    {
        public string Application { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    /// <summary>
    /// IsCurrent is not a constructor parameter, so a new channel reads as not current until it is
    /// set. Metadata stays null unless assigned.
    /// </summary>
    public class ChannelType
    {
        public ChannelType(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
        public bool IsCurrent { get; set; }
        public List<MetadataType> Metadata { get; set; }
    }

    /// <summary>
    /// Target and Error are separate lists, so one response can report results for some
    /// applications and failures for others. RequiredLegalAgreements is left null by the
    /// constructor.
    /// </summary>
    public class CheckForUpdatesResponseType : IResponse
    {
        public CheckForUpdatesResponseType(List<CheckForUpdatesResponseTargetType> target, List<CheckForUpdatesResponseErrorType> error)
        {
            Target = target;
            Error = error;
        }

        public List<CheckForUpdatesResponseTargetType> Target { get; set; }
        public List<CheckForUpdatesResponseErrorType> Error { get; set; }
        public List<RequiredLegalAgreementType> RequiredLegalAgreements { get; set; }
    }

    public class CheckForUpdatesResponseTargetType
    {
        public CheckForUpdatesResponseTargetType(string application, string targetPath)
        {
            Application = application;
            TargetPath = targetPath;
        }
        public string TargetPath { get; set; }
        public string CurrentVersion { get; set; }
        public ApplicationInfoType ApplicationInfo { get; set; }
        public List<UpdateType> Updates { get; set; }
        public string Application { get; set; }
    }

    /// <summary>
    /// The constructor takes application, targetPath, code, message in that order, while the
    /// assignments run in a different order. Callers must follow the parameter order, not the
    /// property order.
    /// </summary>
    public class CheckForUpdatesResponseErrorType
    {
        public CheckForUpdatesResponseErrorType(string application, string targetPath, string code, string message)
        {
            Application = application;
            TargetPath = targetPath;
            Message = message;
            Code = code;
        }
        public string TargetPath { get; set; }
        public string Message { get; set; }
        public string Code { get; set; }
        public string Application { get; set; }
    }

    public class ApplicationInfoType
    {
        public ApplicationInfoType(string product, string rootPath, bool isApplicationManagement)
        {
            Product = product;
            RootPath = rootPath;
            IsApplicationManagement = isApplicationManagement;
        }
        public string Product { get; set; }
        public string RootPath { get; set; }
        public string IconPath { get; set; }
        /// <summary>
        /// Because IconIndex is nullable, a missing index (null) stays distinct from index zero.
        /// </summary>
        public int? IconIndex { get; set; }
        public string IconImagePath { get; set; }
        public bool IsApplicationManagement { get; set; }
        public List<string> IgnoredRunningApplications { get; set; }
        public List<MetadataType> Metadata { get; set; }
    }

    public class UpdateType
    {
        public UpdateType(string version)
        {
            Version = version;
        }
        public string Version { get; set; }
        public List<MetadataType> Metadata { get; set; }
    }

    /// <summary>
    /// OverrideFeedUrl applies to the whole request, unlike InstallRequestTargetType.FeedUrls,
    /// which is held per target.
    /// </summary>
    public class UpdateRequestType : IRequest
    {
        public UpdateRequestType(List<UpdateRequestTargetType> target)
        {
            Target = target;
        }

        public string OverrideFeedUrl { get; set; }
        public List<UpdateRequestTargetType> Target { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    public class UpdateRequestTargetType
    {
        public UpdateRequestTargetType(string application, UpdateOperationType operation, string targetVersion)
        {
            Application = application;
            Operation = operation;
            TargetVersion = targetVersion;
        }
        public UpdateOperationType Operation { get; set; }
        public string TargetVersion { get; set; }
        public string Application { get; set; }
    }

    public class InstallRequestType : IRequest
    {
        public InstallRequestType(List<InstallRequestTargetType> target)
        {
            Target = target;
        }

        public List<InstallRequestTargetType> Target { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    /// <summary>
    /// The constructor stores the feedUrls and validAuthorities list references without copying
    /// them, so caller changes to those lists remain visible. LocalName and OverrideChannel are not
    /// constructor parameters and stay null unless set.
    /// </summary>
    public class InstallRequestTargetType
    {
        public InstallRequestTargetType(string application, string targetPath, string targetVersion, List<string> feedUrls, List<byte[]> validAuthorities)
        {
            Application = application;
            TargetPath = targetPath;
            TargetVersion = targetVersion;
            FeedUrls = feedUrls;
            ValidAuthorities = validAuthorities;
        }
        public string Application { get; set; }
        public List<string> FeedUrls { get; set; }
        public List<byte[]> ValidAuthorities { get; set; }
        public string TargetPath { get; set; }
        public string TargetVersion { get; set; }
        public string LocalName { get; set; }
        public string OverrideChannel { get; set; }
    }

    /// <summary>
    /// Repair and uninstall targets hold the same single field but are distinct types, so a repair
    /// target cannot go into an UninstallRequestType list, nor the reverse.
    /// </summary>
    public class RepairRequestTargetType
    {
        public RepairRequestTargetType(string application)
        {
            Application = application;
        }
        public string Application { get; set; }
    }

    public class UninstallRequestTargetType
    {
        public UninstallRequestTargetType(string application)
        {
            Application = application;
        }
        public string Application { get; set; }
    }

    public class RepairRequestType : IRequest
    {
        public RepairRequestType(List<RepairRequestTargetType> target)
        {
            Target = target;
        }

        public string OverrideFeedUrl { get; set; }
        public List<RepairRequestTargetType> Target { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    public class UninstallRequestType : IRequest
    {
        public UninstallRequestType(List<UninstallRequestTargetType> target)
        {
            Target = target;
        }

        public List<UninstallRequestTargetType> Target { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    public class ListChannelsRequestType : IRequest
    {
        public ListChannelsRequestType(List<ListChannelsRequestTargetType> target)
        {
            Target = target;
        }

        public List<ListChannelsRequestTargetType> Target { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    public class ListChannelsRequestTargetType
    {
        public ListChannelsRequestTargetType(string application)
        {
            Application = application;
        }

        public List<string> IncludeMetadata { get; set; }
        public List<ValueFilterType> MetadataFilter { get; set; }
        public string Application { get; set; }
    }

    /// <summary>
    /// Names one application directly instead of a Target list, so each request switches the
    /// channel of a single application.
    /// </summary>
    public class SwitchChannelRequestType : IRequest
    {
        public SwitchChannelRequestType(string application, string targetChannel)
        {
            Application = application;
            TargetChannel = targetChannel;
        }

        public string Application { get; set; }
        public string TargetChannel { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    /// <summary>
    /// RequestId is a plain string, and nothing in these types ties it to a RequestType.Id. Any
    /// pairing comes from the value the builder copies in.
    /// </summary>
    public class ResponseType
    {
        public ResponseType(string requestId, IResponse response)
        {
            RequestId = requestId;
            Response = response;
        }

        public IResponse Response { get; set; }
        public string RequestId { get; set; }
    }

    /// <summary>
    /// Implements IResponse, so it can stand as a whole ResponseType payload and also as the Error
    /// of a TaskStatusResponseType.
    /// </summary>
    public class ErrorType : IResponse
    {
        public ErrorType(string code, string value)
        {
            Code = code;
            Value = value;
        }

        public string Code { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Has no members. As an IResponse, its type alone is the answer.
    /// </summary>
    public class SwitchChannelResponseType : IResponse
    {
    }

    /// <summary>
    /// Every progress field is nullable, so one status message can carry any subset of them.
    /// Completed is a plain bool and reads false unless set.
    /// </summary>
    public class TaskStatusResponseType : IResponse
    {
        public string TargetPath { get; set; }
        public TaskStatusOperation? Operation { get; set; }
        public int? Progress { get; set; }
        /// <summary>
        /// Byte counts use ulong?, which rules out negative values and reaches past long.MaxValue.
        /// </summary>
        public ulong? DownloadTotalBytes { get; set; }
        public ulong? DownloadCompletedBytes { get; set; }
        public ulong? DownloadBytesPerSecond { get; set; }
        public string Description { get; set; }
        public bool Completed { get; set; }
        public ErrorType Error { get; set; }
        public List<FlagType> SetFlags { get; set; }
    }

    /// <summary>
    /// Carries only Flags and no Target list. What it cancels is not expressed in this payload.
    /// </summary>
    public class CancelRequestType : IRequest
    {
        public List<FlagType> Flags { get; set; }
    }

    public class LegalAgreementType
    {
        public LegalAgreementType(string id, string version)
        {
            Id = id;
            Version = version;
        }

        public string Id { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Derives from LegalAgreementType, so an instance with its description, local path and MIME
    /// type can be placed in AcceptLegalAgreementRequestType.LegalAgreements, whose element type
    /// declares only Id and Version.
    /// </summary>
    public class RequiredLegalAgreementType : LegalAgreementType
    {
        /// <summary>
        /// Id and version go to the base constructor, which runs before the three extra fields are
        /// assigned.
        /// </summary>
        public RequiredLegalAgreementType(string id, string version, string description, string localPath, string mimeType) : base(id, version)
        {
            LocalPath = localPath;
            MimeType = mimeType;
            Description = description;
        }

        public string Description { get; set; }
        public string LocalPath { get; set; }
        public string MimeType { get; set; }
    }

    public class AcceptLegalAgreementRequestType : IRequest
    {
        public List<LegalAgreementType> LegalAgreements { get; set; }
        public List<FlagType> Flags { get; set; }
    }

    /// <summary>
    /// Has no members. As an IResponse, its type alone acknowledges the acceptance request.
    /// </summary>
    public class AcceptLegalAgreementResponseType : IResponse
    {
    }

    #endregion

}
