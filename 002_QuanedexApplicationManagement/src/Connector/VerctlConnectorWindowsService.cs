using System.Linq;
using System.ServiceProcess;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.Connector
{
    /// <summary>
    /// Startet verctl als Windows Dienst
    /// </summary>
    public class VerctlConnectorWindowsService : VerctlConnectorIpc
    {
        #region Fields

        /// <summary>
        /// Der Windows-Dienst
        /// </summary>
        private readonly ServiceController _serviceController;

        #endregion


        #region Constructors

        /// <summary>
        /// Startet den verctl Dienst
        /// </summary>
        /// <param name="origin">Der Ursprung der Anfragen an den verctl-Prozess</param>
        /// <param name="dataDirectory">Das Datenverzeichnis von verctl</param>
        /// <param name="serviceName">Der Name des verctl-Systemdienstes</param>
        public VerctlConnectorWindowsService(RequestOriginType origin, string dataDirectory, string serviceName) : base(origin, dataDirectory)
        {
            _serviceController = new ServiceController(serviceName);
            if (_serviceController.Status != ServiceControllerStatus.Stopped)
            {
                // Dienst wird gerade mit eine anderen Anfrage auf Installation verwendet
                throw new ApplicationManagementException(ErrorCode.IpcFailed, "Updatedienst derzeit beschäftigt");
            }

            var arguments = GetArguments().ToArray();
            Logger.Log($"Starte Dienst {serviceName} mit Argumenten [{string.Join(", ", arguments)}]");
            _serviceController.Start(arguments);
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Tötet den verctl-Prozess
        /// </summary>
        protected override void Kill()
        {
            try
            {
                _serviceController.Stop();
            }
            catch
            {
                // Bereits gestoppt?
            }
        }

        protected override string EscapeArgument(string argument)
        {
            return argument;
        }

        #endregion
    }
}
