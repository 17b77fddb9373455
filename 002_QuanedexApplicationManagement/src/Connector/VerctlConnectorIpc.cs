/*
 * Base for connectors that talk to the worker through an IpcClient created for the request origin.
 * Subclasses supply Kill and argument escaping. A failed connection wait, an invalid client in
 * GetInterface, and Dispose all call Kill, so the counterpart is torn down whenever the link is
 * unusable. GetArguments builds the worker command line from the pipe name, this process id and
 * the data directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.Connector
{
    public abstract class VerctlConnectorIpc : VerctlConnector
    {
        private readonly string _dataDirectory;
        private readonly IpcClient _client;

        protected VerctlConnectorIpc(RequestOriginType origin, string dataDirectory)
        {
            _dataDirectory = dataDirectory;
            _client = new IpcClient(origin);
        }

        protected string PipeName => _client.PipeName;

        protected override async Task ConnectAsync()
        {
            try
            {
                await _client.WaitForConnection();
            }
            catch
            {
                // Kills the peer before rethrowing so it does not linger after a failed wait.
                Kill();
                throw;
            }
        }

        public override IIpcInterface GetInterface()
        {
            // Validity is checked on every call; an invalid client means the link is lost.
            if (!_client.Valid)
            {
                Kill();
                throw new ApplicationManagementException(ErrorCode.IpcFailed, "Verbindung zu Update-Prozess unterbrochen");
            }
            return _client;
        }

        protected void HandleConnectionFailure(Exception exception)
        {
            _client.HandleClientError(exception);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Kill();
        }

        /// <summary>
        /// With pipe p, pid 42, data d and no log path, this yields escaped p, --pid, 42, --data,
        /// escaped d. When a log path is set it also appends --log worker.
        /// </summary>
        protected IEnumerable<string> GetArguments()
        {
            yield return EscapeArgument(PipeName);
            yield return "--pid";
            yield return Process.GetCurrentProcess().Id.ToString();
            yield return "--data";
            yield return EscapeArgument(_dataDirectory);
            if (Logger.CurrentLogPath != null)
            {
                yield return "--log";
                yield return "worker";
            }
        }

        protected abstract void Kill();

        protected abstract string EscapeArgument(string argument);
    }
}
