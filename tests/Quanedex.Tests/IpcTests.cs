using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;
using Xunit;
using TaskStatus = Quanedex.ApplicationManagement.TaskStatus;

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

        /// <summary>
        /// A version's tool reports its status and asks for a reboot while the worker installs it.
        /// </summary>
        [Fact]
        public async Task TaskRequestReportsProgressAndResultFlags()
        {
            using var installation = new VerctlInstallation();
            var feed = new TestFeed(installation.Root, "http://127.0.0.1:9/");
            feed.Publish("1.0", configure: version =>
            {
                version.AddAfterExecute(new CommandType("quanedex-example.exe", "tool status \"Dienst eingerichtet\""));
                version.AddAfterExecute(new CommandType("quanedex-example.exe", "tool reboot"));
            }, addFiles: TestFeed.AddExampleTool);
            var dar = feed.ExportDar("stable", Path.Combine(installation.Root, "demo.dar"));
            var target = new InstallRequestTargetType(TestFeed.Name, Path.Combine(installation.Root, "app"), null,
                new List<string> { "dar:" + dar }, new List<byte[]> { File.ReadAllBytes(TestFeed.CertificatePath) });
            using var connector = await StartWorkerAsync(installation);

            var task = connector.GetInterface().RequestAsync(new InstallRequestType(new List<InstallRequestTargetType> { target }));
            var statuses = new List<TaskStatus>();
            task.PropertyChanged += (_, _) => statuses.Add(task.Status!);
            await task.AsTask();

            Assert.Contains(statuses, x => x.Operation == TaskStatusOperation.Download && x.TargetPath == target.TargetPath);
            Assert.Contains(statuses, x => x.Description == "Dienst eingerichtet");
            Assert.True(task.ResultFlags!.RebootRequired);
            Assert.False(task.ResultFlags.NoChanges);
        }

        [Fact]
        public async Task CancelStopsRunningDownload()
        {
            using var demo = new InstalledDemo();
            demo.Feed.Publish("1.1");
            // Longer than the http timeout: only the cancellation can end the request early.
            demo.Server.BlobDelay = TimeSpan.FromSeconds(20);
            var watch = new Stopwatch();
            using var connector = await StartWorkerAsync(demo.Installation);
            using var cts = new CancellationTokenSource();

            var task = connector.GetInterface().RequestAsync(new UpdateRequestType(new List<UpdateRequestTargetType>
            {
                new UpdateRequestTargetType(demo.AppPath(), UpdateOperationType.DownloadOnly, "1.1")
            }), cts.Token);
            task.PropertyChanged += (_, _) =>
            {
                if (task.Status!.Operation == TaskStatusOperation.Download && !cts.IsCancellationRequested)
                {
                    watch.Start();
                    cts.Cancel();
                }
            };

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task.AsTask());
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), watch.Elapsed.ToString());
        }

        /// <summary>
        /// The controller finds verctl only through /etc/quanedex-appmg.conf, which a process reads
        /// once, so the check runs in a process of its own: the example program, which embeds the
        /// controller as a host application does.
        /// </summary>
        [Fact]
        public void EmbeddedUpdateCheckFindsNewerVersionThroughTheWorker()
        {
            const string configurationPath = "/etc/quanedex-appmg.conf";
            using var demo = new InstalledDemo();
            demo.Feed.Publish("1.1");
            var previous = File.Exists(configurationPath) ? File.ReadAllText(configurationPath) : null;
            File.WriteAllText(configurationPath, "Path_quanedex-verctl=" + demo.Installation.ExePath + "\n");
            try
            {
                var result = VerctlInstallation.RunProgram(demo.Installation.Root,
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quanedex-example.exe"), "check", "--", Path.Combine(demo.Installation.Root, "app"));

                Assert.Contains("Status: 1 Update verfügbar", result.Output);
                Assert.Contains("Updates verfügbar: ja", result.Output);
            }
            finally
            {
                if (previous == null)
                    File.Delete(configurationPath);
                else
                    File.WriteAllText(configurationPath, previous);
            }
        }

        [Fact]
        public async Task WorkerEndsWithItsClientAndOpenRequestsFail()
        {
            using var installation = new VerctlInstallation();
            var client = new IpcClient(RequestOriginType.Manual);
            using var parent = Process.Start("sleep", "2")!;
            using var worker = Process.Start(new ProcessStartInfo("mono", $"quanedex-verctl.exe connect {client.PipeName} --pid {parent.Id}")
            {
                WorkingDirectory = installation.Root,
                UseShellExecute = false,
            })!;
            await client.WaitForConnection();

            Assert.True(worker.WaitForExit(30000));
            var exception = await Assert.ThrowsAsync<ApplicationManagementException>(() =>
                client.RequestAsync(new ListApplicationsRequestType()));
            Assert.Equal(ErrorCode.IpcFailed, exception.Code);
        }
    }
}
