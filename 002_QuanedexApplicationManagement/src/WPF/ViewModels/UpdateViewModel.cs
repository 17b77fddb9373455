/*
 * Presents installed applications with pending updates, shows a button label summarising the
 * pending actions, and passes the chosen work plus required legal agreements to the applying flow.
 * Each app's PropertyChanged triggers ReloadActionText, so the label and the apply command's
 * enabled state follow changes to the apps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;
using WpfApp = System.Windows.Application;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class UpdateViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private const string FallbackActionText = "Aktionen durchführen";

        private readonly Command _applyCommand;

        private string _actionText = FallbackActionText;

        public UpdateViewModel(ICollection<InstalledApplicationModel> apps, IReadOnlyCollection<RequiredLegalAgreementType> requiredLegalAgreements, bool isInstaller)
        {
            Apps = apps;
            RequiredLegalAgreements = requiredLegalAgreements;
            ApplyCommand = _applyCommand = new Command(Apply);
            CancelCommand = new Command(() => { WpfApp.Current.Shutdown(); });
            ProxyOptionsCommand = new Command(() => { ViewManager.Show(new ProxySettingsViewModel()); });

            // Only apps present at construction are subscribed; handlers are never detached here.
            foreach (var app in apps)
            {
                app.PropertyChanged += (sender, args) =>
                {
                    ReloadActionText();
                };
            }

            // The elevation icon is set only in installer mode; otherwise UpdateButtonImageSource
            // stays null.
            if (isInstaller)
            {
                UpdateButtonImageSource = WindowsIconUtil.GetUacImageSource();
            }

            ReloadActionText();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ICommand ApplyCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ProxyOptionsCommand { get; }

        public ICollection<InstalledApplicationModel> Apps { get; }

        public IReadOnlyCollection<RequiredLegalAgreementType> RequiredLegalAgreements { get; }

        public ImageSource? UpdateButtonImageSource { get; }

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
            // CreateApplying yields several entries per app, flattened here; None actions are
            // dropped before ShowApplying.
            var applyables = Apps.SelectMany(x => x.CreateApplying()).Where(x => x.Action != UpdateAction.None).ToList();

            ShowApplying(applyables, RequiredLegalAgreements, false);
        }

        private void ReloadActionText()
        {
            // Collects the distinct non-None actions across every update of every app.
            var actions = Apps
                .SelectMany(x => x.Updates)
                .Select(x => x.Action)
                .Where(x => x != UpdateAction.None)
                .Distinct()
                .ToArray();

            bool hasActions = actions.Length > 0;

            if (!hasActions)
            {
                // No pending action: fixed text and, below, a disabled apply command.
                ActionText = "Keine Aktion";
            }
            else if (actions.Length == 1)
            {
                // Counts updates, not apps, carrying that action: two apps each with one Update
                // give "2 Programme aktualisieren", while a single one gives that update's product
                // name.
                var visibleActionsApps = Apps
                    .SelectMany(x => x.Updates)
                    .Where(x => x.Action == actions[0])
                    .Select(x => x.ProductName)
                    .ToList();
                var length = visibleActionsApps.Count;
                string actionProcessText;
                if (actions[0] == UpdateAction.Update)
                {
                    actionProcessText = (length == 1 ? visibleActionsApps[0] : $"{length} Programme") + " aktualisieren";
                }
                else
                {
                    // A single action other than Update keeps the generic text.
                    actionProcessText = FallbackActionText;
                }
                ActionText = actionProcessText;
            }
            else
            {
                // Mixed actions, for example one Update and one other action, fall back to the
                // generic text.
                ActionText = FallbackActionText;
            }

            _applyCommand.Enabled = hasActions;
        }
    }
}
