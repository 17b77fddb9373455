using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Quanedex.Tests
{
    /// <summary>
    /// The feed jobs of quanedex-verctl, each run as its own process against feeds the library
    /// published: over http from a served folder, or from an exported .dar archive.
    /// </summary>
    public class FeedJobTests
    {
        private static string AppPath(VerctlInstallation installation, string file = "") => Path.Combine(installation.Root, "app", file);

        private static string Readme(VerctlInstallation installation) => File.ReadAllText(AppPath(installation, "readme.txt"));

        private static string List(VerctlInstallation installation) => installation.RunInstalled("list").Output.Trim();

        private static void Install(VerctlInstallation installation, string feedUrl, params string[] options)
        {
            var arguments = new[] { "install", TestFeed.Name, "--feed", feedUrl, "--key", "cert.pem", "--path", "app" };
            var result = installation.RunInstalled(Concat(arguments, options));
            Assert.True(result.ExitCode == 0, result.Error);
        }

        private static string[] Concat(string[] first, string[] second)
        {
            var all = new string[first.Length + second.Length];
            first.CopyTo(all, 0);
            second.CopyTo(all, first.Length);
            return all;
        }

        [Fact]
        public void InstallFromHttpFeedTakesPathLocalNameAndVersion()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            feed.Publish("1.1");

            Install(installation, server.Url, "--local-name", "test", "--version", "1.0");

            Assert.Equal($"Demo [Version: 1.0] ({AppPath(installation)})", List(installation));
            Assert.Equal("Version 1.0", Readme(installation));
            Assert.Contains("<LocalName>test</LocalName>", File.ReadAllText(AppPath(installation, "versionInfo.xml")));
        }

        [Fact]
        public void InstallEnsurePresentFromArchiveTellsWhetherSomethingChanged()
        {
            using var installation = new VerctlInstallation();
            var feed = new TestFeed(installation.Root, "http://127.0.0.1:9/");
            feed.Publish("1.0");
            feed.ExportDar("stable", Path.Combine(installation.Root, "demo.dar"));
            string[] arguments = { "install", TestFeed.Name, "--archive", "demo.dar", "--key", "cert.pem", "--path", "app", "--ensure-present" };

            Assert.Equal(1, installation.RunInstalled(arguments).ExitCode);
            Assert.Equal(0, installation.RunInstalled(arguments).ExitCode);
            Assert.Equal($"Demo [Version: 1.0] ({AppPath(installation)})", List(installation));
        }

        [Fact]
        public void InstallRefusesForeignSignatureAndTamperedFile()
        {
            using var installation = new VerctlInstallation();
            var foreign = new TestFeed(Path.Combine(installation.Root, "foreign"), "http://127.0.0.1:9/", new RSACryptoServiceProvider(2048));
            foreign.Publish("1.0");
            var dar = foreign.ExportDar("stable", Path.Combine(installation.Root, "foreign.dar"));

            var result = installation.RunInstalled("install", TestFeed.Name, "--feed", "dar:" + dar, "--key", "cert.pem", "--path", "app");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Invalid signature", result.Error);
            Assert.False(Directory.Exists(AppPath(installation)));

            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            var hash = Quanedex.ApplicationManagement.FileHashing.GetHash(Path.Combine(installation.Root, "sources", "1.0", "readme.txt"));
            using (var blob = new DeflateStream(File.Create(Path.Combine(feed.FeedPath, "blob", hash.Substring(0, 2), hash.Substring(2) + ".bin")), CompressionMode.Compress))
            {
                var data = Encoding.UTF8.GetBytes("Version 6.6");
                blob.Write(data, 0, data.Length);
            }

            result = installation.RunInstalled("install", TestFeed.Name, "--feed", server.Url, "--key", "cert.pem", "--path", "app");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Ungültige Signatur für Pfad readme.txt", result.Error);
            Assert.False(Directory.Exists(AppPath(installation)));
        }

        [Fact]
        public void UpdateCheckListsNewVersionAndUpdateInstallsIt()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            feed.Publish("1.1");

            Assert.Contains("Neue Version 1.1 [demo-app]", installation.RunInstalled("update", "--check").Output);
            Assert.Equal(0, installation.RunInstalled("update").ExitCode);

            Assert.Equal($"Demo [Version: 1.1] ({AppPath(installation)})", List(installation));
            Assert.Equal("Version 1.1", Readme(installation));
        }

        [Fact]
        public void UpdateWithLegalAgreementStopsUntilAgreed()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            feed.Publish("1.1");
            var agreement = Path.Combine(installation.Root, "lizenz.rtf");
            File.WriteAllText(agreement, @"{\rtf1 Lizenz}");
            using (var administration = feed.Open())
                administration.SetLegalAgreement("lizenz", "2", "Lizenzvereinbarung", agreement, "application/rtf");

            var refused = installation.RunInstalled("update");

            Assert.Equal(254, refused.ExitCode);
            Assert.Contains("Lizenzvereinbarung", refused.Output);
            Assert.Equal("Version 1.0", Readme(installation));

            Assert.Equal(0, installation.RunInstalled("update", "--agree").ExitCode);
            Assert.Equal("Version 1.1", Readme(installation));
            Assert.Contains("<Id>lizenz</Id><Version>2</Version>", File.ReadAllText(Path.Combine(installation.Root, "data", "agreements.xml")));
        }

        [Fact]
        public void UpdateToGivenVersionNeedsOneApplication()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            feed.Publish("1.1");
            feed.Publish("1.2");

            var withoutTarget = installation.RunInstalled("update", "--version", "1.1");
            Assert.Equal(255, withoutTarget.ExitCode);
            Assert.Contains("Angabe einer Version erfordert Angabe einer einzelnen Anwendung", withoutTarget.Error);

            Assert.Equal(0, installation.RunInstalled("update", TestFeed.Name, "--version", "1.1").ExitCode);
            Assert.Equal("Version 1.1", Readme(installation));
        }

        [Fact]
        public void UpdateFromArchiveFollowsTheArchivesChannel()
        {
            using var installation = new VerctlInstallation();
            var feed = new TestFeed(installation.Root, "http://127.0.0.1:9/");
            feed.Publish("1.0");
            feed.Publish("2.0", "beta");
            feed.ExportDar("stable", Path.Combine(installation.Root, "stable.dar"));
            feed.ExportDar("beta", Path.Combine(installation.Root, "beta.dar"));
            Assert.Equal(0, installation.RunInstalled("install", TestFeed.Name, "--archive", "stable.dar", "--key", "cert.pem", "--path", "app").ExitCode);

            Assert.Equal(0, installation.RunInstalled("update", "--archive", "beta.dar").ExitCode);

            Assert.Equal("Version 2.0", Readme(installation));
        }

        [Fact]
        public void RepairRestoresChangedAndDeletedFiles()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            var appInfo = File.ReadAllText(AppPath(installation, "appInfo.xml"));
            File.AppendAllText(AppPath(installation, "appInfo.xml"), "<!-- verändert -->");
            File.Delete(AppPath(installation, "readme.txt"));

            Assert.Equal(0, installation.RunInstalled("repair", TestFeed.Name).ExitCode);

            Assert.Equal("Version 1.0", Readme(installation));
            Assert.Equal(appInfo, File.ReadAllText(AppPath(installation, "appInfo.xml")));
        }

        [Fact]
        public void SetChannelMakesUpdateFollowIt()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            feed.Publish("1.1");
            feed.Publish("2.0", "beta");

            Assert.Equal(0, installation.RunInstalled("set-channel", TestFeed.Name, "--to", "beta").ExitCode);
            installation.RunInstalled("update");

            Assert.Equal("Version 2.0", Readme(installation));
        }

        [Fact]
        public void UninstallRemovesApplicationOnlyWhenConfirmed()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);

            var declined = installation.RunInstalled("uninstall", TestFeed.Name);
            Assert.Equal(0, declined.ExitCode);
            Assert.Contains("Standardantwort: N", declined.Output);
            Assert.True(File.Exists(AppPath(installation, "versionInfo.xml")));

            Assert.Equal(0, installation.RunInstalled("uninstall", TestFeed.Name, "-y").ExitCode);

            Assert.False(Directory.Exists(AppPath(installation)));
            Assert.DoesNotContain("<Target ", File.ReadAllText(installation.TargetsPath));
        }

        [Fact]
        public void FailingToolRollsBackUpdateWithItsMessage()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            feed.Publish("1.1", configure: version => version.AddAfterExecute(
                new Quanedex.ApplicationManagement.CommandType("quanedex-example.exe", "tool fail \"Bitte zuerst schließen\"")), addFiles: TestFeed.AddExampleTool);

            var result = installation.RunInstalled("update");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Fehler 6: Bitte zuerst schließen", result.Error);
            Assert.Equal("Version 1.0", Readme(installation));
            Assert.False(File.Exists(AppPath(installation, "quanedex-example.exe")));
            Assert.Empty(Directory.GetFiles(AppPath(installation), "*dalnevik_tmp*"));
        }

        [Fact]
        public void CheckSkipsIncompatibleVersionsAndFollowsChannelMigration()
        {
            using var installation = new VerctlInstallation();
            using var server = new FeedServer(Path.Combine(installation.Root, "feeds"));
            var feed = new TestFeed(installation.Root, server.Url);
            feed.Publish("1.0");
            Install(installation, server.Url);
            feed.Publish("1.1", compatibleSourceVersions: new[] { "1.0" });
            feed.Publish("1.2", compatibleSourceVersions: new[] { "0.9" });

            Assert.Contains("Neue Version 1.1 [demo-app]", installation.RunInstalled("update", "--check").Output);

            feed.Publish("3.0", "lts");
            using (var administration = feed.Open())
                administration.SetChannelMigration("stable", "lts");

            Assert.Contains("Neue Version 3.0 [demo-app]", installation.RunInstalled("update", "--check").Output);
        }
    }
}
