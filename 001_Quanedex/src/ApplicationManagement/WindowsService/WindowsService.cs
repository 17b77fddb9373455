/*
 * Runs the program as a Windows service and registers it with the service control manager. On
 * start, the service builds a Verctl.Program from the service arguments and starts it; on stop, it
 * stops that same instance. During install and uninstall, GeneralInstaller wraps the assembly path
 * in quotes and adds "svc", so the registered command line carries that argument.
 * ServiceInstallHelper runs both steps through the managed installer on this assembly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using Quanedex.ApplicationManagement.Connector;

namespace Quanedex.ApplicationManagement.WindowsService
{
    internal sealed class Service : ServiceBase
    {
        private Verctl.Program _program;

        public Service()
        {
            ServiceName = VerctlConnector.ServiceName;
        }

        protected override void OnStart(string[] args)
        {
            _program = new Verctl.Program(new CliParser(args), true);
            _program.StartRunningFromService();
        }

        protected override void OnStop()
        {
            // _program is set only in OnStart, so the null check covers a stop request when no
            // start has completed.
            _program?.StopRunningFromService();
        }
    }

    [RunInstaller(true)]
    public sealed class GeneralInstaller : Installer
    {
        private const string AssemblypathParameter = "assemblypath";
        private const string ServiceParameter = "svc";

        public GeneralInstaller()
        {
            Installers.AddRange(new Installer[] { new ServiceInstaller(), new ProcessInstaller() });
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            // The registered path becomes the quoted assembly path followed by " svc", e.g. C:\a
            // b\x.exe becomes "C:\a b\x.exe" svc.
            Context.Parameters[AssemblypathParameter] =
                AppendPathParameter(Context.Parameters[AssemblypathParameter], ServiceParameter);
            base.OnBeforeInstall(savedState);
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            // Uninstall rewrites the path the same way as install, so both steps see the same
            // command line.
            Context.Parameters[AssemblypathParameter] =
                AppendPathParameter(Context.Parameters[AssemblypathParameter], ServiceParameter);
            base.OnBeforeUninstall(savedState);
        }

        private static string AppendPathParameter(string path, string parameter)
        {
            if (path == null)
            {
                return null;
            }
            // Null stays null, and empty or whitespace paths come back unchanged with no parameter
            // appended.
            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }

            StringBuilder sb = new StringBuilder();
            path = path.Trim();
            // A path that already starts with a quote is kept as it is; otherwise the quotes stop
            // spaces in the path from splitting it.
            if (path[0] != '\"')
            {
                sb.Append('\"').Append(path).Append('\"');
            }
            else
            {
                sb.Append(path);
            }
            sb.Append(' ').Append(parameter);
            return sb.ToString();
        }
    }

    public sealed class ServiceInstaller : System.ServiceProcess.ServiceInstaller
    {
        public ServiceInstaller()
        {
            DisplayName = "QUANEDEX Programmverwaltung";
            Description = "Aktualisierung von QUANEDEX-Software";
            ServiceName = VerctlConnector.ServiceName;
            // With a manual start type, the service runs only when it is started explicitly.
            StartType = ServiceStartMode.Manual;
        }
    }

    public sealed class ProcessInstaller : System.ServiceProcess.ServiceProcessInstaller
    {
        public ProcessInstaller()
        {
            Account = ServiceAccount.LocalSystem;
        }
    }

    internal static class ServiceInstallHelper
    {
        private static readonly string AssemblyPath = Assembly.GetExecutingAssembly().Location;

        internal static void Install()
        {
            ManagedInstallerClass.InstallHelper(new[] { AssemblyPath });
        }

        internal static void Uninstall()
        {
            // "/u" switches InstallHelper to uninstall; both calls run the RunInstaller-marked
            // GeneralInstaller found in this assembly.
            ManagedInstallerClass.InstallHelper(new[] { "/u", AssemblyPath });
        }
    }
}
