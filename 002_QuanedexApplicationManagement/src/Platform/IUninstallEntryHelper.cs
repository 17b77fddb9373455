namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Trägt eine Anwendung in die Liste der installierten Programme des Systems ein</summary>
    public interface IUninstallEntryHelper
    {
        void RegisterApplication(string applicationName, string localName, string productName, string rootPath, string version,
            string publisher, string managementToolPath, AdditionalInstallElements additionalInstallElements);
    }
}
