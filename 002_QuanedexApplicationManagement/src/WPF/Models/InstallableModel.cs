using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// A known application that is not installed yet; selecting it chooses its installation.
    /// </summary>
    public class InstallableModel : INotifyPropertyChanged
    {
        private readonly CommonApplications.CommonApplication _application;
        private UpdateAction _action;

        public InstallableModel(CommonApplications.CommonApplication application)
        {
            _application = application;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string Name => _application.Name;

        public string ProductName => _application.ProductName;

        public UpdateAction Action
        {
            get => _action;
            set
            {
                if (value == _action)
                {
                    return;
                }

                _action = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Selected));
            }
        }

        public bool Selected
        {
            get => Action == UpdateAction.Install;
            set => Action = value ? UpdateAction.Install : UpdateAction.None;
        }

        /// <summary>Always an installation, also where nothing was selected (the installer).</summary>
        public ApplyingModel CreateApplying() => new(Name, ProductName, CommonApplications.GetInstallPath(_application), UpdateAction.Install);

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
