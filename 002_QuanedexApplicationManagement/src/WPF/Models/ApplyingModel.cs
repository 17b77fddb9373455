using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// One application while its action is applied: turns the action into the target of its
    /// request and shows the progress the worker reports for its root path.
    /// </summary>
    public class ApplyingModel : INotifyPropertyChanged
    {
        private int? _progress;
        private string? _statusText;

        public ApplyingModel(string applicationName, string productName, string rootPath, UpdateAction action)
        {
            ApplicationName = applicationName;
            ProductName = productName;
            RootPath = rootPath;
            Action = action;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string ApplicationName { get; }

        public string ProductName { get; }

        /// <summary>The path the worker names in its status reports for this application.</summary>
        public string RootPath { get; }

        public UpdateAction Action { get; }

        /// <summary>The version an update installs; null lets the worker take the newest.</summary>
        public string? TargetVersion { get; set; }

        public IReadOnlyCollection<string>? IgnoredRunningApplications { get; set; }

        public int? Progress
        {
            get => _progress;
            private set
            {
                _progress = value;
                OnPropertyChanged();
            }
        }

        public string? StatusText
        {
            get => _statusText;
            private set
            {
                _statusText = value;
                OnPropertyChanged();
            }
        }

        public UpdateRequestTargetType CreateUpdateRequest() => new(RootPath, UpdateOperationType.Update, TargetVersion);

        public RepairRequestTargetType CreateRepairRequest() => new(RootPath);

        /// <summary>
        /// A known application brings its feeds and keys; a feed or archive given on the command
        /// line replaces the feeds, and without keys the management's own authority is trusted.
        /// </summary>
        public InstallRequestTargetType CreateInstallRequest(InvocationInfo info)
        {
            var target = new InstallRequestTargetType(ApplicationName, RootPath, TargetVersion, new List<string>(), new List<byte[]>());
            CommonApplications.TryGetCommonApplication(ApplicationName, target);
            if (info.OverrideFeedUrl != null)
            {
                target.FeedUrls = new List<string> { info.OverrideFeedUrl };
            }

            if (target.ValidAuthorities.Count == 0)
            {
                target.ValidAuthorities.Add(CommonApplications.AuthorityAppMg1);
            }

            return target;
        }

        public UninstallRequestTargetType CreateUninstallRequest() => new(RootPath);

        /// <summary>Called on the connection's thread for each status of this application.</summary>
        public void ApplyStatus(TaskStatus status)
        {
            Progress = status.Progress;
            StatusText = status.Description;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
