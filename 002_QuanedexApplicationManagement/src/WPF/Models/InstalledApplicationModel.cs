using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// An installed application with its installations (several when it is installed under local
    /// names). It is highlighted when an update is waiting, and reports a change of any
    /// installation's action as its own.
    /// </summary>
    public class InstalledApplicationModel : INotifyPropertyChanged
    {
        public InstalledApplicationModel(IReadOnlyList<CheckForUpdatesResponseTargetType> targets)
        {
            Target = targets[0];
            Updates = targets.Select(x => new InstallationModel(x)).ToList();
            Highlight = Updates.Any(x => x.UpdateVersion != null);
            foreach (var update in Updates)
            {
                update.PropertyChanged += (_, e) => PropertyChanged?.Invoke(this, e);
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public CheckForUpdatesResponseTargetType Target { get; }

        public string ProductName => Updates[0].ProductName;

        public bool Highlight { get; }

        public IReadOnlyList<InstallationModel> Updates { get; }

        /// <summary>The installations that have an action; never one with none.</summary>
        public IEnumerable<ApplyingModel> CreateApplying() => Updates.Where(x => x.Action != UpdateAction.None).Select(x => x.CreateApplying());

        /// <summary>One model per application, from the targets of an update check.</summary>
        public static List<InstalledApplicationModel> FromTargets(IEnumerable<CheckForUpdatesResponseTargetType> targets) =>
            targets.GroupBy(x => x.Application).Select(x => new InstalledApplicationModel(x.ToList())).ToList();
    }
}
