/*
 * Example of the library's API for other programs:
 *   publish  - a publisher adds a version of an application to a signed feed (FeedAdministration),
 *   export   - and writes one channel of it into a .dar archive (FeedAdministrationExport),
 *   tool     - a program shipped in a version reports to verctl while it installs (ToolOutput),
 *   check    - a host application looks for updates of itself in the background
 *              (EmbeddedUpdateController).
 *   fetch    - a program downloads a URL with Quanedex.Net's certificate check and proxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Feed;
using Quanedex.ApplicationManagement.Integration;
using Quanedex.Net;
using Quanedex.Net.Certificates;
using Version = Quanedex.ApplicationManagement.Version;

namespace Quanedex.Example
{
    public static class Program
    {
        private const string Usage = @"Verwendung:
  quanedex-example publish <feeds> <app> <version> --key <pfx> --password <pw> [--channel <kanal>]
                   [--after-execute <datei> [--arguments <argumente>]] [--agreement <datei> --agreement-version <v>]
  quanedex-example export <feeds> <archiv.dar> --key <pfx> --password <pw> [--channel <kanal>]
  quanedex-example tool status <text> | reboot | fail <text>
  quanedex-example check -- <installierte-anwendung> [download]
  quanedex-example fetch <url> [--trust <grund>]";

        public static int Main(string[] args)
        {
            var cli = new CliParser(args);
            var positional = cli.GetPositionalValues().ToList();
            try
            {
                switch (positional.FirstOrDefault())
                {
                    case "publish" when positional.Count == 4:
                        Publish(cli, positional[1], positional[2], Version.Parse(positional[3]));
                        return 0;
                    case "export" when positional.Count == 3:
                        Export(cli, positional[1], positional[2]);
                        return 0;
                    case "tool" when positional.Count >= 2:
                        return Tool(positional[1], positional.ElementAtOrDefault(2));
                    case "check" when positional.Count is 2 or 3:
                        Check(positional[1], positional.ElementAtOrDefault(2) == "download");
                        return 0;
                    case "fetch" when positional.Count == 2:
                        return Fetch(positional[1], cli.GetOptionalValue("trust"));
                    default:
                        Console.Error.WriteLine(Usage);
                        return 1;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fehler: " + ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// Adds the folder app, which holds appInfo.xml and the application's files, as a version to
        /// the feed feeds/&lt;Name&gt;, creating feed and channel when they are new.
        /// </summary>
        private static void Publish(CliParser cli, string feedsPath, string appPath, Version version)
        {
            ApplicationType application;
            using (var stream = File.OpenRead(Path.Combine(appPath, "appInfo.xml")))
                application = ConfigurationSerializer.DeserializeApplicationType(stream);

            var feedPath = Path.GetFullPath(Path.Combine(feedsPath, application.Name));
            var channel = cli.GetOptionalValue("channel") ?? "stable";
            var key = LoadKey(cli);
            Directory.CreateDirectory(feedPath);
            using var feed = File.Exists(Path.Combine(feedPath, "feed.xml"))
                ? FeedAdministration.Open(feedPath, key)
                : FeedAdministration.Create(feedPath, key, application.Name, application.Product ?? application.Name);

            feed.AddChannel(channel, feed.DefaultChannelName == null, ifNotExists: true);

            var content = feed.OpenVersion(version, create: true);
            content.AddArtifactDirectory(Path.GetFullPath(appPath));
            var afterExecute = cli.GetOptionalValue("after-execute");
            if (afterExecute != null)
                content.AddAfterExecute(new CommandType(afterExecute, cli.GetOptionalValue("arguments") ?? "tool status \"Beispiel eingerichtet\""));
            content.Save();
            feed.AddVersionToChannel(version, DateTime.Now, channel, null);

            var agreement = cli.GetOptionalValue("agreement");
            if (agreement != null)
                feed.SetLegalAgreement(Path.GetFileNameWithoutExtension(agreement), cli.GetOptionalValue("agreement-version") ?? "1",
                    "Lizenzvereinbarung", agreement, Path.GetExtension(agreement) == ".rtf" ? "application/rtf" : "text/plain");

            feed.Validate();
            Console.WriteLine($"Version {version} von {application.Name} im Kanal {channel} veröffentlicht: {feedPath}");
        }

        /// <summary>
        /// Writes every version of one channel of the (only) feed below feeds into an archive.
        /// </summary>
        private static void Export(CliParser cli, string feedsPath, string darPath)
        {
            var key = LoadKey(cli);
            var feedPath = Directory.GetDirectories(feedsPath).Single(x => File.Exists(Path.Combine(x, "feed.xml")));
            using var feed = FeedAdministration.Open(feedPath, key);
            var channel = cli.GetOptionalValue("channel") ?? feed.DefaultChannelName;
            using var export = new FeedAdministrationExport(key);
            export.Add(feed, channel, feed.GetChannelVersions(channel).ToArray(), null);
            export.ExportDar(Path.GetFullPath(darPath));
            Console.WriteLine($"Kanal {channel} von {Path.GetFileName(feedPath)} exportiert: {darPath}");
        }

        /// <summary>
        /// The verbs of a program that verctl runs while installing (BeforeExecute, AfterExecute,
        /// BeforeUninstall).
        /// </summary>
        private static int Tool(string verb, string? text)
        {
            switch (verb)
            {
                case "status":
                    ToolOutput.SetStatus(text ?? "");
                    return 0;
                case "reboot":
                    ToolOutput.RequireReboot();
                    return 0;
                case "fail":
                    ToolOutput.CancelWithError(text ?? "Abbruch durch das Beispiel");
                    return 0;
                default:
                    Console.Error.WriteLine(Usage);
                    return 1;
            }
        }

        /// <summary>
        /// Runs one background check for updates of the application installed at rootPath (with
        /// download when asked) and prints the controller's state as it changes.
        /// </summary>
        private static void Check(string rootPath, bool download)
        {
            // One check only: the loop then waits without a timer until Dispose.
            using var controller = new EmbeddedUpdateController(Path.GetFullPath(rootPath))
            {
                DownloadUpdatesInBackground = download,
                UpdateCheckInterval = Timeout.InfiniteTimeSpan,
            };
            using var checkEnded = new ManualResetEventSlim();
            controller.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(controller.StatusText))
                    Console.WriteLine("Status: " + controller.StatusText);
                else if (e.PropertyName == nameof(controller.UpdatesAvailable))
                    Console.WriteLine("Updates verfügbar: " + (controller.UpdatesAvailable ? "ja" : "nein"));
                else if (e.PropertyName == nameof(controller.Exception) && controller.Exception != null)
                    Console.WriteLine("Fehler: " + controller.Exception.Message);
                else if (e.PropertyName == nameof(controller.Working) && !controller.Working)
                    checkEnded.Set();
            };
            controller.Start();
            checkEnded.Wait();
        }

        /// <summary>
        /// Downloads the URL through the proxy of the system and prints it. Certificates are checked
        /// process-wide; with a reason given, every certificate is trusted for the download.
        /// </summary>
        private static int Fetch(string url, string? trustReason)
        {
            ServerCertificateValidation.InitializeServicePointManager();
            using var trust = trustReason != null
                ? ServerCertificateValidation.UseValidators(new TrustAllCertificateValidator(trustReason))
                : null;
            using var client = new WebClient { Proxy = HttpProxyConfiguration.CreateProvider().GetProxyConfiguration().CreateWebProxy() };
            try
            {
                Console.Write(client.DownloadString(url));
                return 0;
            }
            catch (WebException ex)
            {
                Console.Error.WriteLine(ex.Status == WebExceptionStatus.TrustFailure
                    ? $"Fehler: Das Zertifikat von {url} wurde abgelehnt."
                    : $"Fehler: Abruf von {url} fehlgeschlagen ({ex.Status})");
                return 2;
            }
        }

        /// <summary>
        /// The signing key from a PFX file (made with openssl's legacy PBE-SHA1-3DES, which Mono
        /// reads).
        /// </summary>
        private static RSA LoadKey(CliParser cli)
        {
            var pfx = cli.GetOptionalValue("key") ?? throw new ArgumentException("--key <pfx> fehlt");
            return (RSA)new X509Certificate2(pfx, cli.GetOptionalValue("password")).PrivateKey;
        }
    }
}
