namespace Quanedex.ApplicationManagement.Configuration
{
    /// <summary>
    /// An extra item an install left behind: a file or a registry key.
    /// </summary>
    public interface IInstalledAdditionalItem
    {
    }
}
