/*
 * Prepares a verctl installation, a FeedServer over its feeds folder, and a TestFeed holding 1.0
 * of demo-app, then installs it into app unless told otherwise. The tests reach everything through
 * Installation, Server and Feed; Dispose stops the server before the installation is removed.
 */
using System;
using System.IO;
using Xunit;

namespace Quanedex.Tests
{
    /// <summary>
    /// An installation of verctl with a feed served over http that holds version 1.0 of
    /// demo-app, installed into the folder app beside verctl unless asked otherwise.
    /// </summary>
    internal sealed class InstalledDemo : IDisposable
    {
        /// <summary>
        /// Installation is set by its initializer before this body runs, so Root is already usable
        /// here.
        /// </summary>
        public InstalledDemo(bool install = true)
        {
            Server = new FeedServer(Path.Combine(Installation.Root, "feeds"));
            Feed = new TestFeed(Installation.Root, Server.Url);
            Feed.Publish("1.0");
            if (install)
            {
                Install();
            }
        }

        public VerctlInstallation Installation { get; } = new VerctlInstallation();

        public FeedServer Server { get; }

        public TestFeed Feed { get; }

        public string AppPath(string file = "") => Path.Combine(Installation.Root, "app", file);

        public string Readme => File.ReadAllText(AppPath("readme.txt"));

        public string List() => Installation.RunInstalled("list").Output.Trim();

        /// <summary>
        /// Extra options follow the fixed arguments; for example, Install("--version", "1.0")
        /// produces ten arguments. A nonzero exit fails the test with verctl's error output as the
        /// message.
        /// </summary>
        public void Install(params string[] options)
        {
            string[] arguments = { "install", TestFeed.Name, "--feed", Server.Url, "--key", "cert.pem", "--path", "app" };
            var all = new string[arguments.Length + options.Length];
            arguments.CopyTo(all, 0);
            options.CopyTo(all, arguments.Length);
            var result = Installation.RunInstalled(all);
            Assert.True(result.ExitCode == 0, result.Error);
        }

        public void Dispose()
        {
            Server.Dispose();
            Installation.Dispose();
        }
    }
}
