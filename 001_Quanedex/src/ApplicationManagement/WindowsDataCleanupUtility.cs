/*
 * Registers an entry under the Explorer VolumeCaches key in HKLM, so Windows Disk Cleanup can
 * remove cached *.bin and *.xml files from a Cache folder under local application data. Uninstall
 * deletes the key and does not throw if it is missing. Writing to HKLM requires administrative
 * rights.
 */
using System.IO;
using Quanedex.ApplicationManagement.Verctl;
using Microsoft.Win32;

namespace Quanedex.ApplicationManagement
{
    public static class WindowsDataCleanupUtility
    {
        private const string KeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\QUANEDEX Programmverwaltung";

        public static void Install(InvocationInfo info)
        {
            // Opening writable first keeps an existing key and its values; the key is created only
            // when absent.
            using var key = Registry.LocalMachine.OpenSubKey(KeyName, true) ?? Registry.LocalMachine.CreateSubKey(KeyName);

            key.SetValue("", "{C0E13E61-0CC6-11d1-BBB6-0060978B2AE6}");
            key.SetValue("Display", "QUANEDEX Installationsdateien");
            key.SetValue("Description", "Entfernt temporäre Dateien, die für die Installation von QUANEDEX-Software verwendet werden.");
            key.SetValue("CSIDL", 28); // CSIDL_LOCAL_APPDATA
            key.SetValue("FileList", "*.bin|*.xml");
            key.SetValue("Folder", Path.Combine(@"QUANEDEX\ApplicationManagement", "Cache"));
            key.SetValue("LastAccess", 0);
            key.SetValue("Flags", 1);

            var verctlPath = info.GetLocalManagementToolPath();
            // The icon is set only when the local tool path is known; the quoted path plus ",0"
            // selects the first icon in that file.
            if (verctlPath != null) key.SetValue("IconPath", "\"" + verctlPath + "\",0");
        }

        public static void Uninstall()
        {
            Registry.LocalMachine.DeleteSubKey(KeyName, false);
        }
    }
}
