using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Feed;
using Version = Quanedex.ApplicationManagement.Version;

namespace Quanedex.Tests
{
    /// <summary>
    /// A feed made with the library's publishing API, as a publisher makes it: versions of the
    /// application demo-app in channels, signed with the test key under Data/.
    /// </summary>
    internal sealed class TestFeed
    {
        public const string Name = "demo-app";
        private static readonly string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        public static readonly string CertificatePath = Path.Combine(DataPath, "test-cert.pem");
        public static readonly RSA Key = (RSA)new X509Certificate2(
            Convert.FromBase64String(File.ReadAllText(Path.Combine(DataPath, "test-key.pfx.b64"))), "test").PrivateKey;

        private readonly string _sourcesPath;
        private readonly RSA _key;

        /// <param name="root">Folder that gets feeds/demo-app and the version sources.</param>
        /// <param name="feedUrl">The FeedUrl the versions' appInfo.xml names.</param>
        /// <param name="key">Signing key; another than the test key makes a foreign feed.</param>
        public TestFeed(string root, string feedUrl, RSA? key = null)
        {
            FeedsPath = Path.Combine(root, "feeds");
            FeedPath = Path.Combine(FeedsPath, Name);
            _sourcesPath = Path.Combine(root, "sources");
            FeedUrl = feedUrl;
            _key = key ?? Key;
            Directory.CreateDirectory(FeedPath);
            using (FeedAdministration.Create(FeedPath, _key, Name, "Quanedex Test"))
            {
            }
        }

        public string FeedsPath { get; }

        public string FeedPath { get; }

        public string FeedUrl { get; }

        /// <summary>
        /// Publishes a version whose readme.txt reads "Version &lt;version&gt;".
        /// </summary>
        public void Publish(string version, string channel = "stable", Action<FeedAdministration.VersionAdministration>? configure = null,
            string[]? compatibleSourceVersions = null, Action<string>? addFiles = null)
        {
            var source = Path.Combine(_sourcesPath, version);
            Directory.CreateDirectory(source);
            var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(CertificatePath).RawData;
            File.WriteAllText(Path.Combine(source, "appInfo.xml"),
                $@"<Application xmlns=""http://quanedex.de/namespace/appmg/cfg/1""><Name>{Name}</Name><Product>Demo</Product>" +
                $"<FeedUrl>{FeedUrl}</FeedUrl><ValidAuthority>{Convert.ToBase64String(certificate)}</ValidAuthority></Application>");
            File.WriteAllText(Path.Combine(source, "readme.txt"), "Version " + version);
            addFiles?.Invoke(source);

            using var feed = FeedAdministration.Open(FeedPath, _key);
            feed.AddChannel(channel, feed.DefaultChannelName == null, ifNotExists: true);
            var content = feed.OpenVersion(Version.Parse(version), create: true);
            content.AddArtifactDirectory(source);
            configure?.Invoke(content);
            content.Save();
            feed.AddVersionToChannel(Version.Parse(version), DateTime.Now, channel, Array.ConvertAll(compatibleSourceVersions ?? new string[0], Version.Parse));
        }

        public FeedAdministration Open() => FeedAdministration.Open(FeedPath, _key);

        /// <summary>Exports every version of a channel into an archive and returns its path.</summary>
        public string ExportDar(string channel, string darPath)
        {
            using var feed = Open();
            using var export = new FeedAdministrationExport(_key);
            export.Add(feed, channel, new FeedAdministrationVersionQueryString(channel + ":*"), null);
            export.ExportDar(darPath);
            return darPath;
        }

        /// <summary>
        /// Adds the example program, which reports through ToolOutput, to a version's files.
        /// </summary>
        public static void AddExampleTool(string source)
        {
            foreach (var file in new[] { "quanedex-example.exe", "Quanedex.ApplicationManagement.dll", "Quanedex.Net.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(source, file));
            }
        }
    }
}
