/*
 * Builds the state of the overview screen from the installed applications, the connection issues
 * and the required legal agreements. It splits installed apps by their Highlight flag and offers
 * every listed catalog application that is not already installed as installable. It picks a title
 * from whether any apps or pending updates exist. Any property change on an installed or
 * installable model reruns ReloadActionText, which recomputes the apply caption, enables or
 * disables the apply command and sets the UAC shield image. Apply collects every chosen action
 * from both collections and passes the list to ShowApplying.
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
using Quanedex.Net;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class OverviewViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private const string FallbackActionText = "Aktionen durchführen";

        private readonly Command _applyCommand;
        /// <summary>
        /// The shield image is built only when an install or uninstall action first appears, and is
        /// then reused on every later recompute.
        /// </summary>
        private readonly Lazy<ImageSource> _uacImageLazy = new Lazy<ImageSource>(WindowsIconUtil.GetUacImageSource);

        private string _title;
        private ImageSource _applyButtonImageSource;
        /// <summary>
        /// This is only a starting value, because the constructor's call to ReloadActionText
        /// replaces it.
        /// </summary>
        private string _actionText = FallbackActionText;

        public OverviewViewModel(ICollection<InstalledApplicationModel> apps,
            ICollection<string> connectionIssues, IReadOnlyCollection<RequiredLegalAgreementType> requiredLegalAgreements)
        {
            Apps = apps;
            // Both splits are copied lists, so they keep their contents if the passed collection
            // changes later, and the Has… properties count these copies.
            HighlightedApps = apps.Where(x => x.Highlight).ToList();
            NonHighlightedApps = apps.Where(x => !x.Highlight).ToList();

            ConnectionIssues = connectionIssues;
            RequiredLegalAgreements = requiredLegalAgreements;

            // Catalog entries are matched by name against each installed target's Application, so
            // a catalog entry is hidden whenever any installed app has the same name.
            var installedNames = new HashSet<string>(apps.Select(x => x.Target.Application));
            InstallableApps = CommonApplications.GetListedApplications()
                .Where(x => !installedNames.Contains(x.Name))
                .Select(x => new InstallableModel(x))
                .OrderBy(x => x.ProductName)
                .ToList();

            // The command is also kept as a Command field because ICommand has no Enabled
            // property, and ReloadActionText toggles it.
            ApplyCommand = _applyCommand = new Command(Apply);
            CancelCommand = new Command(() => Application.Current.Shutdown());
            ProxyOptionsCommand = new Command(() => ViewManager.Show(new ProxySettingsViewModel()));

            // Any property change on a model, not only a change of its action, triggers a full
            // recompute.
            foreach (var a in apps)
                a.PropertyChanged += delegate { ReloadActionText(); };

            foreach (var a in InstallableApps)
                a.PropertyChanged += delegate { ReloadActionText(); };


            // This counts update entries with a version across all apps. For example, apps with
            // one and two such updates give 3, but only zero or non-zero affects the title.
            var updateCount = apps.SelectMany(x => x.Updates).Count(x => x.UpdateVersion != null);

            // An empty app list takes priority over the update count, so it always gets the "no
            // applications installed" title.
            if (apps.Count == 0)
                _title = "Es sind derzeit keine Anwendungen installiert.";

            else if (updateCount == 0)
                _title = "Alle Anwendungen sind auf dem neuesten Stand.";
            else
                _title = "Es sind Aktualisierungen verfügbar.";

            // This must run after _applyCommand is assigned, because it sets
            // _applyCommand.Enabled.
            ReloadActionText();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand ApplyCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ProxyOptionsCommand { get; }

        public ICollection<InstalledApplicationModel> Apps { get; }

        public ICollection<InstalledApplicationModel> HighlightedApps { get; }

        public ICollection<InstalledApplicationModel> NonHighlightedApps { get; }

        public ICollection<InstallableModel> InstallableApps { get; }

        public bool HasInstallableApps => InstallableApps.Count > 0;

        public bool HasHighlightedApps => HighlightedApps.Count > 0;

        public bool HasNonHighlightedApps => NonHighlightedApps.Count > 0;

        public ICollection<string> ConnectionIssues { get; }

        public IReadOnlyCollection<RequiredLegalAgreementType> RequiredLegalAgreements { get; }

        public bool HasConnectionIssues => ConnectionIssues.Count > 0;

        public string Title
        {
            get => _title;
            private set
            {
                // Skipping equal values means the frequent recomputes raise PropertyChanged only
                // when the text really changes.
                if (value == _title)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public ImageSource ApplyButtonImageSource
        {
            get => _applyButtonImageSource;
            private set
            {
                // The static Equals handles null on either side, which matters because the image
                // is set to null whenever no UAC action is chosen.
                if (Equals(value, _applyButtonImageSource))
                    return;
                _applyButtonImageSource = value;
                OnPropertyChanged();
            }
        }

        public string ActionText
        {
            get => _actionText;
            set
            {
                if (value == _actionText)
                    return;
                _actionText = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void Apply()
        {
            // Each installed app may yield several applying entries, and only those with a real
            // action are kept. Installable apps contribute one entry each, and only when they are
            // marked Install.
            var model = Apps.SelectMany(x => x.CreateApplying()).Where(x => x.Action != UpdateAction.None).ToList();

            model.AddRange(InstallableApps.Where(x => x.Action == UpdateAction.Install).Select(x => x.CreateApplying()));

            ShowApplying(model, RequiredLegalAgreements, false);
        }

        private void ReloadActionText()
        {
            // This gathers the distinct kinds of action chosen, not the number of entries. For
            // example, three updates and one repair give the two kinds Update and Repair.
            var actions = Apps.SelectMany(x => x.Updates).Select(x => x.Action)
                .Concat(InstallableApps.Select(x => x.Action))
                .Where(x => x != UpdateAction.None)
                .Distinct().ToArray();

            var anyActions = actions.Length != 0;

            // There are three cases: no action gives "no action" and a disabled command, exactly
            // one kind gives a specific caption, and mixed kinds give the fallback text.
            if (!anyActions)
                ActionText = "Keine Aktion";
            else if (actions.Length == 1)
            {
                // This counts entries, not distinct products. One install of X gives "X
                // installieren", while two updates give "2 Programme aktualisieren", even if both
                // belong to the same product.
                var products = Apps.SelectMany(x => x.Updates).Where(x => x.Action == actions[0]).Select(x => x.ProductName).ToList();
                products.AddRange(InstallableApps.Where(x => x.Action == actions[0]).Select(x => x.ProductName));

                var count = products.Count;

                switch (actions[0])
                {
                    case UpdateAction.Update:
                        ActionText = (count == 1 ? products[0] : $"{count} Programme") + " aktualisieren";
                        break;

                    case UpdateAction.Repair:
                        ActionText = (count == 1 ? products[0] : $"{count} Programme") + " reparieren";
                        break;

                    case UpdateAction.Uninstall:
                        ActionText = (count == 1 ? products[0] : $"{count} Programme") + " deinstallieren";
                        break;

                    case UpdateAction.Install:
                        ActionText = (count == 1 ? products[0] : $"{count} Programme") + " installieren";
                        break;

                    default:
                        ActionText = FallbackActionText;
                        break;
                }
            }
            else
                ActionText = FallbackActionText;

            _applyCommand.Enabled = anyActions;

            // Install or uninstall anywhere in the set shows the shield, even when mixed with
            // other actions. Update or repair alone clears the image.
            var isUac = actions.Any(x => x == UpdateAction.Install || x == UpdateAction.Uninstall);
            ApplyButtonImageSource = isUac ? _uacImageLazy.Value : null;
        }
    }
}
