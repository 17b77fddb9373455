/*
 * Runs the update work for one application against its feed: it finds a feed, lists channels and
 * versions, downloads content blobs and installs, updates or repairs the application folder. The
 * feed-using operations first call GetValidFeedAsync, which tries the application's feed URLs in
 * order and keeps the first one that loads for the lifetime of the instance. URLs that failed with
 * a network error are remembered for the whole process and skipped. A download resolves the
 * requested version's file list through a BlobResolver and stores the needed blobs in the local
 * blob repository. Installation then streams those blobs through an update engine, which is
 * committed on success or rolled back on failure, and rewrites the application's version info with
 * the new version, channel and file list.
 */
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Feed;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Verctl;
using Quanedex.ApplicationManagement.Platform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VersionInfoType = Quanedex.ApplicationManagement.Configuration.VersionInfoType;
using LegalAgreementType = Quanedex.ApplicationManagement.Feed.LegalAgreementType;


namespace Quanedex.ApplicationManagement.Update
{
    /// <summary>
    /// Holds the feed for one application once it is loaded, so Dispose must be called to release
    /// the feed interface.
    /// </summary>
    public class ApplicationVersionController : IDisposable
    {
        /// <summary>
        /// Used after an install to register a fresh application, reload the installed target
        /// configuration and find the local management tool path for the uninstall entry.
        /// </summary>
        private readonly InvocationInfo _info;
        private readonly Application _application;
        /// <summary>
        /// Built once from the application configuration; the same keys create feed interfaces and
        /// check the signature of every installed blob.
        /// </summary>
        private readonly KeyProviderCollection _keyProvider;
        private readonly ILocalBlobRepository _localBlobRepository;

        /// <summary>
        /// Empty until GetValidFeedAsync succeeds; after that it is reused by every operation and
        /// released in Dispose.
        /// </summary>
        private ValidFeed? _currentValidFeed;
        /// <summary>
        /// Static, so a URL that failed with a network error is skipped by every controller in the
        /// process, not only by this instance; every access takes a lock on the set.
        /// </summary>
        private static readonly HashSet<string> CachedBrokenFeedUrls = new HashSet<string>();

        /// <summary>
        /// Receives the engine's result flags after each successful install.
        /// </summary>
        public ResultFlags ResultFlags { get; } = new ResultFlags();

        /// <summary>
        /// Pairs the interface that can load channels, versions and blobs with the feed document
        /// that interface returned.
        /// </summary>
        public readonly struct ValidFeed
        {
            public readonly IFeedInterface FeedInterface;
            public readonly FeedType Feed;

            public ValidFeed(IFeedInterface feedInterface, FeedType feed)
            {
                FeedInterface = feedInterface;
                Feed = feed;
            }
        }

        /// <summary>
        /// Optional; every report goes through a null check, so leaving it unset silences progress
        /// without failing.
        /// </summary>
        public IProgress<TaskStatus> Progress { get; set; }

        /// <summary>
        /// Reads only the feed already cached and never triggers a load, so it stays empty until
        /// some feed-using call has run.
        /// </summary>
        public IEnumerable<LegalAgreementType> CollectedLegalAgreements => _currentValidFeed?.Feed.LegalAgreements ?? Enumerable.Empty<LegalAgreementType>();

        /// <param name="info">Muss gültig sein, außer im Fall einer Erstinstallation (API 3.0)</param>
        public ApplicationVersionController(InvocationInfo info, ILocalBlobRepository localBlobRepository, Application application)
        {
            _info = info;
            _localBlobRepository = localBlobRepository;
            _application = application;
            // The key collection depends only on the configuration present at construction, not on
            // configuration reloaded later during an install.
            _keyProvider = new ApplicationKeyProviderCollection(_application.Configuration);
        }

        /// <summary>
        /// Asynchrones Herunterladen eines Blobs
        /// </summary>
        /// <param name="destination">Ausgabestrom</param>
        /// <param name="contentHash">Der Hash, der in der Zielfeed-Datei enthalten ist. Kommt von RepairItemType, VersionContentType.File.BlobContentHash, ...</param>
        /// <param name="ct"></param>
        /// <exception cref="Exception">Falls der Download oder das Schreiben fehlschlägt</exception>
        /// <returns></returns>
        public async Task DownloadBlobAsync(Stream destination, string contentHash, CancellationToken ct = default)
        {
            // The blob stream is disposed after the copy, but the destination stays open and owned
            // by the caller; copying uses an 8192-byte buffer.
            var feed = await GetValidFeedAsync(ct);
            using (var blobStream = await feed.FeedInterface.OpenDataBlobStreamAsync(contentHash, ct).ConfigureAwait(false))
                await blobStream.CopyToAsync(destination, 8192, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Holt den Kanalnamen, der der standardmäßige Update-Kanal ist.
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<string> GetDefaultChannelNameAsync(RequestFlags flags, CancellationToken ct = default)
        {
            var feed = await GetValidFeedAsync(ct);
            // Passing null selects the channel flagged as default, and throws UnknownChannel if
            // the feed has none.
            return ResolveChannelName(null, feed.Feed);
        }

        /// <summary>
        /// Lädt die neueste unterstütze Version aus dem Feed. Undefinierte Versionsnummernformate werden ignoriert.
        /// </summary>
        /// <param name="targetChannel"></param>
        /// <param name="flags"></param>
        /// <param name="ct"></param>
        /// <returns>The newest version from the feed or null if there are no vaild versions.</returns>
        public async Task<UpdateType> GetNewestVersionAsync(string targetChannel, RequestFlags flags, CancellationToken ct = default)
        {
            var feed = await GetValidFeedAsync(ct);
            var resolvedChannel = ResolveChannelName(targetChannel, feed.Feed);
            // Comparison uses parsed Version objects, so "1.10" ranks above "1.9". Entries whose
            // version string does not parse, such as "beta", are dropped before ordering, and the
            // last element after ascending ordering is the newest.
            var newestVersion = (await feed.FeedInterface.LoadChannelAsync(resolvedChannel, ct)).Version
                .Select(x => Version.TryParse(x.Version, out var v) ? new { Item = x, Version = v } : null)
                .Where(x => x != null)
                .OrderBy(x => x.Version).LastOrDefault();

            Logger.Log("Neueste Version für " + _application.Configuration.Name + " ist " + (newestVersion?.Item.Version ?? "keine"));

            // Null when the channel has no parseable version at all.
            if (newestVersion == null) return null;
            return new UpdateType(newestVersion.Item.Version) { Metadata = newestVersion.Item.Metadata };
        }

        /// <summary>
        /// Lädt die verfügbaren Updates für die lokale Version aus dem Feed.
        /// </summary>
        /// <param name="versionInfo">Information über die installierte Version. Kann null sein falls keine Version im aktuellen Pfad installiert ist</param>
        /// <param name="flags"></param>
        /// <param name="ct"></param>
        /// <returns>Liste aller verfügbaren Updates</returns>
        /// <exception cref="FormatException"/>
        public async Task<IReadOnlyList<UpdateType>> CheckForUpdatesAsync(VersionInfoType versionInfo, RequestFlags flags, CancellationToken ct = default)
        {
            Logger.Log("Lade Updates für " + _application.Configuration.Name + " mit Quellversion " + (versionInfo?.CurrentVersion ?? "<leer>"));
            // A null versionInfo means nothing is installed, so every parseable version counts as
            // newer. A CurrentVersion string that does not parse throws FormatException here,
            // before the feed is loaded.
            var currentVersion = versionInfo == null ? (Version?)null : Version.Parse(versionInfo.CurrentVersion);

            var feed = await GetValidFeedAsync(ct);

            // A loaded feed without content yields an empty list rather than an error.
            if (!feed.FeedInterface.Available)
            {
                Logger.Log("Feed hat keine Inhalte für " + _application.Configuration.Name);
                return Array.Empty<UpdateType>();
            }

            Progress?.Report(new TaskStatus(TaskStatusOperation.Initialization, _application.RootPath, 30, null, null, null,
                "Lade Update-Informationen"));

            // A channel override from the feed interface wins over the installed channel.
            // Otherwise the installed channel is resolved through migrations, or the default
            // channel is used when nothing is installed.
            var resolvedChannel = feed.FeedInterface.OverrideChannel ??
                                  ResolveChannelName(versionInfo?.CurrentChannel, feed.Feed);

            // Only versions strictly greater than the installed one are kept; with 2.0 installed,
            // 2.0 itself and 1.5 drop out and 2.1 stays.
            var availableVersions = (await feed.FeedInterface.LoadChannelAsync(resolvedChannel, ct)).Version
                .Select(x => Version.TryParse(x.Version, out var v) ? new { Item = x, Version = v } : null)
                .Where(x => x != null && (currentVersion == null || x.Version > currentVersion)).ToList();

            if (availableVersions.Count == 0) return Array.Empty<UpdateType>();

            // Entferne alle Versionen deren Verctl-Revision zu hoch ist
            availableVersions.RemoveAll(x => x.Item.RequiredVerctlRevision > 1);
            // Versions that require a Verctl revision above 1 were removed just before. If that
            // empties the list, every newer version needs a newer management tool, so
            // UpdateRequired is thrown instead of returning an empty list.
            if (availableVersions.Count == 0)
            {
                Logger.Log("Feed " + _application.Configuration.Name + " erfordert neuere Verctl-Revision");
                throw new ApplicationManagementException(ErrorCode.UpdateRequired, "Aktualisierung der Programmverwaltung erforderlich");
            }

            // Entferne alle inkompatiblen Versionen
            availableVersions.RemoveAll(x => x.Item.CompatibleSourceVersions != null && x.Item.CompatibleSourceVersions.Count > 0 &&
                                             (versionInfo == null || !x.Item.CompatibleSourceVersions.Contains(versionInfo.CurrentVersion)));
            // A version with a non-empty CompatibleSourceVersions list survives only if the
            // installed version string appears in it verbatim. For example, with 1.2 installed, an
            // entry listing "1.0;1.1" as separate items is removed. A fresh install (versionInfo
            // null) removes every entry that has such a list.
            if (availableVersions.Count == 0)
            {
                Logger.Log("Feed " + _application.Configuration.Name + " enthält nur mit der lokalen Version inkompatible Updates");
                throw new ApplicationManagementException(ErrorCode.UnsupportedSourceVersion, "Quellversion von Feed nicht unterstützt");
            }

            // The result is ascending by version, so the newest update is last; for equal
            // versions, higher required revisions come first.
            return availableVersions.OrderBy(x => x.Version).ThenByDescending(x => x.Item.RequiredVerctlRevision)
                .Select(x => new UpdateType(x.Item.Version) { Metadata = x.Item.Metadata }).ToList();
        }

        /// <summary>
        /// Liste der für die Applikation bereitstehenden Kanäle.
        /// </summary>
        /// <returns></returns>
        public async Task<IReadOnlyList<ChannelType>> ListChannelsAsync(VersionInfoType currentVersionInfo, RequestFlags flags, CancellationToken ct = default)
        {
            var feed = await GetValidFeedAsync(ct);

            // Channels that migrate elsewhere are hidden. If the installed channel is one of them,
            // no listed channel is marked current, because IsCurrent compares names only.
            return feed.Feed.Channels
                .Where(x => x.MigrateToChannel == null)
                .Select(x => new ChannelType(x.Name) { IsCurrent = x.Name == currentVersionInfo?.CurrentChannel, Metadata = x.Metadata })
                .ToList();
        }

        /// <summary>
        /// Überprüft ein Versions-Installation auf Vollständigkeit und repariert defekte Dateien
        /// </summary>
        /// <param name="installedVersionInfo"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public async Task RepairVersionAsync(VersionInfoType installedVersionInfo, RequestFlags flags, CancellationToken ct = default)
        {
            // Nicht jeder Install-Typ trackt Dateiname und führt die Datei in der Installationsdatenbank.
            // Enthält InstalledVersionInfo dennoch Dateinamen wird dies in DownloadAndInstallVersionAsync ausgewertet.
            if (installedVersionInfo.InstalledFiles != null)
            {
                // Iterates a copy because entries for missing files are removed from the original
                // list inside the loop.
                var itemList = new List<InstalledFileType>(installedVersionInfo.InstalledFiles);
                var checkedFiles = 0;
                foreach (var itm in itemList)
                {
                    // The post-increment reports the count before this file; with 4 files the
                    // values are 0, 25, 50 and 75, and 100 is never reported here.
                    Progress?.Report(new TaskStatus(TaskStatusOperation.Installation, _application.RootPath, (int)((float)checkedFiles++ / itemList.Count * 100), null, null, null, "Dateien überprüfen"));

                    var fullPath = Path.Combine(_application.RootPath, itm.Path);
                    if (!File.Exists(fullPath))
                    {
                        Logger.Log("Datei fehlt: " + fullPath);
                        // Dropping the entry makes the file count as not installed when the repair
                        // download builds its file list.
                        installedVersionInfo.InstalledFiles.Remove(itm);
                    }
                    else
                    {
                        var hash = FileHashing.GetHash(fullPath);
                        if (itm.Hash != hash)
                        {
                            Logger.Log("Datei hat eine fehlerhafte Prüfsumme: " + fullPath);
                            // The recorded hash is overwritten with the hash on disk, so the
                            // installed-file list passed on describes the files as they actually
                            // are.
                            itm.Hash = hash;
                        }
                    }
                }
            }
            // Hier wird der normale Download-/Update-Prozess ausgeführt, allerdings ohne auf Updates zu prüfen,
            // ggf. vorhandene Dateien ggf. anhand der Hashes prüfen
            await DownloadAndInstallVersionAsync(DownloadInstallParameters.ForRepair(installedVersionInfo, installedVersionInfo.CurrentVersion, flags), ct);
        }

        /// <summary>
        /// Lädt eine spezifische Version einer Applikation herunter ohne sie zu installieren.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task DownloadVersionAsync(DownloadInstallParameters parameters, CancellationToken ct = default)
        {
            // A fresh resolver per call keeps the target and installed file lists of different
            // requests apart; blobs end up only in the local repository.
            var resolver = new BlobResolver(_localBlobRepository);
            var feed = await GetValidFeedAsync(ct);
            await DownloadVersionCoreAsync(feed, resolver, parameters, ct);
        }

        /// <summary>
        /// Lädt eine spezifische Version einer Applikation herunter und installiert diese in das Verzeichnis <see cref="RootPath"/>.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task DownloadAndInstallVersionAsync(DownloadInstallParameters parameters, CancellationToken ct = default)
        {
            // Download happens completely before anything in the root path is touched, so a failed
            // download leaves the installation unchanged.
            var resolver = new BlobResolver(_localBlobRepository);
            var feed = await GetValidFeedAsync(ct);
            var versionContent = await DownloadVersionCoreAsync(feed, resolver, parameters, ct);

            // Creates the root folder for a fresh install; an existing folder is left as it is.
            Directory.CreateDirectory(_application.RootPath);

            // Marker setzen um zu verhindern, dass anschließend das Update manipuliert wird.
            VerctlManagedMarker.Mark(_application.RootPath, _application.Configuration.Name);

            // An existing installation is updated incrementally, while a missing one gets a full
            // install. The same InstalledVersionInfo null check later decides registration and
            // cleanup.
            UpdateEngine engine;
            if (parameters.InstalledVersionInfo != null)
            {
                engine = new IncrementalUpdateEngine(_application.RootPath, parameters.Flags, parameters.TargetVersion);
            }
            else engine = new InstallEngine(_application.RootPath, parameters.Flags, parameters.TargetVersion);

            Logger.Log("Beginne mit der Installation von " + _application.Configuration.Name + " mit Version " + parameters.TargetVersion);

            //--- Installation
            using (engine)
            {
                var additionalInstallElements = new AdditionalInstallElements();

                try
                {
                    // Any exception from installing or committing lands in the catch below and
                    // triggers the rollback.
                    await InstallVersionAsync(parameters, versionContent, engine, resolver, additionalInstallElements, feed, ct);

                    engine.Commit();
                    // Only a fresh install is added to the available application list; if that
                    // fails, the install still counts as successful and the failure is only
                    // logged.
                    if (parameters.InstalledVersionInfo == null && !_info.AddAvailableApplication(_application.RootPath))
                        Logger.Log("Die Applikation unter " + _application.RootPath +
                                   " wurde nicht zu der Target-Liste hinzugefügt, da die Programmverwaltung nicht installiert ist");
                    Progress?.Report(new TaskStatus(TaskStatusOperation.Installation, _application.RootPath, null, null, null, null, "Fertig."));
                }
                catch (Exception err)
                {
                    // Rollback runs in a fixed order: engine changes first, then launchers and
                    // other additional items.
                    Logger.Log(err, "Installation fehlgeschlagen, führe Rollback durch");
                    try
                    {
                        engine.Rollback();
                        additionalInstallElements.Undo();

                        // For a fresh install the root folder is cleared completely; an update
                        // keeps the rolled-back previous version in place.
                        if (parameters.InstalledVersionInfo == null)
                        {
                            // The engine's lock file would keep the folder from being empty.
                            engine.Dispose();
                            Uninstaller.PerformFinalRootPathCleanup(_application.RootPath);
                        }
                    }
                    catch (Exception err2)
                    {
                        Logger.Log(err2, "Rollback fehlgeschlagen");
                        // When rollback itself fails, both the rollback error and the original
                        // error are wrapped, the rollback error first.
                        throw new ApplicationManagementException(ErrorCode.RollbackFailed, "Rollback fehlgeschlagen", new AggregateException(err2, err));
                    }
                    throw; //if cleanup worked, rethrow the original exception
                }

                // Reached only on success, because every failure path in the catch throws.
                ResultFlags.Apply(engine.ResultFlags);
            }
        }

        /// <summary>
        /// Applies downloaded content in a fixed order: before commands, file writes, deletions,
        /// configuration reload, launchers, after commands, registration, version info and finally
        /// removal of obsolete additional items. Any exception leaves the commit to the caller
        /// undone, and the caller then rolls back.
        /// </summary>
        private async Task InstallVersionAsync(DownloadInstallParameters parameters, VersionContentType versionContent, UpdateEngine engine,
            BlobResolver resolver, AdditionalInstallElements additionalInstallElements, ValidFeed feed, CancellationToken ct)
        {
            var progressReporter = new TargetedProgress(Progress, TaskStatusOperation.Installation, _application.RootPath);
            var isInstallation = parameters.InstalledVersionInfo == null;
            var targetStatusText = isInstallation ? "Installation" : "Aktualisierung";

            //Display subfolder name if it exists
            var localName = parameters.InstalledVersionInfo?.LocalName ?? parameters.InstallLocalName;

            // Items recorded by the previous version are loaded first so that the items this
            // version no longer creates can be removed at the end.
            if (parameters.InstalledVersionInfo?.InstalledAdditionalItems != null)
                additionalInstallElements.AddPreviousItemList(parameters.InstalledVersionInfo.InstalledAdditionalItems);

            progressReporter.Report(new StatusAndProgress("Starte " + targetStatusText, 0));

            // A failing before command is tolerated when the command itself says so or when the
            // caller asked to ignore before-command errors.
            if (versionContent.BeforeExecute != null)
            {
                foreach (var cmd in versionContent.BeforeExecute)
                    await engine.ExecuteBeforeCommandAsync(cmd.Path, cmd.Arguments, cmd.FailSilently || parameters.IgnoreBeforeCommandErrors, progressReporter, ct);
            }

            //Dateien installieren
            var updateFiles = resolver.EnumerateUpdateFiles().ToList();
            // File writes cover 0 to 95 percent. With 4 files the reports are 0, 23, 47 and 71,
            // because the float product is truncated.
            var fileIdx = 0;
            foreach (var updateFile in updateFiles)
            {
                progressReporter.Report(new StatusAndProgress("Wende " + targetStatusText + " an", (int)(((float)fileIdx++ / updateFiles.Count) * 95)));
                using (var fileStream = _localBlobRepository.OpenBlob(updateFile.ContentHash))
                {
                    await engine.InstallAsync(updateFile.Path, fileStream, ct);
                    // The signature is checked after the engine has consumed the stream; an
                    // invalid one throws CorruptedDownload, and the caller rolls back the file
                    // already written.
                    if (!fileStream.ValidateSignature(_keyProvider))
                        throw new ApplicationManagementException(ErrorCode.CorruptedDownload, "Ungültige Signatur für Pfad " + updateFile.Path);
                }
            }

            //Dateien löschen
            progressReporter.Report(new StatusAndProgress("Abschließen der " + targetStatusText, 95));
            // Deletions come after all writes and report 95 percent.
            foreach (var deletePath in resolver.EnumerateDeletedFiles())
                engine.Delete(deletePath);
            
            _application.ReloadConfigurationFromRootPath(); //we may have updated appInfo.xml, so reload it
            
            if (versionContent.Launchers != null)
            {
                // Launchers are skipped only when the installed version info explicitly has
                // NoLauncher set; a fresh install (null info) gets them.
                if (parameters.InstalledVersionInfo?.NoLauncher != true) // local install may claim to not have any launcher to generate in all versions
                {
                    // The metadata value is split on ';', so "Editor;Viewer" enables desktop
                    // entries for the launchers named Editor and Viewer. Other launchers are still
                    // installed, but without an entry, and missing metadata means no desktop
                    // entries.
                    var generateLauncherNames = versionContent.Metadata?.FirstOrDefault(x => x.Key == "DesktopEntries")?.Value?.Split(';') ?? Array.Empty<string>();

                    var launcherHelper = PlatformDependent.Get().GetLauncherHelper();
                    // On platforms without a launcher helper, launchers are silently not
                    // installed.
                    if (launcherHelper != null)
                    {
                        foreach (var launcher in versionContent.Launchers)
                        {
                            var generateLauncher = generateLauncherNames.Contains(launcher.Name); // only generate desktop entries for non-hidden utilities
                            launcherHelper.InstallLauncher(_application.RootPath, localName, generateLauncher, launcher, additionalInstallElements);
                        }
                    }
                }
            }

            // Unlike before commands, after commands ignore IgnoreBeforeCommandErrors and honour
            // only their own FailSilently flag.
            if (versionContent.AfterExecute != null)
            {
                foreach (var cmd in versionContent.AfterExecute)
                    await engine.ExecuteAfterCommandAsync(cmd.Path, cmd.Arguments, cmd.FailSilently, progressReporter, ct);
            }

            //---
            progressReporter.Report(new StatusAndProgress("Abschließen der " + targetStatusText, 99));
            // Reloaded after the install so the installed target list reflects the new state
            // before the uninstall entry is registered.
            _info.ReloadInstalledTargetConfiguration();

            // Without a local management tool path, or on platforms without a helper, no uninstall
            // entry is registered.
            var managementToolLocalPath = _info.GetLocalManagementToolPath();
            if (managementToolLocalPath != null)
            {
                var uninstallEntryHelper = PlatformDependent.Get().GetUninstallEntryHelper();
                if (uninstallEntryHelper != null)
                {
                    uninstallEntryHelper.RegisterApplication(
                        _application.Configuration.Name,
                        localName,
                        _application.Configuration.Product ?? _application.Configuration.Name,
                        _application.RootPath,
                        parameters.TargetVersion,
                        feed.Feed.Publisher, /* This may be null */
                        managementToolLocalPath,
                        additionalInstallElements);
                }
            }

            //--- VersionInfo erstellen
            _application.SetVersionInfo(CreateVersionInfo(feed, parameters.InstalledVersionInfo, parameters.TargetVersion,
                localName, parameters.OverrideChannel,
                resolver.EnumerateAllFiles(), additionalInstallElements.GetCurrentItemList(),
                versionContent.BeforeUninstall));

            // Cleanup
            additionalInstallElements.RemoveObsolete();
        }

        /// <summary>
        /// The channel is taken from the first available source: the explicit override, the
        /// previously installed channel, the feed's default channel, and then the first channel in
        /// the feed. NoLauncher is carried over from the previous version info so the choice
        /// persists across updates.
        /// </summary>
        private VersionInfoType CreateVersionInfo(ValidFeed feed, VersionInfoType previousVersionInfo, string version, string localName, string overrideChannel,
            IEnumerable<FileType> installedFiles, List<IInstalledAdditionalItem> additionalItems, List<CommandType> beforeUninstall)
        {
            var currentChannel =
                overrideChannel ??
                previousVersionInfo?.CurrentChannel ??
                feed.Feed.Channels.FirstOrDefault(x => x.Default)?.Name ??
                feed.Feed.Channels.FirstOrDefault()?.Name;

            // Only a feed with no channels at all reaches this point.
            if (currentChannel == null)
                throw new ApplicationManagementException(ErrorCode.InvalidFeed, "The feed did not contain any channels");

            // The installed file list is built from every file the resolver knows for the target,
            // paired with its content hash.
            return new VersionInfoType(version, currentChannel)
            {
                LocalName = localName,
                NoLauncher = previousVersionInfo?.NoLauncher ?? false,
                InstalledFiles = installedFiles.Select(x => new InstalledFileType(x.Path, x.ContentHash)).ToList(),
                InstalledAdditionalItems = additionalItems,
                BeforeUninstall = beforeUninstall
            };
        }

        /// <summary>
        /// Stellt sicher dass ein <see cref="ValidFeed"/> vorhanden ist
        /// </summary>
        /// <exception cref="ApplicationManagementException">Falls die URL nicht erreichbar ist oder der Feed ungültige Daten enthält</exception>
        /// <exception cref="AggregateException">Falls alle URLs nicht erreichbar sind</exception>
        /// <returns></returns>
        public async Task<ValidFeed> GetValidFeedAsync(CancellationToken ct = default)
        {
            // A successful load is kept for the instance; a failed load stores nothing, so the
            // next call tries all URLs again.
            if (_currentValidFeed.HasValue) return _currentValidFeed.Value;

            var feed = await CreateValidFeedAsync(ct);
            _currentValidFeed = feed;
            return feed;
        }

        /// <summary>
        /// Tries each feed URL in order and returns the first one that loads. Failures are
        /// collected, and if no URL succeeds they are thrown together as one AggregateException,
        /// which holds no inner exceptions when the application has no URLs.
        /// </summary>
        private async Task<ValidFeed> CreateValidFeedAsync(CancellationToken ct = default)
        {
            Progress?.Report(new TaskStatus(TaskStatusOperation.Initialization, _application.RootPath, 0, null, null, null,
                "Verbinde mit Update-Dienst"));

            var exceptions = new List<Exception>();

            foreach (var feedUrl in _application.GetFeedUrls())
            {
                try
                {
                    //Check if URL is still working
                    lock (CachedBrokenFeedUrls)
                    {
                        // Thrown inside the try, so a skipped URL is recorded in the collected
                        // failures like a real failure.
                        if (CachedBrokenFeedUrls.Contains(feedUrl))
                            throw new ApplicationManagementException(ErrorCode.FeedUnavailable, "Übersprungen weil bereits ein erfolgloser Verbindungsversuch erfolgt ist");
                    }

                    //Create Interface
                    var feedInterface = FeedFactory.CreateFeed(_keyProvider, _application.Configuration.Name, feedUrl);

                    //Load feed
                    var feed = await feedInterface.LoadFeedAsync(ct);
                    Logger.Log("Verbunden mit Feed " + feedUrl);

                    //Process cancelWithUrl
                    if (feed.CancelWithUrl != null)
                        ProcessCancelWithUrl(feed.CancelWithUrl);

                    return new ValidFeed(feedInterface, feed);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception originalException)
                {
                    // The original exception is collected, but the unwrapped one decides logging
                    // and caching.
                    exceptions.Add(originalException);

                    var exception = ExceptionUtils.UnwrapAggregateException(originalException);
                    Logger.Log("Feed " + feedUrl + " nicht erreichbar: [" + exception.GetType().Name + "] " + exception.Message);

                    //If erroneous: Add to list of broken URLs
                    if (exception is ApplicationManagementException managementException)
                    {
                        // Only network errors mark a URL as broken; invalid feed data does not, so
                        // such a URL is tried again by later calls.
                        if (managementException.Code == ErrorCode.NetworkError)
                        {
                            lock (CachedBrokenFeedUrls)
                                CachedBrokenFeedUrls.Add(feedUrl);
                        }
                    }
                }
            }

            throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Compares the version of the assembly holding this class with each entry's MaximumVersion
        /// and throws CancelWithUrl with the redirect URL when the local version does not exceed
        /// it.
        /// </summary>
        private void ProcessCancelWithUrl(IEnumerable<CancelWithUrlType> cancelWithUrl)
        {
            var currentVersion = typeof(ApplicationVersionController).Assembly.GetName().Version;
            // Entries with an unparseable MaximumVersion are ignored. With local 2.1 and maximums
            // 2.0, 2.5 and 3.0, the candidates are 2.5 and 3.0, and the highest, 3.0, is chosen.
            var redirect = cancelWithUrl
                .Where(x => System.Version.TryParse(x.MaximumVersion, out var maximumVersion) && currentVersion <= maximumVersion)
                .OrderByDescending(x => System.Version.Parse(x.MaximumVersion))
                .FirstOrDefault();

            if (redirect != null)
            {
                Logger.Log($"CancelWithUrl mit Maxmimalversion {redirect.MaximumVersion}, lokale Version ist {currentVersion}, Weiterleitung zu {redirect.Url}");
                throw new ApplicationManagementException(ErrorCode.CancelWithUrl, redirect.Url);
            }
        }

        /// <summary>
        /// Loads and checks the version description, feeds the resolver with target and installed
        /// files, then downloads every blob the resolver still needs into the local repository. It
        /// returns the version content so the caller can install it.
        /// </summary>
        private async Task<VersionContentType> DownloadVersionCoreAsync(ValidFeed feed, BlobResolver resolver, DownloadInstallParameters parameters, CancellationToken ct)
        {
            Progress?.Report(new TaskStatus(TaskStatusOperation.Download, _application.RootPath, 0, null, null, null, "Lade Versions-Informationen"));

            //Load storage information
            var versionContent = await feed.FeedInterface.LoadVersionAsync(parameters.TargetVersion, ct);
            // Checked again here because a version can be requested directly without going through
            // CheckForUpdatesAsync.
            if (versionContent.RequiredVerctlRevision > 1)
                throw new ApplicationManagementException(ErrorCode.UpdateRequired, "Es ist eine Aktualisierung des Installations-Tools erforderlich");
            // The content file must describe exactly the requested version; the strings are
            // compared, not parsed versions.
            if (versionContent.Version != parameters.TargetVersion)
                throw new ApplicationManagementException(ErrorCode.CorruptedDownload, "Versionsnummer in Inhaltsdatei ungültig");

            //Validate version content
            VersionContentValidator.Validate(versionContent);

            //File Information to resolver
            if (versionContent.File != null)
                resolver.AddTargetBlobs(versionContent.File);

            // Installed files let the resolver work out which blobs are already present and which
            // files will be deleted.
            if (parameters.InstalledVersionInfo?.InstalledFiles != null)
                resolver.AddInstalledFiles(parameters.InstalledVersionInfo.InstalledFiles);

            //Load files
            var requiredBlobs = resolver.EnumerateRequiredBlobs().ToList();
            // Returning early also keeps Aggregate below from running on an empty sequence, which
            // would throw.
            if (requiredBlobs.Count == 0)
                return versionContent; //Nothing to do

            // The sum of all blob download sizes is the base for the percentage; 512 of 2048 bytes
            // reports 25.
            ulong totalDownloadSize = requiredBlobs.Select(x => x.DownloadSize).Aggregate((l, r) => l + r);

            var targetName = parameters.InstalledVersionInfo == null ? "Software" : "Aktualisierung";
            // An offline feed interface is described as unpacking instead of downloading.
            var loadStatusText= feed.FeedInterface.Online ? "Lade " + targetName + " herunter" : "Entpacke " + targetName;

            // The callback reports bytes downloaded so far and the rate; it converts them into a
            // percentage of the precomputed total.
            using (var downloadProgress = new DownloadProgress((downloaded, bps) =>
                {
                    Progress?.Report(new TaskStatus(TaskStatusOperation.Download, _application.RootPath,
                        (int)((float)downloaded / totalDownloadSize * 100), totalDownloadSize, downloaded, bps, loadStatusText));
                }))
            {
                foreach (var requiredBlob in requiredBlobs)
                {
                    Logger.Log("Lade Block " + requiredBlob.ContentHash);
                    // Each blob is streamed through the progress wrapper directly into the
                    // repository together with its signature from the feed.
                    using (var loadStream = downloadProgress.WrapDownloadStream(await feed.FeedInterface.OpenDataBlobStreamAsync(requiredBlob.ContentHash, ct)))
                        await _localBlobRepository.SaveBlobAsync(loadStream, requiredBlob.ContentHash, requiredBlob.Signature, ct);
                }
                return versionContent;
            }
        }

        /// <param name="name"></param>
        /// <param name="feed"></param>
        /// <returns>Null if there is no channel and name is null and no default channel exists, the resolved name otherwise</returns>
        /// <exception cref="ApplicationManagementException">Falls der Kanal nicht aufgelöst werden kann (UnknownTarget)</exception>
        private static string ResolveChannelName(string name, FeedType feed)
        {
            // A null name yields the default channel. A named channel must exist, and its
            // migration target is followed recursively, so "beta" migrating to "stable" returns
            // "stable". An unknown name or a missing default throws UnknownChannel.
            if (name == null)
            {
                var defaultChannel = feed.Channels.FirstOrDefault(x => x.Default);
                if (defaultChannel == null) throw new ApplicationManagementException(ErrorCode.UnknownChannel, "Es existiert kein Standardkanal");
                else return defaultChannel.Name;
            }

            var channel = feed.Channels.FirstOrDefault(x => x.Name == name);
            if (channel == null) throw new ApplicationManagementException(ErrorCode.UnknownChannel, "Der Kanal \"" + name + "\" existiert nicht");
            if (channel.MigrateToChannel != null) return ResolveChannelName(channel.MigrateToChannel, feed);
            return name;
        }

        /// <summary>
        /// Releases only the cached feed interface; nothing else is disposed, and nothing happens
        /// if no feed was loaded.
        /// </summary>
        public void Dispose()
        {
            _currentValidFeed?.FeedInterface.Dispose();
        }
    }
}
