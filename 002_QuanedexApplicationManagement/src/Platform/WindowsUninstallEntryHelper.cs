/*
 * Writes the entry of an installed application into the system's list of programs, with the
 * management tool as its uninstaller, on Windows.
 */
using Microsoft.Win32;

namespace Quanedex.ApplicationManagement.Platform
{
    public class WindowsUninstallEntryHelper : IUninstallEntryHelper
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public void RegisterApplication(string applicationName, string localName, string productName, string rootPath, string version,
            string publisher, string managementToolPath, AdditionalInstallElements additionalInstallElements)
        {
            var subKeyPath = UninstallKeyPath + "Quanedex_" + applicationName + (localName != null ? "_" + localName : "");
            var keyName = @"HKEY_LOCAL_MACHINE\" + subKeyPath;
            SafeAccess.ValidateRegistryKey(keyName);

            using (var key = Registry.LocalMachine.CreateSubKey(subKeyPath))
            {
                key.SetValue("DisplayName", localName != null ? productName + " (" + localName + ")" : productName);
                key.SetValue("DisplayVersion", version);
                if (publisher != null)
                {
                    key.SetValue("Publisher", publisher);
                }
                key.SetValue("InstallLocation", rootPath);
                key.SetValue("DisplayIcon", managementToolPath);
                key.SetValue("UninstallString", LegacyPathUtils.CombineArguments(new[] { managementToolPath, "--uninstall", "--target", rootPath }));
                key.SetValue("NoModify", 1);
                key.SetValue("NoRepair", 1);
            }

            additionalInstallElements.AddRegistryKeyPath(keyName);
        }
    }
}
