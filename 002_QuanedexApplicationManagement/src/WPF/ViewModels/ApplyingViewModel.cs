/*
 * Applies a batch of install, update, repair and uninstall actions, then finishes or cancels.
 * RunAsync may first hand over to a running-processes view. It then gets an elevated connector,
 * sends any accepted legal agreements, and sends one request per action group in turn, routing
 * progress to the matching app model or to the title. One cancellation source is shared by every
 * request and is tripped by the cancel command or by closing the window; _closing decides between
 * shutdown and an error view. Afterwards the result flags choose a reboot view or enable Finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;
using Quanedex.ApplicationManagement.WPF.SetupDeployment;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class ApplyingViewModel : TaskViewModel, INotifyPropertyChanged, IGuardClose
    {
        private const string CancelTitle = "Der Vorgang wird abgebrochen...";
        private readonly InvocationInfo _info;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly Command _cancelCommand;
        private readonly Command _finishCommand;
        /// <summary>
        /// Maps each app's RootPath to its model so that statuses naming a target path reach the
        /// right app; a later app with the same root path replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, ApplyingModel> _pathToVm = new Dictionary<string, ApplyingModel>();
        /// <summary>
        /// Set before the running-processes check runs, so the check happens at most once per
        /// instance, even when it throws.
        /// </summary>
        private bool _alreadyCheckedForRunningProcesses;
        /// <summary>
        /// True when cancellation came from closing the window. Once the cancelled request ends, it
        /// makes RunAsync shut the application down instead of showing an error view.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Set once the user confirms cancellation and never cleared, so later cancel or close
        /// attempts only show a wait message.
        /// </summary>
        private bool _cancelling;
        private string _title = "Der Vorgang wird gestartet...";
        private bool _working = true;
        private DeploymentExperienceModel _deploymentExperience;

        public ApplyingViewModel(IReadOnlyCollection<ApplyingModel> apps)
        {
            _info = App.InvocationInfo ?? throw new Exception("Die Anwendung wurde nicht initialisiert");
            // Apps is the sorted list that sets the processing order and the titles; _pathToVm
            // below is filled from the unsorted input, which holds the same models.
            Apps = apps.OrderBy(x => x.ApplicationName, ApplicationPrioritizingNameComparer.Instance).ToList();
            CancelCommand = _cancelCommand = new Command(Cancel);
            FinishCommand = _finishCommand = new Command(Finish)
            {
                Enabled = false
            };

            foreach (var vm in apps)
            {
                _pathToVm[vm.RootPath] = vm;
            }

            // An empty list satisfies the first All, so it gets the install titles. Any mix of
            // actions, or a list of only repairs or only uninstalls, gets the generic titles.
            if (Apps.All(x => x.Action == UpdateAction.Install))
            {
                InProgressTitle = "Programm-Installation";
                DoneTitle = "Die Installation ist abgeschlossen.";
            }
            else if (Apps.All(x => x.Action == UpdateAction.Update))
            {
                InProgressTitle = "Aktualisierung der Anwendungen";
                DoneTitle = "Die Aktualisierung ist abgeschlossen.";
            }
            else
            {
                InProgressTitle = "Anwenden der Änderungen.";
                DoneTitle = "Die Änderungen wurden angewandt.";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CancelCommand { get; }

        public ICommand FinishCommand { get; }

        public IReadOnlyCollection<RequiredLegalAgreementType> AcceptedAgreements { get; set; }

        public IReadOnlyCollection<ApplyingModel> Apps { get; }

        public DeploymentExperienceModel DeploymentExperience
        {
            get => _deploymentExperience;
            private set
            {
                if (Equals(value, _deploymentExperience))
                {
                    return;
                }

                _deploymentExperience = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            private set
            {
                if (value == _title)
                {
                    return;
                }

                _title = value;
                OnPropertyChanged();
            }
        }

        public string InProgressTitle { get; private set; }
        public string DoneTitle { get; private set; }

        public bool Working
        {
            get => _working;
            private set
            {
                if (value == _working)
                {
                    return;
                }

                _working = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// While work runs, closing is refused and turned into a cancel request flagged as closing.
        /// If the user confirms, the application shuts down once the cancelled request ends.
        /// </summary>
        public bool CanClose()
        {
            // Once the work is done there is nothing left to cancel.
            if (!Working)
            {
                return true;
            }

            Cancel(true);
            return false;
        }

        private void Cancel()
        {
            Cancel(false);
        }

        private void Cancel(bool closing)
        {
            if (_cancelling)
            {
                // If we are already cancelling, and the user invokes close on the MainWindow, we just tell the
                // user to wait a little longer.
                _closing |= closing;
                MessageBox.Show(
                    "Der Vorgang wird derzeit abgebrochen. Die Änderungen werden rückgängig gemacht.\n\nBitte haben Sie einen Moment Geduld.",
                    Application.Current.MainWindow?.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation,
                    MessageBoxResult.OK);
                return;
            }

            // Only a confirmed cancel records the closing flag and trips the token; a declined
            // prompt leaves the running work untouched.
            if (AskForCancel())
            {
                _closing = closing;
                _cancelling = true;
                Title = CancelTitle;
                // Trips the token handed to every request in RunAsync; an
                // OperationCanceledException there ends in shutdown or an error view, depending on
                // _closing.
                _cts.Cancel();
            }
        }

        private bool AskForCancel()
        {
            // With no work running, the cancel is accepted without a prompt.
            if (!Working)
            {
                return true;
            }

            var result = MessageBox.Show("Wollen Sie den Vorgang wirklich abbrechen?",
                Application.Current.MainWindow?.Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation,
                MessageBoxResult.No);
            return result == MessageBoxResult.Yes;
        }

        protected override async Task RunAsync()
        {
            // Returns early when the running-processes view has taken over, and this instance is
            // passed to that view. A later run of the same instance skips the check because
            // _alreadyCheckedForRunningProcesses is set.
            if (CheckForRunningProcesses())
            {
                return;
            }

            // The deployment experience is disposed when this block ends, whether by success,
            // cancellation or another exception. A null result, when no extension is configured,
            // is simply skipped by using.
            using (var deploymentExperienceCancelable = StartDeploymentExperience())
            {
                var flags = new ResultFlags();
                try
                {
                    // Installs and uninstalls need explicit elevation; a batch of only updates and
                    // repairs passes false.
                    var requiresExplicitElevation = Apps.Any(x =>
                        x.Action == UpdateAction.Install || x.Action == UpdateAction.Uninstall);

                    var connector = await _info.GetElevatedConnectorAsync(requiresExplicitElevation);
                    await AcceptLegalAgreementsAsync(connector);

                    // GroupBy keeps the order in which each action first appears in the sorted
                    // Apps, and each group's request is awaited before the next one starts. For
                    // example, sorted actions Update, Install, Update give one update request
                    // holding both updates, then one install request.
                    foreach (var group in Apps.GroupBy(x => x.Action))
                    {
                        // Reset for each group because status descriptions from the previous
                        // request may have replaced the title.
                        Title = InProgressTitle;
                        IpcTask task;
                        switch (group.Key)
                        {
                            case UpdateAction.Update:
                            {
                                var request = new UpdateRequestType(group.Select(x => x.CreateUpdateRequest()).ToList())
                                {
                                    // Only update and repair requests carry the feed override;
                                    // install requests instead pass the invocation info to each
                                    // app's request.
                                    OverrideFeedUrl = _info.OverrideFeedUrl
                                };
                                task = connector.GetInterface().RequestAsync(request, _cts.Token);
                                break;
                            }
                            case UpdateAction.Repair:
                            {
                                var request = new RepairRequestType(group.Select(x => x.CreateRepairRequest()).ToList())
                                {
                                    OverrideFeedUrl = _info.OverrideFeedUrl
                                };
                                task = connector.GetInterface().RequestAsync(request, _cts.Token);
                                break;
                            }
                            case UpdateAction.Install:
                            {
                                var request = new InstallRequestType(group.Select(x => x.CreateInstallRequest(_info)).ToList());
                                task = connector.GetInterface().RequestAsync(request, _cts.Token);
                                break;
                            }
                            case UpdateAction.Uninstall:
                            {
                                var request = new UninstallRequestType(group.Select(x => x.CreateUninstallRequest()).ToList());
                                task = connector.GetInterface().RequestAsync(request, _cts.Token);
                                break;
                            }
                            default:
                                // This is not an OperationCanceledException, so it leaves RunAsync
                                // without being caught here.
                                throw new ArgumentOutOfRangeException(nameof(group.Key), "Ungültige Aktion");
                        }

                        // Each property change of the task re-reads its Status through
                        // ApplyStatus.
                        task.PropertyChanged += (sender, args) => ApplyStatus(task);

                        await task.AsTask();
                        // Result flags of every group are accumulated through Apply and checked
                        // once, after the last group.
                        flags.Apply(task.ResultFlags);
                    }
                    
                    // Cleared before the next view is chosen, so from here on CanClose lets the
                    // window close without a prompt.
                    Working = false;

                    if (flags.RebootRequired)
                    {
                        // A needed reboot replaces this view, and Finish stays disabled.
                        ViewManager.Show(new RebootRequiredViewModel());
                    }
                    else
                    {
                        _cancelCommand.Enabled = false;
                        _finishCommand.Enabled = true;
                        Title = DoneTitle;

                        // When the success page is skipped, Finish relaunches and shuts down at
                        // once instead of waiting for the user.
                        if (_info.SkipUpdateSuccessPage)
                        {
                            Finish();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancel that came from closing shuts the application down; a plain cancel
                    // shows an error view.
                    if (_closing)
                    {
                        Application.Current?.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
                    }
                    else
                    {
                        ViewManager.Show(
                            new ErrorViewModel("Der Vorgang wurde durch den Benutzer abgebrochen.", null));
                    }
                }
            }
        }

        private CancelableTask StartDeploymentExperience()
        {
            // Returns null when no DeploymentExperience extension is configured, which leaves
            // DeploymentExperience unset.
            var extension = DeploymentConfigurationExtension.GetExtension<DeploymentExperience>();
            if (extension == null)
            {
                return null;
            }

            DeploymentExperience = new DeploymentExperienceModel(extension);
            // The property is set first so that bound views can show the model while its Run
            // executes as a cancelable task.
            return CancelableTask.Start(DeploymentExperience.Run, true);
        }

        private async Task AcceptLegalAgreementsAsync(VerctlConnector connector)
        {
            // Null or empty agreements send nothing. Otherwise every agreement is sent by id and
            // version in one request, before any action request and without the cancellation
            // token.
            if (AcceptedAgreements != null && AcceptedAgreements.Count > 0)
            {
                await connector.GetInterface().RequestAsync(new AcceptLegalAgreementRequestType()
                {
                    LegalAgreements = AcceptedAgreements
                        .Select(x => new LegalAgreementType(x.Id, x.Version))
                        .ToList()
                });
            }
        }

        private void ApplyStatus(IpcTask task)
        {
            if (task.Status?.TargetPath != null)
            {
                // The lookup uses the exact path string as the key, so a status for an unknown
                // path is dropped.
                if (_pathToVm.TryGetValue(task.Status.TargetPath, out var vm))
                {
                    vm.ApplyStatus(task.Status);
                }
            }
            else if (task.Status?.Description != null)
            {
                // A status without a target path but with a description updates the screen title.
                Title = task.Status.Description;
            }
        }

        private void Finish()
        {
            // The relaunch is started before the shutdown is requested.
            if (_info.RelaunchApplicationPath != null)
            {
                Process.Start(_info.RelaunchApplicationPath);
            }

            // Invoke runs the shutdown on the application's dispatcher thread, whichever thread
            // calls Finish.
            Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
        }

        private bool CheckForRunningProcesses()
        {
            // Only update, uninstall and repair apps are checked; each contributes its root path
            // and its ignored running applications.
            var apps = Apps.Where(x => x.Action == UpdateAction.Update || x.Action == UpdateAction.Uninstall ||
                                       x.Action == UpdateAction.Repair)
                .Select(x => new RunningProcessesViewModel.RunningProcessesDirectory(x.RootPath,
                    x.IgnoredRunningApplications)).ToList();

            if (apps.Count == 0)
            {
                return false;
            }

            if (_alreadyCheckedForRunningProcesses)
            {
                return false;
            }

            // Marked before the check, so a check that throws is not retried.
            _alreadyCheckedForRunningProcesses = true;
            try
            {
                var vm = new RunningProcessesViewModel(this, apps);
                // When running processes are found, that view is shown and starts its periodic
                // check, and true makes RunAsync stop.
                if (vm.CheckForRunningProcesses())
                {
                    ViewManager.Show(vm);
                    vm.StartPeriodicCheck();
                    return true;
                }
            }
            catch
            {
                // Fail silently, because this is not a critical component
            }

            return false;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
