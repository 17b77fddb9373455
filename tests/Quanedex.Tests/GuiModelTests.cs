/*
 * Feeds the GUI models hand-built update-check responses and command lines, then checks the update
 * and install requests they produce. No window or WPF dispatcher is involved.
 */
using System.Collections.Generic;
using System.Linq;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF;
using Quanedex.ApplicationManagement.WPF.Models;
using Xunit;

namespace Quanedex.Tests
{
    /// <summary>
    /// What the GUI's models turn into requests; the models need no WPF.
    /// </summary>
    public class GuiModelTests
    {
        /// <summary>
        /// A demo-app target at path with its current version and the versions offered as updates;
        /// pass no updates for an installation that is up to date.
        /// </summary>
        private static CheckForUpdatesResponseTargetType Target(string path, string current, params string[] updates) =>
            new("demo-app", path) { CurrentVersion = current, Updates = updates.Select(x => new UpdateType(x)).ToList() };

        [Fact]
        public void InstallationsWithNewVersionBecomeUpdatesToThatVersion()
        {
            // /opt/b has no updates and is left out; /opt/a becomes the single highlighted entry
            // and is expected to request 1.2 with DownloadAndInstall.
            var apps = InstalledApplicationModel.FromTargets(new[] { Target("/opt/a", "1.0", "1.1", "1.2"), Target("/opt/b", "1.2") });

            var app = Assert.Single(apps);
            Assert.True(app.Highlight);
            var applying = Assert.Single(app.CreateApplying());
            var request = applying.CreateUpdateRequest();
            Assert.Equal("/opt/a", request.Application);
            Assert.Equal("1.2", request.TargetVersion);
            Assert.Equal(UpdateOperationType.DownloadAndInstall, request.Operation);

            // Before this change only one applying model came back, so the second entry yields
            // none by default. Setting it to Repair adds it after the Update.
            app.Updates[1].Action = UpdateAction.Repair;
            Assert.Equal(new[] { UpdateAction.Update, UpdateAction.Repair }, app.CreateApplying().Select(x => x.Action).ToArray());
        }

        [Fact]
        public void CloneKeepsCommandLineOptions()
        {
            // --wait-pid takes the next value, 42, as a number.
            var info = new InvocationInfo(new CliParser(new[] { "--update", "--skip-update-success", "--skip-unavailable", "--wait-pid", "42" }));

            var clone = info.Clone();

            Assert.True(clone.SkipUpdateSuccessPage);
            Assert.True(clone.SkipUnavailableTargets);
            Assert.Equal(42, clone.WaitPid);
        }

        [Fact]
        public void InstallRequestTakesFeedFromCommandLineAndFallsBackToOwnAuthority()
        {
            // The --feed URL from the command line becomes the request's only feed URL.
            var info = new InvocationInfo(new CliParser(new[] { "--install", "--feed", "http://127.0.0.1:9/" }));
            var applying = new ApplyingModel("demo-app", "Demo", "/opt/quanedex/demo-app", UpdateAction.Install);

            var request = applying.CreateInstallRequest(info);

            Assert.Equal(new List<string> { "http://127.0.0.1:9/" }, request.FeedUrls);
            // The single valid authority is CommonApplications.AuthorityAppMg1.
            Assert.Equal(CommonApplications.AuthorityAppMg1, Assert.Single(request.ValidAuthorities));
            Assert.Equal("/opt/quanedex/demo-app", request.TargetPath);
        }
    }
}
