using System;
using System.IO;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;
using Xunit;

namespace Quanedex.Tests
{
    /// <summary>
    /// Requests through the pipe to a real worker process, started as the connector starts it.
    /// </summary>
    public class IpcTests
    {
        private static Task<VerctlConnector> StartWorkerAsync(VerctlInstallation installation)
        {
            return VerctlConnector.StartAsync(RequestOriginType.Manual, Path.Combine(installation.Root, "data"), false,
                new VerctlFinder(installation.ExePath));
        }

        [Fact]
        public async Task WorkerAnswersListApplications()
        {
            using var installation = new VerctlInstallation();
            var appPath = installation.CreateApplicationFolder("app", "demo-app");
            using var connector = await StartWorkerAsync(installation);

            var response = await connector.GetInterface().RequestAsync(new ListApplicationsRequestType { Application = appPath });

            var item = Assert.Single(response.Applications);
            Assert.Equal("demo-app", item.Application);
            Assert.Equal(appPath, item.TargetPath);
            Assert.Equal("Produkt demo-app", item.ApplicationInfo.Product);
        }

        [Fact]
        public async Task WorkerErrorArrivesWithItsCodeAndMessage()
        {
            using var installation = new VerctlInstallation();
            using var connector = await StartWorkerAsync(installation);

            var exception = await Assert.ThrowsAsync<ApplicationManagementException>(() =>
                connector.GetInterface().RequestAsync(new ListChannelsRequestType(new() { new ListChannelsRequestTargetType("no-such-app") })));

            Assert.Equal(ErrorCode.TargetNotFound, exception.Code);
            Assert.Equal("Es wurden keine Anwendungen mit dem angegebenen Namen gefunden", exception.Message);
        }
    }
}
