/*
 * Each test builds an InstalledDemo, changes its feed through TestFeed, runs verctl as a separate
 * process with RunInstalled or Run, and checks the exit code, the printed text and the files under
 * app. Tests that pass install: false start without an application, so the install being tested is
 * the first one. Archives, cert.pem and app are all placed under Installation.Root and passed to
 * verctl by relative name.
 */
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
        [Fact]
        public void InstallFromHttpFeedTakesPathLocalNameAndVersion()
        {
            // No preinstalled copy, so the only install is the one with --local-name and
            // --version.
            using var demo = new InstalledDemo(install: false);
            // With 1.1 also in the feed, ending up on 1.0 proves that the --version option was
            // honored.
            demo.Feed.Publish("1.1");

            demo.Install("--local-name", "test", "--version", "1.0");

            // The list line has the form "Name [Version: v] (path)"; the same form is checked
            // after updates below.
            Assert.Equal($"Demo [Version: 1.0] ({demo.AppPath()})", demo.List());
            Assert.Equal("Version 1.0", demo.Readme);
            // The local name must be stored in versionInfo.xml of the installed folder.
            Assert.Contains("<LocalName>test</LocalName>", File.ReadAllText(demo.AppPath("versionInfo.xml")));
        }

        [Fact]
        public void InstallEnsurePresentFromArchiveTellsWhetherSomethingChanged()
        {
            using var demo = new InstalledDemo(install: false);
            // Only the stable channel, which holds 1.0, goes into the archive.
            demo.Feed.ExportDar("stable", Path.Combine(demo.Installation.Root, "demo.dar"));
            string[] arguments = { "install", TestFeed.Name, "--archive", "demo.dar", "--key", "cert.pem", "--path", "app", "--ensure-present" };

            // With --ensure-present, the first run installs and is expected to exit with 1 because
            // something changed. The second run finds 1.0 already present and exits with 0.
            Assert.Equal(1, demo.Installation.RunInstalled(arguments).ExitCode);
            Assert.Equal(0, demo.Installation.RunInstalled(arguments).ExitCode);
            Assert.Equal($"Demo [Version: 1.0] ({demo.AppPath()})", demo.List());
        }

        [Fact]
        public void InstallRefusesForeignSignatureAndTamperedFile()
        {
            using var demo = new InstalledDemo(install: false);
            // A second feed signed with a freshly generated 2048-bit RSA key, which does not match
            // cert.pem, so its signature must be rejected.
            var foreign = new TestFeed(Path.Combine(demo.Installation.Root, "foreign"), "http://127.0.0.1:9/", new RSACryptoServiceProvider(2048));
            foreign.Publish("1.0");
            var dar = foreign.ExportDar("stable", Path.Combine(demo.Installation.Root, "foreign.dar"));

            // The "dar:" prefix passes the archive through --feed instead of --archive.
            var result = demo.Installation.RunInstalled("install", TestFeed.Name, "--feed", "dar:" + dar, "--key", "cert.pem", "--path", "app");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Invalid signature", result.Error);
            // A rejected install must not leave the target folder behind.
            Assert.False(Directory.Exists(demo.AppPath()));

            // The blob path comes from the hash of the source file: the first two characters name
            // the folder and the rest plus ".bin" the file. For example, a hash "ab12…" maps to
            // blob/ab/12….bin.
            var hash = Quanedex.ApplicationManagement.FileHashing.GetHash(Path.Combine(demo.Installation.Root, "sources", "1.0", "readme.txt"));
            // The blob is overwritten with valid Deflate data holding different text, so it still
            // unpacks but no longer matches the signed hash.
            using (var blob = new DeflateStream(File.Create(Path.Combine(demo.Feed.FeedPath, "blob", hash.Substring(0, 2), hash.Substring(2) + ".bin")), CompressionMode.Compress))
            {
                var data = Encoding.UTF8.GetBytes("Version 6.6");
                blob.Write(data, 0, data.Length);
            }

            // This time the genuine feed is served over http, so only the changed file content can
            // cause the failure.
            result = demo.Installation.RunInstalled("install", TestFeed.Name, "--feed", demo.Server.Url, "--key", "cert.pem", "--path", "app");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Ungültige Signatur für Pfad readme.txt", result.Error);
            Assert.False(Directory.Exists(demo.AppPath()));
        }

        [Fact]
        public void UpdateCheckListsNewVersionAndUpdateInstallsIt()
        {
            using var demo = new InstalledDemo();
            demo.Feed.Publish("1.1");

            // --check only reports; the following plain update installs 1.1.
            Assert.Contains("Neue Version 1.1 [demo-app]", demo.Installation.RunInstalled("update", "--check").Output);
            Assert.Equal(0, demo.Installation.RunInstalled("update").ExitCode);

            Assert.Equal($"Demo [Version: 1.1] ({demo.AppPath()})", demo.List());
            Assert.Equal("Version 1.1", demo.Readme);
        }

        [Fact]
        public void UpdateWithLegalAgreementStopsUntilAgreed()
        {
            using var demo = new InstalledDemo();
            demo.Feed.Publish("1.1");
            var agreement = Path.Combine(demo.Installation.Root, "lizenz.rtf");
            File.WriteAllText(agreement, @"{\rtf1 Lizenz}");
            // Agreement "lizenz" in version 2 is attached to the feed after 1.1 was published.
            using (var administration = demo.Feed.Open())
                administration.SetLegalAgreement("lizenz", "2", "Lizenzvereinbarung", agreement, "application/rtf");

            var refused = demo.Installation.RunInstalled("update");

            // The test expects 254 when an agreement is still pending, distinct from 255 for
            // errors, and the installed 1.0 stays in place.
            Assert.Equal(254, refused.ExitCode);
            Assert.Contains("Lizenzvereinbarung", refused.Output);
            Assert.Equal("Version 1.0", demo.Readme);

            Assert.Equal(0, demo.Installation.RunInstalled("update", "--agree").ExitCode);
            Assert.Equal("Version 1.1", demo.Readme);
            // With --agree, the agreement id and version are recorded in data/agreements.xml.
            Assert.Contains("<Id>lizenz</Id><Version>2</Version>", File.ReadAllText(Path.Combine(demo.Installation.Root, "data", "agreements.xml")));
        }

        [Fact]
        public void UpdateToGivenVersionNeedsOneApplication()
        {
            using var demo = new InstalledDemo();
            demo.Feed.Publish("1.1");
            demo.Feed.Publish("1.2");

            // With no application named, --version is refused, because a version only makes sense
            // for a single application.
            var withoutTarget = demo.Installation.RunInstalled("update", "--version", "1.1");
            Assert.Equal(255, withoutTarget.ExitCode);
            Assert.Contains("Angabe einer Version erfordert Angabe einer einzelnen Anwendung", withoutTarget.Error);

            // Choosing 1.1 rather than the newest 1.2 shows the given version is used.
            Assert.Equal(0, demo.Installation.RunInstalled("update", TestFeed.Name, "--version", "1.1").ExitCode);
            Assert.Equal("Version 1.1", demo.Readme);
        }

        [Fact]
        public void UpdateFromArchiveFollowsTheArchivesChannel()
        {
            using var demo = new InstalledDemo(install: false);
            // 2.0 exists only in beta, so the stable archive installs 1.0.
            demo.Feed.Publish("2.0", "beta");
            demo.Feed.ExportDar("stable", Path.Combine(demo.Installation.Root, "stable.dar"));
            demo.Feed.ExportDar("beta", Path.Combine(demo.Installation.Root, "beta.dar"));
            Assert.Equal(0, demo.Installation.RunInstalled("install", TestFeed.Name, "--archive", "stable.dar", "--key", "cert.pem", "--path", "app").ExitCode);

            // The update uses the beta archive and reaches 2.0, so the channel is taken from the
            // archive rather than from the install.
            Assert.Equal(0, demo.Installation.RunInstalled("update", "--archive", "beta.dar").ExitCode);

            Assert.Equal("Version 2.0", demo.Readme);
        }

        [Fact]
        public void RepairRestoresChangedAndDeletedFiles()
        {
            using var demo = new InstalledDemo();
            // appInfo.xml is read before it is changed, so the repaired file can be compared byte
            // for byte.
            var appInfo = File.ReadAllText(demo.AppPath("appInfo.xml"));
            File.AppendAllText(demo.AppPath("appInfo.xml"), "<!-- verändert -->");
            File.Delete(demo.AppPath("readme.txt"));

            Assert.Equal(0, demo.Installation.RunInstalled("repair", TestFeed.Name).ExitCode);

            Assert.Equal("Version 1.0", demo.Readme);
            Assert.Equal(appInfo, File.ReadAllText(demo.AppPath("appInfo.xml")));
        }

        [Fact]
        public void SetChannelMakesUpdateFollowIt()
        {
            using var demo = new InstalledDemo();
            demo.Feed.Publish("1.1");
            // Stable offers 1.1 and beta 2.0; ending on 2.0 shows the update followed the new
            // channel.
            demo.Feed.Publish("2.0", "beta");

            Assert.Equal(0, demo.Installation.RunInstalled("set-channel", TestFeed.Name, "--to", "beta").ExitCode);
            demo.Installation.RunInstalled("update");

            Assert.Equal("Version 2.0", demo.Readme);
        }

        [Fact]
        public void UninstallRemovesApplicationOnlyWhenConfirmed()
        {
            using var demo = new InstalledDemo();

            // Without -y the uninstall prompt defaults to N, so the run exits with 0 and keeps the
            // files.
            var declined = demo.Installation.RunInstalled("uninstall", TestFeed.Name);
            Assert.Equal(0, declined.ExitCode);
            Assert.Contains("Standardantwort: N", declined.Output);
            Assert.True(File.Exists(demo.AppPath("versionInfo.xml")));
            // An empty folder the application made, and the switch given before --.
            Directory.CreateDirectory(demo.AppPath("logs"));

            // Run, unlike RunInstalled, gets --target-config and --data passed explicitly; the
            // target must also be removed from targets.xml.
            Assert.Equal(0, demo.Installation.Run("uninstall", "--target-config", "./targets.xml", "--data", "data", "-y", "--", TestFeed.Name).ExitCode);

            Assert.False(Directory.Exists(demo.AppPath()));
            Assert.DoesNotContain("<Target ", File.ReadAllText(demo.Installation.TargetsPath));
        }

        [Fact]
        public void FailingToolRollsBackUpdateWithItsMessage()
        {
            using var demo = new InstalledDemo();
            // The AfterExecute step runs the example tool with "fail", whose text verctl must
            // report as "Fehler 6: …".
            demo.Feed.Publish("1.1", configure: version => version.AddAfterExecute(
                new Quanedex.ApplicationManagement.CommandType("quanedex-example.exe", "tool fail \"Bitte zuerst schließen\"")), addFiles: TestFeed.AddExampleTool);

            var result = demo.Installation.RunInstalled("update");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Fehler 6: Bitte zuerst schließen", result.Error);
            // After the rollback 1.0 is back, the tool added by 1.1 is gone, and no temporary
            // files matching the pattern remain.
            Assert.Equal("Version 1.0", demo.Readme);
            Assert.False(File.Exists(demo.AppPath("quanedex-example.exe")));
            Assert.Empty(Directory.GetFiles(demo.AppPath(), "*dalnevik_tmp*"));
        }

        [Fact]
        public void FailingToolRollsBackInstallWithNestedFolders()
        {
            using var demo = new InstalledDemo(install: false);
            // Nested folders that only 2.0 brings must be removed too when the install is rolled
            // back.
            demo.Feed.Publish("2.0", configure: version => version.AddAfterExecute(
                new Quanedex.ApplicationManagement.CommandType("quanedex-example.exe", "tool fail Abbruch")), addFiles: source =>
            {
                TestFeed.AddExampleTool(source);
                Directory.CreateDirectory(Path.Combine(source, "lib", "de"));
                File.WriteAllText(Path.Combine(source, "lib", "de", "texte.txt"), "Texte");
            });

            var result = demo.Installation.RunInstalled("install", TestFeed.Name, "--feed", demo.Server.Url, "--key", "cert.pem", "--path", "app");

            Assert.Contains("Fehler 6: Abbruch", result.Error);
            // Since nothing existed before the install, a rollback must remove the whole app
            // folder.
            Assert.False(Directory.Exists(demo.AppPath()));
        }

        [Fact]
        public void CheckSkipsIncompatibleVersionsAndFollowsChannelMigration()
        {
            using var demo = new InstalledDemo();
            // Only 1.1 lists the installed 1.0 as a compatible source; 1.2 lists 0.9, so --check
            // must offer 1.1 and not 1.2.
            demo.Feed.Publish("1.1", compatibleSourceVersions: new[] { "1.0" });
            demo.Feed.Publish("1.2", compatibleSourceVersions: new[] { "0.9" });

            Assert.Contains("Neue Version 1.1 [demo-app]", demo.Installation.RunInstalled("update", "--check").Output);

            demo.Feed.Publish("3.0", "lts");
            // Migrating stable to lts makes the installed stable copy see 3.0 from lts.
            using (var administration = demo.Feed.Open())
                administration.SetChannelMigration("stable", "lts");

            Assert.Contains("Neue Version 3.0 [demo-app]", demo.Installation.RunInstalled("update", "--check").Output);
        }
    }
}
