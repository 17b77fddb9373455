namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// What an update target asks for. Clients send Update; the worker acts on it as
    /// DownloadAndInstall, the same value.
    /// </summary>
    public enum UpdateOperationType
    {
        Update,
        DownloadOnly,
        Repair,
        DownloadAndInstall = Update,
    }
}
