/*
 * Starts the management UI as a single instance per machine through a named mutex and turns the
 * command line into the shared static InvocationInfo. It then optionally blocks until a given
 * process exits and shows the loading view, or the error view if any of that throws. On exit it
 * disposes the mutex and the invocation's connections, then deletes every path collected in
 * TempPathsToDelete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.WPF.ViewModels;

namespace Quanedex.ApplicationManagement.WPF
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so any code can register temporary files here; the entries are only acted on in
        /// OnExit, which tries to delete each one.
        /// </summary>
        public static readonly List<string> TempPathsToDelete = new List<string>();
        public static InvocationInfo? InvocationInfo { get; private set; } = null;

        private const string AppMutexName = "QuanedexApplicationManagementUiMutex";
        private const int WaitPidMaximumMilliseconds = 60_000;

        private Mutex? _appMutex = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bool isNewInstance;
            // Requests initial ownership; isNewInstance is false when a mutex with this name
            // already exists, which means another instance is running.
            _appMutex = new Mutex(true, AppMutexName, out isNewInstance);
            if (!isNewInstance)
            {
                // Wir wurden gerade nochmal gestartet. Wir warten nicht auf deren Verctl-Request,
                // da wir die App nicht mehrfach auf dem Rechner haben wollen. Deswegen muss man
                // deren Request mit einem entsprechenden Fehler ablehnen.

                MessageBox.Show("Es läuft bereits eine QUANEDEX-Installation. Bitte schließen Sie alle Fenster der Programmverwaltung um fortzufahren.",
                    "QUANEDEX Programmverwaltung", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Exit code 1 marks the rejected second start, and the return skips the rest of
                // startup.
                Current.Shutdown(1);
                return;
            }

            var cli = new CliParser(Environment.GetCommandLineArgs().Skip(1));
            // Styles are merged before either view is shown and outside the try, so the error view
            // gets them as well.
            LoadInterface(cli);

            try
            {
                InvocationInfo = new InvocationInfo(cli);
                // Throws on timeout, and the catch below then shows the error view instead of the
                // loading view.
                WaitPid();

                ViewManager.Show(new LoadingViewModel());
            }
            catch (Exception ex)
            {
                ViewManager.Show(new ErrorViewModel(ex));
            }
        }

        private void WaitPid()
        {
            if (InvocationInfo?.WaitPid is not null)
            {
                using var process = TryGetProcess(InvocationInfo.WaitPid.Value);
                if (process is null)
                {
                    // Nichts zu tun, der Prozess ist schon nicht mehr da.
                    return;
                }

                // Diese Methode wird im UI-Thread ausgeführt, also blockiert dies die App für 60s

                process.WaitForExit(WaitPidMaximumMilliseconds);
                if (!process.HasExited)
                {
                    // Reached when WaitForExit gave up after 60 s, for example with a wait-pid of
                    // 1234 whose process is still running.
                    throw new ApplicationManagementException(ErrorCode.ApplicationDidNotExit,
                        $"Timeout beim Warten auf PID {InvocationInfo.WaitPid.Value}");
                }
            }
        }

        private static Process? TryGetProcess(int pid)
        {
            try
            {
                // Throws ArgumentException when no process with this id is running, which the
                // caller treats as already exited.
                return Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _appMutex?.Dispose();
            InvocationInfo?.Dispose();

            // File.Delete does not throw for a missing file; any other failure is swallowed so the
            // remaining paths are still tried and base.OnExit still runs.
            foreach (var temp in TempPathsToDelete)
            {
                try
                {
                    File.Delete(temp);
                }
                catch
                {
                }
            }

            base.OnExit(e);
        }

        private void LoadInterface(CliParser cli)
        {
            ApplyInterface("Modern");
        }

        private void ApplyInterface(string name)
        {
            // For the name "Modern" this loads the relative resource Interface/Modern/Styles.xaml
            // into the application's resources.
            Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("Interface/" + name + "/Styles.xaml", UriKind.Relative),
            });
        }
    }
}
