/*
 * Opens a connection to a separate verctl process that is reached over IPC. ElevateAsync first
 * tries an installed Windows service when auto-elevation is allowed; if that yields nothing, it
 * launches the verctl executable with elevation. StartAsync launches it without elevation. Both
 * launch paths build a VerctlConnectorProcess and await ConnectAsync, and they dispose it if
 * connecting throws, so callers only ever receive connected instances. Dispose forwards once to
 * the virtual Dispose(bool), which subclasses override.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Connector
{
    public abstract class VerctlConnector: IDisposable
    {
        /// <summary>
        /// Set after the first Dispose call, so Dispose(true) runs at most once per instance.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Compared against the names of installed services and passed to the service connector.
        /// </summary>
        public const string ServiceName = "QuanedexApplicationManagement";

        public abstract IIpcInterface GetInterface();

        /// <summary>
        /// The service route runs only when the caller supports auto-elevation, configuration does
        /// not disable it, and the platform is Windows. A null result from that attempt means
        /// either no service or a failed connect, and both fall through to an elevated process
        /// launch.
        /// </summary>
        public async static Task<VerctlConnector> ElevateAsync(RequestOriginType origin, string dataDirectory, bool supportsAutoElevation, bool currentProcessIsVerctl, VerctlFinder finder = null)
        {
            if (supportsAutoElevation && !AppmgConfiguration.DisableAutoElevation && PlatformDependent.Get().IsWindows)
            {
                var windows = await TryElevateUsingWindowsServiceAsync(origin, dataDirectory);
                if (windows != null)
                    return windows;
            }

            return await LaunchProcessAsync(origin, dataDirectory, currentProcessIsVerctl, elevate: true, finder);
        }

        public static Task<VerctlConnector> StartAsync(RequestOriginType origin, string dataDirectory, bool currentProcessIsVerctl, VerctlFinder finder = null)
        {
            return LaunchProcessAsync(origin, dataDirectory, currentProcessIsVerctl, elevate: false, finder);
        }

        /// <summary>
        /// When the current process is verctl, the path is its own entry assembly location.
        /// Otherwise a finder is used, created with true if none was passed, and VerctlNotInstalled
        /// is thrown if it finds nothing.
        /// </summary>
        private static async Task<VerctlConnector> LaunchProcessAsync(RequestOriginType origin, string dataDirectory, bool currentProcessIsVerctl, bool elevate, VerctlFinder finder)
        {
            string verctlPath;
            if (currentProcessIsVerctl)
            {
                verctlPath = Assembly.GetEntryAssembly().Location;
            }
            else
            {
                if (finder == null) finder = new VerctlFinder(true);
                if (!finder.Found)
                    throw new ApplicationManagementException(ErrorCode.VerctlNotInstalled, "Programmverwaltung nicht installiert");
                verctlPath = finder.Path;
            }
            var connector = new VerctlConnectorProcess(origin, dataDirectory, verctlPath, elevate);
            try
            {
                await connector.ConnectAsync();
            }
            catch
            {
                // Disposing before the bare rethrow means a failed connect leaves no half-open
                // connector behind, and the original exception and stack are kept.
                connector.Dispose();
                throw;
            }
            return connector;
        }

        /// <summary>
        /// Returns null instead of throwing when no service has exactly this name or when
        /// connecting fails, so ElevateAsync can fall back.
        /// </summary>
        private async static Task<VerctlConnector> TryElevateUsingWindowsServiceAsync(RequestOriginType origin, string dataDirectory)
        {
            var services = ServiceController.GetServices();
            var found = false;
            foreach (var item in services)
            {
                if (item.ServiceName == ServiceName)
                {
                    found = true;
                    break;
                }
            }
            if (!found) return null;

            Logger.Log("Hole Administratorrechte automatisch");

            VerctlConnectorWindowsService connector = null;
            try
            {
                connector = new VerctlConnectorWindowsService(origin, dataDirectory, ServiceName);
                await connector.ConnectAsync();
                return connector;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Administratorrechte konnten nicht automatisch geholt werden");
                // The connector is still null if its constructor threw.
                connector?.Dispose();
            }

            return null;
        }

        public void Dispose()
        {
            if (!_disposed)
                Dispose(true);
            _disposed = true;
        }
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Subclasses establish the connection here; the factory methods call it right after
        /// construction.
        /// </summary>
        protected abstract Task ConnectAsync();
    }
}
