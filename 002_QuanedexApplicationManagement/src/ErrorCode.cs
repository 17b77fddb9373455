/*
 * Error codes of the application management. The numeric value travels as text over IPC and is
 * shown to users, so each member keeps its explicit value.
 */
namespace Quanedex.ApplicationManagement;

public enum ErrorCode
{
    Unknown = 0,
    ApplicationDidNotExit = 1,
    AutoElevated = 2,
    CancelWithUrl = 3,
    CorruptedDownload = 4,
    CorruptedInstallation = 5,
    CustomMessage = 6,
    ExternalCommandFailed = 7,
    FeedApplicationNotFound = 8,
    FeedBlobNotFound = 9,
    FeedChannelNotFound = 10,
    FeedEmpty = 11,
    FeedUnavailable = 12,
    FeedVersionNotFound = 13,
    FileDeleteFailed = 14,
    FileMoveFailed = 15,
    InvalidFeed = 16,
    InvalidFormat = 17,
    InvalidInput = 18,
    InvalidOperation = 19,
    InvalidVersionContent = 20,
    InvalidVersionInfo = 21,
    IpcFailed = 22,
    LockingFailed = 23,
    MultipleTargets = 24,
    NetworkError = 25,
    RollbackFailed = 26,
    SecurityViolation = 27,
    SuperUserRequired = 28,
    TargetNotEmpty = 29,
    TargetNotFound = 30,
    UnknownChannel = 31,
    UnsupportedFlag = 32,
    UnsupportedSourceVersion = 33,
    UpdateRequired = 34,
    VerctlNotInstalled = 35,
    VerctlProcessError = 36,
}
