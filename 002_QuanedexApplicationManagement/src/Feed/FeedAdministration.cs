using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Feed
{
    public class FeedAdministration : IDisposable
    {
        internal readonly FeedType Feed;
        private readonly string _rootPath;
        private readonly RSA _key;
        private readonly LockFile _lockFile;

        private FeedAdministration(FeedType feed, string rootPath, RSA key)
        {
            _rootPath = rootPath;
            _lockFile = new LockFile(Path.Combine(_rootPath, ".edit-lock"));
            Feed = feed;
            _key = key;
        }

        public IEnumerable<string> ActiveChannelNames => Feed.Channels.Where(x => x.MigrateToChannel == null).Select(x => x.Name);
        public IEnumerable<string> AllChannelNames => Feed.Channels.Select(x => x.Name);
        public string DefaultChannelName => Feed.Channels.FirstOrDefault(x => x.Default)?.Name;
        /// <summary>Liefert eine Liste an Migrationsanforderungen (jeder Eintrag beschreibt, von welchem Quellkanal zu welchem Zielkanal migriert wird)</summary>
        public IEnumerable<KeyValuePair<string, string>> ChannelMigrations => Feed.Channels.Where(x => x.MigrateToChannel != null).Select(x => new KeyValuePair<string, string>(x.Name, x.MigrateToChannel));

        #region Erstellung, Laden und Speichern
        /// <summary>
        /// Öffnet einen bestehenden Feed. Es kann entweder der reine Dateipfad auf die <c>feed.xml</c> oder
        /// der Ordnerpfad angegeben werden.
        /// </summary>
        /// <param name="path">Pfad auf die <c>feed.xml</c>-Datei oder den entsprechenden Feed-Ordner.</param>
        /// <param name="key">RSA-Schlüssel.</param>
        public static FeedAdministration Open(string path, RSA key)
        {
            string rootPath, feedPath;
            if (path.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
            {
                feedPath = path;
                rootPath = Path.GetDirectoryName(feedPath) ?? throw new Exception("Ungültiger Feed-Pfad " + feedPath);
            }
            else
            {
                rootPath = path;
                feedPath = Path.Combine(rootPath, FeedNames.Feed);
            }

            using (FileStream stream = File.OpenRead(feedPath))
                return new FeedAdministration(FeedSerializer.DeserializeFeedType(stream, keys: null), rootPath, key);
        }

        /// <summary>
        /// Erstellt einen komplett neuen Feed.
        /// </summary>
        /// <param name="rootPath">Pfad des Feed-Ordners.</param>
        /// <param name="key">RSA-Schlüssel.</param>
        /// <param name="applicationName">Name der Anwendung.</param>
        /// <param name="publisher">Name des Herausgebers (meist Projektname).</param>
        public static FeedAdministration Create(string rootPath, RSA key, string applicationName, string publisher)
        {
            FeedAdministration administration = new FeedAdministration(new FeedType(applicationName, publisher, new List<ChannelInfoType>()), rootPath, key);
            administration.SaveFeed();
            return administration;
        }

        /// <summary>
        /// Erstellt einen komplett neuen Feed.
        /// </summary>
        /// <param name="rootPath">Pfad des Feed-Ordners.</param>
        /// <param name="key">RSA-Schlüssel.</param>
        /// <param name="prototypeFeed">Basis-Metadaten für den neuen Feed.</param>
        public static FeedAdministration Create(string rootPath, RSA key, FeedType prototypeFeed)
        {
            // Basis-Metadaten kopieren
            FeedType feed = new FeedType(prototypeFeed.Application, prototypeFeed.Publisher, new List<ChannelInfoType>())
                            { LegalAgreements = prototypeFeed.LegalAgreements?.ToList() };

            FeedAdministration administration = new FeedAdministration(feed, rootPath, key);
            administration.SaveFeed();
            return administration;
        }

        /// <summary>Liefert eine Liste der Hashes, die unabhängig von Versionen oder Kanälen auch engefragt werden (z. B. die AGB eines Feeds).</summary>
        public IEnumerable<string> GetAlwaysPresentHashes()
        {
            if (Feed.LegalAgreements != null)
                foreach (LegalAgreementType x in Feed.LegalAgreements)
                    yield return x.ContentHash;
        }

        /// <summary>Fügt dem Feed die nötigen Informationen über ein Legal Agreement hinzu (einzigartige Kennung (ID) bzw. Version, Anzeigename und Pfad zum Dokument, welches im Blob-Container hinzugefügt wird). Sollte eine bereits vorhandene Kennung eingegeben werden, wird das vorhandene Dokument entfernt bzw. ausgetauscht.</summary>
        public void SetLegalAgreement(string id, string version, string description, string localPath, string mimeType)
        {
            string hashString;
            ulong size;
            byte[] signature;
            ComputeFileInfo(localPath, out hashString, out size, out signature);
            AddBlob(localPath, hashString, false);

            Feed.LegalAgreements ??= new List<LegalAgreementType>();
            Feed.LegalAgreements.RemoveAll(x => x.Id == id);
            Feed.LegalAgreements.Add(new LegalAgreementType(hashString, size, signature, id, description, version, mimeType));
            SaveFeed();
        }

        /// <summary>
        /// Erstellt einen neuen <see cref="VersionAdministration"/>-Kontext. Entweder, um eine neue Version zu
        /// erstellen (<paramref name="create"/> = <c>true</c>) oder um eine Version zur Änderung zu öffnen
        /// (<paramref name="create"/> = <c>false</c>).
        /// </summary>
        public VersionAdministration OpenVersion(Version version, bool create)
        {
            return new VersionAdministration(this, version, create);
        }

        public void SetPublisher(string publisher)
        {
            Feed.Publisher = publisher;
            SaveFeed();
        }

        /// <summary>
        /// Kopiert eine Auswahl an Kanälen und Versionen von einem Feed in einen anderen. Die benötigten Blobs
        /// werden dabei in den Ziel-Feed kopiert.
        /// </summary>
        /// <param name="target">Ziel-Feed.</param>
        /// <param name="versionQuery">Abfrage der zu kopierenden Versionen.</param>
        /// <param name="log">Gibt an, ob in der Konsole Anweisungen und Ausgaben gemacht werden sollen.</param>
        public void Copy(FeedAdministration target, IFeedAdministrationVersionQuery versionQuery, bool log)
        {
            void Log(string text)
            {
                if (log)
                    Console.WriteLine(text);
            }

            ISet<(string channel, Version version)> all = versionQuery.QueryChannelsAndVersions(this);
            HashSet<string> selectedChannels = new HashSet<string>(all.Select(x => x.channel));
            HashSet<Version> selectedVersions = new HashSet<Version>(all.Select(x => x.version));

            // Kanäle kopieren
            foreach (string channel in selectedChannels)
            {
                ChannelInfoType sourceChannel = Feed.Channels.First(x => x.Name == channel);
                ChannelInfoType targetChannel = target.Feed.Channels.FirstOrDefault(x => x.Name == channel);
                if (targetChannel == null)
                {
                    target.AddChannel(channel, sourceChannel.Default, sourceChannel.Metadata);
                    target.Feed.Channels.First(x => x.Name == channel).MigrateToChannel = sourceChannel.MigrateToChannel;
                    target.SaveFeed();
                    Log($"Kanal {channel} kopiert");
                }
                else
                {
                    targetChannel.MigrateToChannel = sourceChannel.MigrateToChannel;
                    // As in AddChannel, there is at most one default channel.
                    if (sourceChannel.Default)
                        target.Feed.Channels.ForEach(x => x.Default = false);
                    targetChannel.Default = sourceChannel.Default;
                    targetChannel.Metadata = GetMetadata(sourceChannel.Metadata)?.ToList();
                    target.SaveFeed();
                }
            }

            // Versionen kopieren
            foreach (Version version in selectedVersions)
            {
                if (!target.ContainsVersion(version))
                {
                    VersionAdministration source = OpenVersion(version, false);
                    target.OpenVersion(version, true).CopyFrom(source, null).Save();
                    Log($"Version {version} kopiert");
                }
            }

            // Versionen zu Kanälen verlinken
            Dictionary<string, ChannelContentType> cachedSourceContent = new Dictionary<string, ChannelContentType>();
            foreach ((string ch, Version v) in all)
            {
                if (!cachedSourceContent.TryGetValue(ch, out ChannelContentType sourceContent))
                {
                    sourceContent = LoadChannelContent(ch, false);
                    cachedSourceContent.Add(ch, sourceContent);
                }

                string versionName = v.ToString();
                VersionInfoType sourceVersion = sourceContent.Version.First(x => x.Version == versionName);
                if (target.AddVersionToChannel(v, sourceVersion.ReleaseDate, ch, sourceVersion.CompatibleSourceVersions?.Select(Version.Parse).ToArray(), sourceVersion.Metadata))
                    Log($"Version {v} zu Kanal {ch} hinzugefügt");
            }
        }

        /// <summary>
        /// Kopiert die Basisdaten eines Feeds von einem Feed in einen anderen. Die referenzierten Blobs werden
        /// dabei in den Ziel-Feed kopiert.
        /// </summary>
        /// <param name="target">Ziel-Feed.</param>
        public void CopyFeedInfo(FeedAdministration target)
        {
            foreach (string hash in GetAlwaysPresentHashes())
                target.AddBlob(GetBlobPath(hash), hash, true);

            target.Feed.Application = Feed.Application;
            target.Feed.Publisher = Feed.Publisher;
            target.Feed.LegalAgreements = Feed.LegalAgreements;
            target.Feed.CancelWithUrl = Feed.CancelWithUrl;
            target.SaveFeed();
        }

        /// <summary>
        /// Fügt einen neuen Kanal zum Feed hinzu.
        /// </summary>
        /// <param name="channelName">Name des Kanals.</param>
        /// <param name="isDefault">Gibt an, ob der Kanal als Standardkanal festgelegt werden soll. Es kann maximal einen Standardkanal
        ///     im ganzen Feed geben.</param>
        /// <param name="ifNotExists">Gibt an, ob der Kanal nur hinzugefügt werden sollen, wenn ein Kanal mit demselben Namen noch nicht existiert.</param>
        /// <param name="metadata">Beliebige Metadaten in Form von <c>null</c> (keine Metadaten), einem
        ///     <see cref="MetadataType"/> oder einer Aufzählung davon (<see cref="IEnumerable{T}"/> auf <see cref="MetadataType"/>).</param>
        public void AddChannel(string channelName, bool isDefault, bool ifNotExists, object metadata = null)
        {
            if (Feed.Channels.Any(x => x.Name == channelName))
            {
                if (ifNotExists)
                    return;

                throw new InvalidOperationException("Kanal " + channelName + " existiert bereits");
            }

            if (isDefault)
                Feed.Channels.ForEach(x => x.Default = false);

            Feed.Channels.Add(new ChannelInfoType(channelName) { Default = isDefault, Metadata = GetMetadata(metadata)?.ToList() });
            ChannelContentType cct = new ChannelContentType(new List<VersionInfoType>());
            SaveFeed();
            SaveChannelContent(cct, channelName);
        }

        /// <summary>
        /// Fügt einen neuen Kanal zum Feed hinzu.
        /// </summary>
        /// <param name="channelName">Name des Kanals.</param>
        /// <param name="isDefault">Gibt an, ob der Kanal als Standardkanal festgelegt werden soll. Es kann maximal einen Standardkanal
        ///     im ganzen Feed geben.</param>
        /// <param name="metadata">Beliebige Metadaten in Form von <c>null</c> (keine Metadaten), einem
        ///     <see cref="MetadataType"/> oder einer Aufzählung davon (<see cref="IEnumerable{T}"/> auf <see cref="MetadataType"/>).</param>
        public void AddChannel(string channelName, bool isDefault, object metadata = null)
        {
            AddChannel(channelName, isDefault, false, metadata);
        }

        /// <summary>
        /// Ändert die Metadaten eines vorhandenen Kanals.
        /// </summary>
        /// <param name="channelName">Name des Kanals.</param>
        /// <param name="metadata">Beliebige Metadaten in Form von <c>null</c> (keine Metadaten), einem
        ///     <see cref="MetadataType"/> oder einer Aufzählung davon (<see cref="IEnumerable{T}"/> auf <see cref="MetadataType"/>).</param>
        public void SetChannelMetadata(string channelName, object metadata = null)
        {
            ChannelInfoType channel = Feed.Channels.FirstOrDefault(x => x.Name == channelName);
            if (channel == null)
                throw new InvalidOperationException("Kanal " + channelName + " existiert nicht");

            channel.Metadata = GetMetadata(metadata)?.ToList();
            SaveFeed();
        }

        /// <summary> Stellt eine neue Kanal-Migration in die Migrationswarteschlange (aus der Liste kann dann später mit
        /// <see cref="ChannelMigrations"/> aufgerufen werden). <paramref name="oldChannel"/> beschreibt den Quellkanal der
        /// Migration. <paramref name="newChannel"/> beschreibt den Zielkanal der Migration.</summary>
        public void SetChannelMigration(string oldChannel, string newChannel)
        {
            ChannelInfoType channel = Feed.Channels.FirstOrDefault(x => x.Name == oldChannel);
            if (channel == null)
                throw new InvalidOperationException("Kanal " + oldChannel + " nicht gefunden");
            if (Feed.Channels.All(x => x.Name != newChannel))
                throw new InvalidOperationException("Kanal " + newChannel + " nicht gefunden");

            channel.MigrateToChannel = newChannel;
            SaveFeed();
        }

        /// <summary>
        /// Fügt eine bereits existierende Version zu einem Feed-Kanal hinzu. Gibt <c>false</c> zurück, wenn die Version in diesem
        /// Kanal bereits existiert (es gilt: Eine Version darf pro Kanal nur einmal vorhanden sein).
        /// </summary>
        /// <param name="version">Versionsnummer.</param>
        /// <param name="releaseDate">Freigabedatum.</param>
        /// <param name="channelName">Kanal, wo die Version hinzugefügt werden soll.</param>
        /// <param name="sourceVersions">Liste an vorherigen Versionen, mit welchen auf diese Version ein Upgrade gemacht werden darf
        ///     (darüber können EXE-codierte Patches gesteuert werden. MSP-Patches dagegen enthalten diese Information selbst), optional.</param>
        /// <param name="metadata">Optionale benutzerdefinierte Metadaten in Form von <c>null</c> (keine Metadaten), einem <see cref="MetadataType"/>
        ///     oder einer Aufzählung davon (<see cref="IEnumerable{T}"/> auf <see cref="MetadataType"/>).</param>
        public bool AddVersionToChannel(Version version, DateTime releaseDate, string channelName, Version[] sourceVersions, object metadata = null)
        {
            string versionName = version.ToString();
            if (!File.Exists(Path.Combine(_rootPath, FeedNames.GetVersionName(versionName))))
                throw new InvalidOperationException("Version " + versionName + " nicht gefunden");

            ChannelContentType content = LoadChannelContent(channelName, true);
            if (content.Version.Any(x => x.Version == versionName))
                return false;

            content.Version.Add(new VersionInfoType(versionName, releaseDate, 1)
                                {
                                    Metadata = GetMetadata(metadata)?.ToList(),
                                    CompatibleSourceVersions =
                                        sourceVersions == null || sourceVersions.Length == 0 ? null : sourceVersions.Select(x => x.ToString()).ToList()
                                });
            SaveChannelContent(content, channelName);
            return true;
        }

        /// <summary>
        /// Entfernt eine Version aus einem Kanal.
        /// </summary>
        /// <param name="version">Versionsnummer.</param>
        /// <param name="channelName">Kanal, von dem die Version entfernt werden soll.</param>
        public void RemoveVersionFromChannel(Version version, string channelName)
        {
            string versionName = version.ToString();
            ChannelContentType content = LoadChannelContent(channelName, false);
            content.Version.RemoveAll(x => x.Version == versionName);
            SaveChannelContent(content, channelName);
        }

        /// <summary>
        /// Überprüft die Integrität eines Feeds. Es wird sichergestellt, dass jeder Verweis auf andere Inhalte (Kanal: Version, Version: Blob) dort auch
        /// vorhanden ist. Außerdem wird sichergestellt, dass genau ein Standardkanal vorhanden ist.
        /// </summary>
        public void Validate()
        {
            int defaultChannelCount = Feed.Channels.Count(x => x.Default);
            if (defaultChannelCount == 0)
                throw new Exception("Es gibt keinen Standardkanal");
            if (defaultChannelCount > 1)
                throw new Exception("Es gibt mehrere Standardkanäle");

            foreach (ChannelInfoType ci in Feed.Channels)
            {
                if (ci.MigrateToChannel != null && !AllChannelNames.Contains(ci.MigrateToChannel))
                    throw new Exception("Kanal " + ci.Name + " migriert zu Kanal " + ci.MigrateToChannel + ", welcher nicht existiert");

                if (ci.MigrateToChannel == null)
                {
                    if (!ChannelHasContent(ci.Name))
                        throw new Exception("Kanal " + ci.Name + " ist im Feed definiert, hat aber keinen Kanal-Datei");

                    ChannelContentType cct = LoadChannelContent(ci.Name, false);
                    IGrouping<string, VersionInfoType> duplicateVersion = cct.Version.GroupBy(x => x.Version).FirstOrDefault(x => x.Count() > 1);
                    if (duplicateVersion != null)
                        throw new Exception("Kanal " + ci.Name + " enthält doppelte Version " + duplicateVersion.First().Version);

                    foreach (VersionInfoType vit in cct.Version)
                    {
                        if (!Version.TryParse(vit.Version, out Version verNum))
                            throw new Exception("Kanal " + ci.Name + " enthält ungültige Version " + vit.Version);
                        if (!ContainsVersion(verNum))
                            throw new Exception("Kanal " + ci.Name + " enthält Version " + vit.Version + ", dafür existiert aber keine Versions-Datei");

                        string missingBlob = OpenVersion(verNum, false).RequiredBlobHashes.FirstOrDefault(hash => !File.Exists(GetBlobPath(hash)));
                        if (missingBlob != null)
                            throw new Exception($"Version {verNum} referenziert fehlenden Blob {missingBlob}");
                    }
                }
            }
        }

        /// <summary>
        /// Entfernt Versionen, die nicht der <paramref name="keepVersions"/>-Abfrage entsprechen.
        /// (<paramref name="keepVersions"/> darf <c>null</c> sein, um alle Versionen zu löschen).
        /// </summary>
        /// <param name="keepVersions">Abfrage der zu behaltenden Versionen.</param>
        /// <param name="log">Gibt an, ob in der Konsole Anweisungen und Ausgaben gemacht werden sollen.</param>
        /// <param name="shouldProcess">Fragt ab, ob die gerufenen <see cref="Version"/> entfernt werden soll (Rückgabewert <c>true</c> = entfernen).</param>
        public void CleanupVersions(IFeedAdministrationVersionQuery keepVersions, bool log, Func<string, bool> shouldProcess = null)
        {
            void Log(string text)
            {
                if (log)
                    Console.WriteLine(text);
            }

            foreach ((string channel, Version version) in new FeedAdministrationVersionQueryInverse(keepVersions).QueryChannelsAndVersions(this))
            {
                if (shouldProcess == null || shouldProcess($"{channel}:{version}"))
                {
                    RemoveVersionFromChannel(version, channel);
                    Log($"Version {version} aus Kanal {channel} entfernt");
                }
            }
        }

        /// <summary>
        /// Entfernt unbenutzte Kanäle. Dies sind Kanäle, die nicht in <paramref name="keepChannels"/> referenziert sind (<paramref name="keepChannels"/> darf <c>null</c>
        /// sein, um alle nicht benutzten Kanäle zu löschen) und keine Versionen mehr enthalten (nach Ausführung von <see cref="CleanupVersions"/>).
        /// </summary>
        /// <param name="keepChannels">Kanäle, die nicht gelöscht werden sollen. Ist dies <c>null</c>, werden alle unbenutzten Kanäle gelöscht.</param>
        /// <param name="log">Gibt an, ob in der Konsole Anweisungen und Ausgaben gemacht werden sollen.</param>
        /// <param name="shouldProcess">Fragt ab, ob der gerufene Kanal entfernt werden soll (Rückgabewert <c>true</c> = entfernen).</param>
        public void CleanupChannels(string[] keepChannels, bool log, Func<string, bool> shouldProcess = null)
        {
            void Log(string text)
            {
                if (log)
                    Console.WriteLine(text);
            }

            bool changed = false;
            foreach (ChannelInfoType ci in Feed.Channels.ToList())
            {
                if (keepChannels == null || !keepChannels.Contains(ci.Name))
                {
                    if (ci.MigrateToChannel == null && !GetChannelVersionInfos(ci.Name).Any())
                    {
                        if (shouldProcess == null || shouldProcess(ci.Name))
                        {
                            Feed.Channels.Remove(ci);
                            changed = true;
                            Log("Kanal " + ci.Name + " entfernt");
                        }
                    }
                }
            }

            if (changed)
                SaveFeed();
        }

        /// <summary>
        /// Entfernt unbenutzte Dateien. Neben unbenutzten Kanalmodellen sind das Versions-Dateien, die von keinem Kanal mehr verwendet werden
        /// (siehe <see cref="CleanupVersions"/>) oder Blobs, die von keiner Version referenziert werden.
        /// </summary>
        /// <param name="log">Gibt an, ob in der Konsole Anweisungen und Ausgaben gemacht werden sollen.</param>
        /// <param name="shouldProcess">Fragt ab, ob der gerufene Pfad entfernt werden soll (Rückgabewert <c>true</c> = entfernen).</param>
        public void GarbageCollect(bool log, Func<string, bool> shouldProcess = null)
        {
            bool TryDelete(string path, bool file)
            {
                if (shouldProcess == null || shouldProcess(path))
                {
                    if (file)
                        File.Delete(path);
                    else
                        Directory.Delete(path, false);
                    return true;
                }
                return false;
            }
            void Log(string text)
            {
                if (log)
                    Console.WriteLine(text);
            }

            // Überflüssige Kanal-Dateien löschen
            string channelPath = Path.Combine(_rootPath, FeedNames.ChannelDirectory);
            if (Directory.Exists(channelPath))
            {
                foreach (string currentFile in Directory.EnumerateFiles(channelPath, "*.xml", SearchOption.TopDirectoryOnly))
                {
                    string channel = Path.GetFileNameWithoutExtension(currentFile);
                    if (!ActiveChannelNames.Contains(channel))
                        if (TryDelete(currentFile, true))
                            Log("Unbenutzter (oder weitergeleiteter) Kanal " + channel + " gelöscht: " + currentFile);
                }
            }

            // Alle Versionen der aktiven Kanäle sammeln
            List<VersionInfoType> allChannelVersions = new List<VersionInfoType>();
            foreach (var vit in ActiveChannelNames.SelectMany(GetChannelVersionInfos))
                allChannelVersions.Add(vit);

            // Überflüssige Versions-Dateien löschen
            HashSet<string> allVersions = new HashSet<string>(allChannelVersions.Select(x => x.Version));
            string versionPath = Path.Combine(_rootPath, FeedNames.VersionDirectory);
            if (Directory.Exists(versionPath))
            {
                foreach (string currentFile in Directory.EnumerateFiles(versionPath, "*.xml", SearchOption.TopDirectoryOnly))
                {
                    string version = Path.GetFileNameWithoutExtension(currentFile);
                    if (!allVersions.Contains(version))
                        if (TryDelete(currentFile, true))
                            Log("Unbenutzte Version " + version + " gelöscht: " + currentFile);
                }
            }

            // Blobs, die von Versionen referenziert werden, aufzählen
            HashSet<string> allBlobs = new HashSet<string>(allChannelVersions.SelectMany(v => OpenVersion(Version.Parse(v.Version), false).RequiredBlobHashes));
            foreach (string hash in GetAlwaysPresentHashes())
                allBlobs.Add(hash);

            // Überflüssige Blobs löschen
            string blobPath = Path.Combine(_rootPath, FeedNames.BlobDirectory);
            if (Directory.Exists(blobPath))
            {
                foreach (string currentFile in Directory.EnumerateFiles(blobPath, "*.bin", SearchOption.AllDirectories))
                {
                    string blobHash = FeedNames.GetBlobHash(currentFile);
                    if (!allBlobs.Contains(blobHash))
                        if (TryDelete(currentFile, true))
                        {
                            Log("Unbenutzten Blob " + blobHash + " gelöscht: " + currentFile);

                            // Ist der Ordner der gelöschten Datei jetzt leer, wird er ebenfalls gelöscht
                            string blobFolderPath = Path.GetDirectoryName(currentFile);
                            if (blobFolderPath != null && !Directory.EnumerateFileSystemEntries(blobFolderPath).Any())
                                if (TryDelete(blobFolderPath, false))
                                    Log("Leeres Blob-Verzeichnis gelöscht: " + blobFolderPath);
                        }
                }
            }
        }

        public IEnumerable<Version> GetChannelVersions(string channelName) => GetChannelVersionInfos(channelName).Select(x => Version.Parse(x.Version));

        internal IEnumerable<VersionInfoType> GetChannelVersionInfos(string channelName) => !ChannelHasContent(channelName) ? Enumerable.Empty<VersionInfoType>() : LoadChannelContent(channelName, false).Version;

        public bool ContainsVersion(Version version) => File.Exists(Path.Combine(_rootPath, FeedNames.GetVersionName(version.ToString())));

        public bool ContainsBlob(string hash) => File.Exists(GetBlobPath(hash));

        internal bool TryGetVersionReleaseData(Version version, string channelName, out DateTime releaseDate, out List<MetadataType> metadata)
        {
            VersionInfoType vit = LoadChannelContent(channelName, false).Version.FirstOrDefault(x => x.Version == version.ToString());
            releaseDate = vit?.ReleaseDate ?? default(DateTime);
            metadata = vit?.Metadata;
            return vit != null;
        }
        #endregion

        #region Hilfsfunktionen
        private static IEnumerable<MetadataType> GetMetadata(object input)
        {
            switch (input)
            {
                case System.Collections.IEnumerable items: return items.Cast<MetadataType>();
                case MetadataType item: return new[] { item };
                case null: return null;
                default: throw new InvalidOperationException("Ungültiger Metadaten-Typ");
            }
        }

        private string GetBlobPath(string hash) => Path.Combine(_rootPath, FeedNames.GetBlobName(hash));

        private void ComputeFileInfo(string localPath, out string hashString, out ulong size, out byte[] signature)
        {
            byte[] hash;
            using (FileStream fs = File.OpenRead(localPath))
            {
                hashString = FileHashing.GetHash(fs, out hash);
                size = (ulong)fs.Position;
            }

            signature = _key.SignHashSha256Pkcs1(hash);
        }

        private void AddBlob(string path, string hash, bool isAlreadyCompressed)
        {
            string blobPath = GetBlobPath(hash);
            string blobFolderPath = Path.GetDirectoryName(blobPath);
            if (blobFolderPath != null)
                Directory.CreateDirectory(blobFolderPath);

            if (!File.Exists(blobPath))
            {
                if (isAlreadyCompressed)
                    File.Copy(path, blobPath);
                else
                {
                    using (FileStream blobFile = File.Create(blobPath))
                    using (Stream output = BlobStream.OpenWrite(blobFile))
                    using (FileStream f = File.OpenRead(path))
                        f.CopyTo(output);
                }
            }
        }

        private void SaveFeed()
        {
            using (FileStream output = File.Create(Path.Combine(_rootPath, FeedNames.Feed)))
                FeedSerializer.Serialize(output, _key, Feed);
        }

        private void SaveChannelContent(ChannelContentType content, string channelName)
        {
            string channelPath = Path.Combine(_rootPath, FeedNames.GetChannelName(channelName));
            string channelFolderPath = Path.GetDirectoryName(channelPath);
            if (channelFolderPath != null)
                Directory.CreateDirectory(channelFolderPath);

            using (FileStream output = File.Create(channelPath))
                FeedSerializer.Serialize(output, _key, content);
        }

        private bool ChannelHasContent(string channelName)
        {
            return File.Exists(Path.Combine(_rootPath, FeedNames.GetChannelName(channelName)));
        }

        private ChannelContentType LoadChannelContent(string channelName, bool createChannel)
        {
            string channelPath = Path.Combine(_rootPath, FeedNames.GetChannelName(channelName));
            if (!File.Exists(channelPath))
            {
                if (!createChannel)
                    throw new InvalidOperationException("Kanal " + channelName + " nicht gefunden");

                AddChannel(channelName, Feed.Channels.Count == 0);
            }

            using (FileStream fs = File.OpenRead(channelPath))
                return FeedSerializer.DeserializeChannelContentType(fs, keys: null);
        }
        #endregion

        public void Dispose()
        {
            _lockFile.Dispose();
        }

        public class VersionAdministration
        {
            private readonly FeedAdministration _administration;
            private readonly VersionContentType _version;
            private readonly string _versionPath;
            private readonly List<PendingBlob> _pendingBlobs = new List<PendingBlob>();

            public VersionAdministration(FeedAdministration administration, Version version, bool create)
            {
                _administration = administration;

                string versionName = version.ToString();
                _versionPath = Path.Combine(_administration._rootPath, FeedNames.GetVersionName(versionName));

                if (!create)
                {
                    using (FileStream fs = File.OpenRead(_versionPath))
                        _version = FeedSerializer.DeserializeVersionContentType(fs, keys: null);
                }
                else
                {
                    if (File.Exists(_versionPath))
                        throw new InvalidOperationException("Version " + versionName + " existiert bereits");
                    _version = new VersionContentType(1, versionName);
                }
            }

            public IEnumerable<string> RequiredBlobHashes => _version.File?.Select(x => x.ContentHash).Distinct() ?? Enumerable.Empty<string>();

            public VersionAdministration CopyFrom(VersionAdministration version, VersionAdministration[] sourceVersions)
            {
                HashSet<string> missingBlobs = new HashSet<string>();

                if (version._version.File != null)
                {
                    _version.File ??= new List<FileType>();
                    foreach (FileType ft in version._version.File)
                    {
                        missingBlobs.Add(ft.ContentHash);
                        _version.File.Add(ft);
                    }
                }

                if (version._version.BeforeExecute != null)
                {
                    _version.BeforeExecute ??= new List<CommandType>();
                    foreach (var cmd in version._version.BeforeExecute)
                        _version.BeforeExecute.Add(cmd);
                }
                if (version._version.AfterExecute != null)
                {
                    _version.AfterExecute ??= new List<CommandType>();
                    foreach (var cmd in version._version.AfterExecute)
                        _version.AfterExecute.Add(cmd);
                }
                if (version._version.BeforeUninstall != null)
                {
                    _version.BeforeUninstall ??= new List<CommandType>();
                    foreach (var cmd in version._version.BeforeUninstall)
                        _version.BeforeUninstall.Add(cmd);
                }

                if (version._version.Launchers != null)
                {
                    _version.Launchers ??= new List<LauncherType>();
                    foreach (var launcher in version._version.Launchers)
                        _version.Launchers.Add(launcher);
                }

                if (version._version.Metadata != null)
                {
                    _version.Metadata ??= new List<MetadataType>();
                    foreach (var metadata in version._version.Metadata)
                        _version.Metadata.Add(metadata);
                }

                // Wenn es einen gemeinsamen Vorgänger gibt, nur Blobs kopieren, die nicht bereits in den gemeinsamen Vorgängern auftauchen
                // (aber auf jeden Fall die Blobs, die direkt von der Version referenziert werden)
                if (sourceVersions != null)
                    missingBlobs.ExceptWith(sourceVersions.Select(x => x.RequiredBlobHashes).Intersect2d());

                if (!ReferenceEquals(version._administration, _administration))
                {
                    foreach (string hash in missingBlobs)
                        _administration.AddBlob(version._administration.GetBlobPath(hash), hash, true);
                    foreach (string hash in version._administration.GetAlwaysPresentHashes())
                        _administration.AddBlob(version._administration.GetBlobPath(hash), hash, true);
                }

                return this;
            }

            /// <summary>
            /// Fügt alle Dateien innerhalb eines Ordners, inklusive aller Unterordner, zur Version hinzu.
            /// </summary>
            /// <param name="path">Quellpfad.</param>
            public void AddArtifactDirectory(string path)
            {
                // Ein abschließendes Trennzeichen wird erzwungen, damit die relativen Pfade innerhalb des Ordners beginnen
                Uri basePath = new Uri(Path.GetFullPath(path) + Path.DirectorySeparatorChar, UriKind.Absolute);
                foreach (string file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                {
                    Uri filePath = new Uri(file, UriKind.Absolute);
                    string targetPath = Uri.UnescapeDataString(basePath.MakeRelativeUri(filePath).ToString());
                    AddFile(file, targetPath);
                }
            }

            /// <summary>
            /// Fügt eine lokale Datei im Dateisystem zur Version hinzu.
            /// </summary>
            /// <param name="localPath">Lokaler Quellpfad.</param>
            /// <param name="targetPath">Zielpfad.</param>
            public void AddFile(string localPath, string targetPath)
            {
                _administration.ComputeFileInfo(localPath, out string hashString, out ulong size, out byte[] signature);
                _pendingBlobs.Add(new PendingBlob(localPath, hashString));
                _version.File ??= new List<FileType>();
                _version.File.Add(new FileType(hashString, size, signature, targetPath));
            }

            public void AddBeforeExecute(CommandType command)
            {
                _version.BeforeExecute ??= new List<CommandType>();
                _version.BeforeExecute.Add(command);
            }

            public void AddAfterExecute(CommandType command)
            {
                _version.AfterExecute ??= new List<CommandType>();
                _version.AfterExecute.Add(command);
            }

            public void AddBeforeUninstall(CommandType command)
            {
                _version.BeforeUninstall ??= new List<CommandType>();
                _version.BeforeUninstall.Add(command);
            }

            public void AddLauncher(LauncherType launcher)
            {
                _version.Launchers ??= new List<LauncherType>();
                _version.Launchers.Add(launcher);
            }

            public void AddMetadata(string key, string value)
            {
                _version.Metadata ??= new List<MetadataType>();
                _version.Metadata.Add(new MetadataType(key, value));
            }

            public void Save()
            {
                VersionContentValidator.Validate(_version);

                foreach (PendingBlob pb in _pendingBlobs)
                    _administration.AddBlob(pb.Path, pb.Hash, false);
                _pendingBlobs.Clear();

                string versionFolderPath = Path.GetDirectoryName(_versionPath);
                if (versionFolderPath != null)
                    Directory.CreateDirectory(versionFolderPath);

                using (FileStream output = File.Create(_versionPath))
                    FeedSerializer.Serialize(output, _administration._key, _version);
            }

            private class PendingBlob
            {
                public PendingBlob(string path, string hash)
                {
                    Path = path;
                    Hash = hash;
                }

                public string Path { get; }
                public string Hash { get; }
            }
        }
    }
}
