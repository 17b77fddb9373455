/*
 * Presents applications to uninstall and hands their actions to the shared applying flow. The
 * button text and the apply command's enabled state are computed only in the constructor, from the
 * Apps passed in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Quanedex.ApplicationManagement.WPF.Models;
using WpfApp = System.Windows.Application;
using System.Windows.Media;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class UninstallViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private const string FallbackActionText = "Aktionen durchführen";

        private readonly Command _applyCommand;

        /// <summary>
        /// Replaced by ReloadActionText before the constructor returns.
        /// </summary>
        private string _actionText = FallbackActionText;

        public UninstallViewModel(ICollection<UninstallApplicationModel> apps, bool removesAppManagement)
        {
            Apps = apps;
            RemovesAppManagement = removesAppManagement;
            ApplyCommand = _applyCommand = new Command(Apply);
            CancelCommand = new Command(() => { WpfApp.Current.Shutdown(); });
            UninstallButtonImageSource = WindowsIconUtil.GetUacImageSource();

            ReloadActionText();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ICommand ApplyCommand { get; }
        public ICommand CancelCommand { get; }

        public ICollection<UninstallApplicationModel> Apps { get; }

        public bool RemovesAppManagement { get; }

        public ImageSource? UninstallButtonImageSource { get; }

        public string ActionText
        {
            get => _actionText;
            set
            {
                if (value == _actionText)
                {
                    return;
                }
                _actionText = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Apply()
        {
            // Each app yields one applying entry; entries whose action is None are dropped, and no
            // legal agreements are passed on.
            var applyables = Apps.Select(x => x.CreateApplying()).Where(x => x.Action != UpdateAction.None).ToList();

            ShowApplying(applyables, null, false);
        }

        private void ReloadActionText()
        {
            var visibleActionsApps = Apps.Select(app => app.ProductName).ToList();

            // One app gives its product name, any other count gives a number: three apps give "3
            // Programme deinstallieren", an empty list "0 Programme deinstallieren".
            ActionText = (visibleActionsApps.Count == 1 ? visibleActionsApps[0] : $"{visibleActionsApps.Count} Programme") + " deinstallieren";

            // An empty list also disables the apply command.
            _applyCommand.Enabled = visibleActionsApps.Count > 0;
        }
    }
}
