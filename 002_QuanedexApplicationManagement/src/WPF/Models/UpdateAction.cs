using System.ComponentModel;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// What is to be done with an application; the descriptions are shown in the action selection.
    /// </summary>
    public enum UpdateAction
    {
        [Description("Keine Aktion")]
        None,

        [Description("Aktualisieren")]
        Update,

        [Description("Reparieren")]
        Repair,

        [Description("Installieren")]
        Install,

        [Description("Deinstallieren")]
        Uninstall,
    }
}
