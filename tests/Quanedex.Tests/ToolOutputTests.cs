using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Verctl;
using Xunit;

namespace Quanedex.Tests
{
    /// <summary>
    /// A program shipped in a version reports through ToolOutput while the install runs in
    /// VerctlInterface, as the worker runs it.
    /// </summary>
    public class ToolOutputTests
    {
        [Fact]
        public async Task ToolStatusIsShownAndRebootIsInTheResult()
        {
            using var installation = new VerctlInstallation();
            var feed = new TestFeed(installation.Root, "http://127.0.0.1:9/");
            feed.Publish("1.0", configure: version =>
            {
                version.AddAfterExecute(new CommandType("quanedex-example.exe", "tool status \"Dienst eingerichtet\""));
                version.AddAfterExecute(new CommandType("quanedex-example.exe", "tool reboot"));
            }, addFiles: TestFeed.AddExampleTool);
            var dar = feed.ExportDar("stable", Path.Combine(installation.Root, "demo.dar"));
            var info = new InvocationInfo(new CliParser(new[] { "--no-su", "--target-config", "standalone/targets.xml" }), false)
            {
                DataDirectory = Path.Combine(installation.Root, "data")
            };
            var target = new InstallRequestTargetType(TestFeed.Name, Path.Combine(installation.Root, "app"), null,
                new List<string> { "dar:" + dar }, new List<byte[]> { File.ReadAllBytes(TestFeed.CertificatePath) });

            var task = new VerctlInterface(info).RequestAsync(new InstallRequestType(new List<InstallRequestTargetType> { target }));
            var descriptions = new List<string>();
            task.PropertyChanged += (_, _) => descriptions.Add(task.Status!.Description);
            await task.AsTask();

            Assert.Contains("Dienst eingerichtet", descriptions);
            Assert.True(task.ResultFlags!.RebootRequired);
        }
    }
}
