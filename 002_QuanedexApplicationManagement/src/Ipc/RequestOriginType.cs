namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// Who asked: a user (Manual) or a check running unnoticed (Background).
    /// </summary>
    public enum RequestOriginType
    {
        Background,
        Manual,
    }
}
