/*
 * Wraps one installation from an update check for the action selection. The constructor takes the
 * last entry of the target's Updates as the update version, preselects Update when one exists, and
 * builds the list of offered actions to match. Changes to Action raise PropertyChanged, which
 * InstalledApplicationModel forwards as its own. CreateApplying then turns the chosen action into
 * an ApplyingModel for the applying step.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// One installation of an application, as the update check reports it, with the action chosen
    /// for it: an update when a newer version exists, else none.
    /// </summary>
    public class InstallationModel : INotifyPropertyChanged
    {
        private readonly CheckForUpdatesResponseTargetType _target;
        private UpdateAction _action;

        public InstallationModel(CheckForUpdatesResponseTargetType target)
        {
            _target = target;
            // The last entry counts as the newest version. A null or empty Updates list gives
            // null, which means the installation is current.
            UpdateVersion = target.Updates?.LastOrDefault()?.Version;
            _action = UpdateVersion != null ? UpdateAction.Update : UpdateAction.None;
            // Update is offered only when an update version exists, and Install is never offered
            // here.
            AvailableActions = (UpdateVersion != null
                    ? new[] { UpdateAction.None, UpdateAction.Update, UpdateAction.Repair, UpdateAction.Uninstall }
                    : new[] { UpdateAction.None, UpdateAction.Repair, UpdateAction.Uninstall })
                .GetEnumValues().ToList();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Falls back to the application key when there is no ApplicationInfo or it has no Product.
        /// </summary>
        public string ProductName => _target.ApplicationInfo?.Product ?? _target.Application;

        public string RootPath => _target.TargetPath;

        public string? CurrentVersion => _target.CurrentVersion;

        /// <summary>The newest version offered, null when the installation is current.</summary>
        public string? UpdateVersion { get; }

        public IReadOnlyList<EnumValue<UpdateAction>> AvailableActions { get; }

        public UpdateAction Action
        {
            get => _action;
            set
            {
                // An unchanged value returns early, so setting the same action raises no event.
                if (value == _action)
                {
                    return;
                }

                _action = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// TargetVersion stays null when no update exists, for example when Repair or Uninstall is
        /// chosen for a current installation.
        /// </summary>
        public ApplyingModel CreateApplying() => new(_target.Application, ProductName, RootPath, Action)
        {
            TargetVersion = UpdateVersion,
            IgnoredRunningApplications = _target.ApplicationInfo?.IgnoredRunningApplications,
        };

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
