using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.Connector
{
    /// <summary>
    /// Startet verctl als komplett neuen Prozess
    /// </summary>
    public class VerctlConnectorProcess : VerctlConnectorIpc
    {
        #region Fields

        /// <summary>
        /// Der verctl-Prozess
        /// </summary>
        private readonly Process _process;

        /// <summary>
        /// Empfangsereignis für das Beenden des verctl-Prozesses
        /// </summary>
        private readonly TaskCompletionSource<object> _waitForExitTcs = new TaskCompletionSource<object>();

        #endregion


        #region Constructors

        /// <summary>
        /// Startet einen neuen verctl-Prozess
        /// </summary>
        /// <param name="origin">Der Ursprung der Anfragen an den verctl-Prozess</param>
        /// <param name="dataDirectory">Das Datenverzeichnis von verctl</param>
        /// <param name="verctlPath">Der Dateipfad der verctl.exe zum Starten</param>
        /// <param name="elevated">Ob der Prozess mit administrativen Rechten gestartet werden soll</param>
        public VerctlConnectorProcess(RequestOriginType origin, string dataDirectory, string verctlPath, bool elevated) : base(origin, dataDirectory)
        {
            try
            {
                var requestArguments = "connect " + string.Join(" ", GetArguments());
                Logger.Log("Starte Anwendung " + verctlPath + " " + requestArguments);
                _process = Process.Start(new ProcessStartInfo(verctlPath, requestArguments)
                {
                    Verb = elevated ? "runas" : null,
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                });

                _process.Exited += (sender, args) => HandleProcessExit();
                _process.EnableRaisingEvents = true;
            }
            catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1223)
            {
                throw new ApplicationManagementException(ErrorCode.SuperUserRequired, "Holen von Administratorrechten vom Benutzer abgebrochen");
            }
        }

        #endregion


        #region Handler

        /// <summary>
        /// Event handler für das Beenden des verctl-Prozesses
        /// </summary>
        private void HandleProcessExit()
        {
            _waitForExitTcs.SetResult(null);

            var message = _process.ExitCode == 0
                ? "Verctl beendete sich unerwartet"
                : $"Verctl beendete sich mit Code {_process.ExitCode}";

            HandleConnectionFailure(new ApplicationManagementException(ErrorCode.IpcFailed, message));
        }

        #endregion


        #region Protected methods

        /// <remarks>
        /// Wartet zusätzlich darauf, dass der verctl-Prozess nach dem Verbinden nicht unerwartet beendet wurde
        /// </remarks>
        protected override async Task ConnectAsync()
        {
            var connectTask = base.ConnectAsync();
            var processExitTask = _waitForExitTcs.Task;
            if (await Task.WhenAny(connectTask, processExitTask).ConfigureAwait(false) == processExitTask)
            {
                throw new ApplicationManagementException(ErrorCode.VerctlProcessError, $"Verctl beendete sich mit Code {_process.ExitCode}");
            }

            await connectTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Tötet den verctl-Prozess
        /// </summary>
        protected override void Kill()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }
        }

        protected override string EscapeArgument(string argument)
        {
            // Backslashes before a quote or at the end are doubled and quotes escaped, so the
            // argument arrives as it is.
            return '\"' + Regex.Replace(Regex.Replace(argument, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + '\"';
        }

        #endregion


        #region IDisposable implementation

        /// <summary>
        /// Verwirft diese Instanz sowie alle Ressourcen, inkl. verwalteten
        /// </summary>
        /// <param name="disposing"><c>true</c>, wenn das Diposing durch Code aufgerufen wurde, <c>false</c>, wenn es vom Garbage Collector ausgelöst wurde</param>
        protected override void Dispose(bool disposing)
        {
            // Ending the process on purpose is no connection failure; the exit handler would also
            // read the exit code of the disposed process.
            _process.EnableRaisingEvents = false;
            base.Dispose(disposing);
            _process.Dispose();
        }

        #endregion
    }
}
