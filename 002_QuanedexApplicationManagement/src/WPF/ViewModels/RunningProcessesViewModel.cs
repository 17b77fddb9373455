/*
 * Lists processes still running from a set of directories and holds back the apply step until they
 * close or the user confirms anyway. A thread-pool timer, started by StartPeriodicCheck, rescans
 * every three seconds and calls Confirm once none remain; the confirm command reaches the same
 * method after a Yes in a warning dialog. Confirm runs its body at most once, disposing the timer
 * and switching the view to the ApplyingViewModel before restarting it. Scans happen off the UI
 * thread, while list and selection updates are marshalled to the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.WPF.Models;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using WpfApp = System.Windows.Application;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class RunningProcessesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One directory to scan, together with executable names (without extension, compared
        /// case-insensitively) whose processes are not listed for it.
        /// </summary>
        public readonly struct RunningProcessesDirectory
        {
            public readonly string Path;
            public readonly IReadOnlyCollection<string> IgnoredRunningApplications;

            public RunningProcessesDirectory(string path, IReadOnlyCollection<string> ignoredRunningApplications)
            {
                Path = path;
                IgnoredRunningApplications = ignoredRunningApplications;
            }
        }

        private const int CheckMilliseconds = 3000;

        private readonly ApplyingViewModel _applying;
        private readonly IReadOnlyCollection<RunningProcessesDirectory> _directoryPaths;
        private readonly Timer _periodicTimer;
        /// <summary>
        /// Guards _confirmed so the timer callback and the confirm command cannot both run
        /// Confirm's body.
        /// </summary>
        private readonly object _lock = new();

        private bool _confirmed;
        private IReadOnlyList<RunningProcessModel> _processes;
        private RunningProcessModel? _selectedProcess;

        public RunningProcessesViewModel(ApplyingViewModel applying, IReadOnlyCollection<RunningProcessesDirectory> directoryPaths)
        {
            _applying = applying;
            _directoryPaths = directoryPaths;
            // Created with infinite due time and period, so nothing fires until StartPeriodicCheck
            // is called.
            _periodicTimer = new Timer(_ => { PeriodicCheck(); }, null, Timeout.Infinite, Timeout.Infinite);
            CancelCommand = new Command(() => { WpfApp.Current.Shutdown(); });
            ConfirmCommand = new Command(() =>
            {
                // The dialog defaults to No, so only an explicit Yes proceeds despite the listed
                // processes.
                var result = MessageBox.Show(
                    "Es kann eventuell zu Problemen während der Aktualisierung kommen. Wollen Sie wirklich fortfahren?",
                    WpfApp.Current.MainWindow?.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation,
                    MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    Confirm();
                }
            });
            FocusSelectedCommand = new Command(() => SelectedProcess?.Focus());
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ICommand ConfirmCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand FocusSelectedCommand { get; }

        public IReadOnlyList<RunningProcessModel> Processes
        {
            get => _processes;
            private set
            {
                if (Equals(value, _processes))
                {
                    return;
                }
                _processes = value;
                OnPropertyChanged();
            }
        }

        public RunningProcessModel? SelectedProcess
        {
            get => _selectedProcess;
            set
            {
                if (Equals(value, _selectedProcess))
                {
                    return;
                }
                _selectedProcess = value;
                OnPropertyChanged();
            }
        }

        public void StartPeriodicCheck()
        {
            // Starts or reschedules the timer: first check after 3000 ms, then every 3000 ms.
            _periodicTimer.Change(CheckMilliseconds, CheckMilliseconds);
        }

        public bool CheckForRunningProcesses()
        {
            // Without a platform process helper the method reports no processes, which lets the
            // periodic check confirm at once.
            IProcessHelper? helper = PlatformDependent.Get().GetProcessHelper();
            if (helper == null)
            {
                return false;
            }

            // Pairs each process with its own directory's ignore list, so filtering is judged per
            // directory; afterwards duplicate PIDs collapse to one model, titled by PID and sorted
            // by display name.
            var processes = _directoryPaths
                .SelectMany(dir =>
                {
                    return helper.GetRunningProcessesInDirectory(dir.Path).Select(process => (Process: process, dir.IgnoredRunningApplications));
                })
                .Where(x =>
                {
                    var (process, ignoredRunningApplications) = x;
                    // Processes with no known executable path cannot be matched by name and are
                    // always kept.
                    if (!string.IsNullOrEmpty(process.ExecutablePath))
                    {
                        if (ignoredRunningApplications?.Count > 0)
                        {
                            // For example, a path ending in Foo.exe gives Foo, which matches an
                            // ignored entry of foo.
                            var processName = Path.GetFileNameWithoutExtension(process.ExecutablePath);
                            if (processName != null && ignoredRunningApplications.Any(ignored => ignored.Equals(processName, StringComparison.OrdinalIgnoreCase)))
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                })
                .Select(x => x.Process.Id)
                .Distinct()
                .Select(pid => new RunningProcessModel(helper.GetProcessTitle(pid), pid))
                .OrderBy(x => x.DisplayName)
                .ToList();

            // Captured before the swap because the new list holds new model objects; the selection
            // is re-found by PID and becomes null if that process has exited.
            int? selectedPid = SelectedProcess?.ProcessId;

            // Invoke blocks this thread until the UI thread has applied the new list and
            // selection.
            WpfApp.Current.Dispatcher.Invoke(() =>
            {
                Processes = processes;
                if (selectedPid != null)
                {
                    SelectedProcess = Processes.FirstOrDefault(x => x.ProcessId == selectedPid.Value);
                }
            });

            return processes.Count > 0;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Confirm()
        {
            lock (_lock)
            {
                // A second call, from the timer or the command, returns here once the first has
                // set the flag.
                if (_confirmed)
                {
                    return;
                }
                _confirmed = true;

                // Disposing stops further timer callbacks from being scheduled; one already
                // running may still call Confirm, which the flag turns away.
                _periodicTimer.Dispose();
                ViewManager.Show(_applying);
                _applying.Restart();
            }
        }

        private void PeriodicCheck()
        {
            if (!CheckForRunningProcesses())
            {
                Confirm();
            }
        }
    }
}
