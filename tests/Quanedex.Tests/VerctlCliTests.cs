using System.IO;
using Xunit;

namespace Quanedex.Tests
{
    /// <summary>
    /// The local verbs of quanedex-verctl, each run as its own process in a copied installation.
    /// </summary>
    public class VerctlCliTests
    {
        [Fact]
        public void NoVerbPrintsHelpAndExitsWithOne()
        {
            using var installation = new VerctlInstallation();

            var result = installation.Run();

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("quanedex-verctl update", result.Output);
        }

        [Fact]
        public void AfterInstallWritesTargetsBesideVerctlAndBeforeUninstallDeletesThem()
        {
            using var installation = new VerctlInstallation();

            Assert.Equal(0, installation.Run("after-install", "--target-config", "./targets.xml").ExitCode);
            Assert.Contains("<TargetConfiguration", File.ReadAllText(installation.TargetsPath));

            Assert.Equal(0, installation.Run("before-uninstall", "--target-config", "./targets.xml").ExitCode);
            Assert.False(File.Exists(installation.TargetsPath));
        }

        [Fact]
        public void AddRegistersApplicationThatListShowsWithoutVersion()
        {
            using var installation = new VerctlInstallation();
            installation.Run("after-install", "--target-config", "./targets.xml");
            var appPath = installation.CreateApplicationFolder("app", "demo-app");

            Assert.Equal(0, installation.Run("add", "app", "--target-config", "./targets.xml").ExitCode);
            var list = installation.Run("list", "--target-config", "./targets.xml");

            Assert.Equal("Produkt demo-app [Version: keine] (" + appPath + ")", list.Output.Trim());
        }

        [Fact]
        public void RemoveTakesApplicationOutOfTargets()
        {
            using var installation = new VerctlInstallation();
            installation.Run("after-install", "--target-config", "./targets.xml");
            installation.CreateApplicationFolder("app", "demo-app");
            installation.Run("add", "app", "--target-config", "./targets.xml");

            Assert.Equal(0, installation.Run("remove", "app", "--target-config", "./targets.xml").ExitCode);

            Assert.DoesNotContain("<Target ", File.ReadAllText(installation.TargetsPath));
            Assert.Equal("", installation.Run("list", "--target-config", "./targets.xml").Output);

            // The folder of targets.xml itself is stored as ".", and removed from elsewhere too.
            installation.CreateApplicationFolder(".", "self");
            installation.Run("add", ".", "--target-config", "./targets.xml");
            Assert.Equal(0, VerctlInstallation.RunProgram(Path.Combine(installation.Root, "app"), installation.ExePath,
                "remove", "..", "--target-config", "../targets.xml").ExitCode);
            Assert.DoesNotContain("<Target ", File.ReadAllText(installation.TargetsPath));
        }

        [Fact]
        public void AddOfFolderWithoutAppInfoFailsInGerman()
        {
            using var installation = new VerctlInstallation();
            installation.Run("after-install", "--target-config", "./targets.xml");
            Directory.CreateDirectory(Path.Combine(installation.Root, "empty"));

            var result = installation.Run("add", "empty", "--target-config", "./targets.xml");

            Assert.Equal(255, result.ExitCode);
            Assert.StartsWith("Fehler ", result.Error);
            Assert.Contains("Die Anwendung wurde nicht gefunden", result.Error);
        }

        [Fact]
        public void CleanupDeletesCachedBlobsOfTheDataFolder()
        {
            using var installation = new VerctlInstallation();
            Assert.Equal(0, installation.Run("cleanup", "--data", "data").ExitCode);

            var cache = Path.Combine(installation.Root, "data", "Cache", "demo-app");
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(cache, "blob_ABC.bin"), "x");
            File.WriteAllText(Path.Combine(cache, "in-progress.xml"), "x");

            Assert.Equal(0, installation.Run("cleanup", "--data", "data").ExitCode);

            Assert.Empty(Directory.GetFiles(cache));
        }

        [Fact]
        public void GuiWithoutInstalledToolFails()
        {
            using var installation = new VerctlInstallation();
            installation.Run("after-install", "--target-config", "./targets.xml");

            var result = installation.Run("gui", "--target-config", "./targets.xml");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Keine GUI installiert", result.Error);
        }
    }
}
