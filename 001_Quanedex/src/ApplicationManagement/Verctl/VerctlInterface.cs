/*
 * Serves version-control requests arriving over IPC: checking for updates, listing applications
 * and channels, switching channels, accepting legal agreements, and installing, updating,
 * repairing or uninstalling applications. Quick queries run inline and return completed tasks.
 * Install, update, repair and uninstall first run their permission and input checks synchronously,
 * then hand a private worker to a VerctlTask that reports progress. Each worker resolves its
 * targets to applications, builds an ApplicationVersionController per application over a blob
 * repository, and merges each controller's ResultFlags into the result. The shared InvocationInfo
 * is read for directories and permissions and is also changed by some requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Update;
using Application = Quanedex.ApplicationManagement.Update.Application;

namespace Quanedex.ApplicationManagement.Verctl
{
    /// <summary>
    /// Each public RequestAsync overload handles one request type; the private overloads with a
    /// progress parameter hold the long-running work that the matching public overload wraps in a
    /// VerctlTask.
    /// </summary>
    public class VerctlInterface : IIpcInterface
    {
        /// <summary>
        /// Shared by every request on this instance; the check-for-updates and switch-channel paths
        /// change its state, so later requests on the same instance see those changes.
        /// </summary>
        private readonly InvocationInfo _info;
        
        public VerctlInterface(InvocationInfo info)
        {
            _info = info;
        }

        public async Task<CheckForUpdatesResponseType> RequestAsync(CheckForUpdatesRequestType request, CancellationToken ct = default)
         {
             // Each target names an application; the names are joined only for the log line.
             Logger.Log("CheckForUpdatesRequest für " + string.Join(", ", request.Target.Select(x => x.Application)));
             var flags = new RequestFlags(request);
             var targets = request.Target
                 .Select(t =>
                 {
                     // Fuzzy name matching is allowed here, and when the flag permits, lookup
                     // errors yield an empty list instead of failing the whole request.
                     var applications = GetApplications(t.Application, true, flags.IgnoreUnavailableApplications);
                     if (applications.Count == 0 && t.Install != null)
                     {
                         // A synthesized application is only accepted when the install definition
                         // names the same application as the target, so a target cannot be
                         // answered for a different application.
                         if (t.Install.Application != t.Application)
                             throw new ApplicationManagementException(ErrorCode.InvalidOperation,
                                 "Ungültige Installations-Definition");
                         // Changes the shared invocation info for the rest of this instance's
                         // life, not just for this target.
                         _info.IgnoreMissingExtendedData = true;
                         applications = new[] {CreateApplicationFromInstallRequest(t.Install)};
                     }

                     // Targets that resolved to no application and had no install definition are
                     // dropped by the next filter, so they produce neither a result nor an error.
                     return new { Target = t, Applications = applications };
                 })
                 .Where(x => x.Applications.Count > 0)
                 .ToList();
             var updateMap = new Dictionary<Application, IReadOnlyList<UpdateType>>();
             // Two targets can match the same installation; deduplicating by target path checks
             // each installation against its feed only once.
             var applicationsToCheck = targets.SelectMany(x => x.Applications).Distinct(Application.TargetPathComparer.Instance);
             var legalAgreementHandler = new LegalAgreementHandler(_info);
             // Downloaded agreements are cleared first, then agreements the user has already
             // accepted are loaded from the data directory, so the final list only holds
             // agreements still awaiting acceptance.
             legalAgreementHandler.ClearAllDownloadedAgreements();
             legalAgreementHandler.AddAcceptedLegalAgreements(AcceptedLegalAgreements.Load(_info.DataDirectory));
             var responseErrors = new List<CheckForUpdatesResponseErrorType>();
             // Controllers stay open until the response is built, because the legal agreement
             // handler is given each controller and uses them in the download step inside this
             // block.
             using (var openControllers = new DisposeList<ApplicationVersionController>())
             {
                 foreach (var application in applicationsToCheck)
                 {
                     var versionInfo = application.VersionInfo;
                     application.OverrideFeedUrl = request.OverrideFeedUrl;
                     var controller = openControllers.WithDispose(new ApplicationVersionController(_info, new NoLocalBlobRepository(), application));
                     // A failure for one application is turned into an error entry with its
                     // numeric code and message, so the remaining applications are still checked
                     // and the request as a whole succeeds.
                     try
                     {
                         updateMap.Add(application, await controller.CheckForUpdatesAsync(versionInfo, flags, ct));
                         legalAgreementHandler.AddCollectedLegalAgreements(controller.CollectedLegalAgreements, controller);
                     }
                     catch (Exception ex)
                     {
                         Logger.Log(ex, "Fehler beim Abruf der Updates für " + application.Configuration.Name);
                         var error = ApplicationManagementException.Create(ex);
                         responseErrors.Add(new CheckForUpdatesResponseErrorType(application.Configuration.Name, application.RootPath,
                             ((int)error.Code).ToString(), error.Message));
                     }
                 }
                 var responseTargets = new List<CheckForUpdatesResponseTargetType>();
                 foreach (var target in targets)
                 {
                     foreach (var application in target.Applications)
                     {
                         // Applications whose check failed have no map entry and are treated as
                         // having no updates.
                         if (!updateMap.TryGetValue(application, out var allUpdates))
                             allUpdates = Array.Empty<UpdateType>();
                         var filter = new MetadataFilter(target.Target.MetadataFilter);
                         var filteredUpdates = allUpdates.Where(x => filter.Includes(x.Metadata)).ToList();
                         if (filteredUpdates.Count == 0 && !request.IncludeUpToDate)
                             continue;
                         // Without intermediaries only the last entry survives: with three
                         // updates, RemoveRange(0, 2) leaves just the third.
                         if (filteredUpdates.Count > 1 && !target.Target.IncludeIntermediaries)
                             filteredUpdates.RemoveRange(0, filteredUpdates.Count - 1);
                         // Metadata is trimmed to the requested keys after filtering, so the
                         // metadata filter can still match on keys that will not be returned.
                         foreach (var result in filteredUpdates)
                             result.Metadata = FilterMetadata(result.Metadata, target.Target.IncludeMetadata);
                         responseTargets.Add(new CheckForUpdatesResponseTargetType(application.Configuration.Name, application.RootPath)
                         {
                             ApplicationInfo = request.IncludeApplicationInfo ? application.GetApplicationInfo(_info) : null,
                             CurrentVersion = application.VersionInfo?.CurrentVersion,
                             Updates = filteredUpdates
                         });
                     }
                 }
                 // Filled by the handler with agreements collected from the feeds that are not yet
                 // accepted.
                 var requiredLegalAgreements = new List<RequiredLegalAgreementType>();
                 await legalAgreementHandler.DownloadAndAddRequiredAgreementsAsync(requiredLegalAgreements, ct);
                 return new CheckForUpdatesResponseType(responseTargets, responseErrors)
                 {
                     RequiredLegalAgreements = requiredLegalAgreements
                 };
             }
         }

         /// <summary>
         /// Runs synchronously with fuzzy matching, and returns every matching application with its
         /// info, name and root path.
         /// </summary>
         public Task<ListApplicationsResponseType> RequestAsync(ListApplicationsRequestType request, CancellationToken ct = default)
         {
             Logger.Log("ListApplicationsRequest für " + request.Application);
             return Task.FromResult(new ListApplicationsResponseType(ApplicationUtils.GetFromName(_info, request.Application, true)
                 .Select(app => new ListApplicationsResponseItemType(app.GetApplicationInfo(_info), app.Configuration.Name, app.RootPath)).ToList()));
         }

         public async Task<ListChannelsResponseType> RequestAsync(ListChannelsRequestType request, CancellationToken ct = default)
         {
             Logger.Log("ListChannelsRequest für " + string.Join(", ", request.Target.Select(x => x.Application)));
             // The flags object is built from the request and handed to the controller.
             var flags = new RequestFlags(request);
             // Lookup is exact, so an unknown name fails the whole request with TargetNotFound.
             var targets = request.Target
                 .Select(t => new { Target = t, Applications = GetRequiredApplications(t.Application, false) })
                 .ToList();
             var responseTargets = new List<ListChannelsResponseTargetType>();
             foreach (var target in targets)
             {
                 // Only the first matching application is used when several match.
                 var application = target.Applications.First();
                 List<ChannelType> channels;
                 // The controller is disposed as soon as channels are listed; the filtering below
                 // needs only the returned list.
                 using (var controller = new ApplicationVersionController(_info, new NoLocalBlobRepository(), application))
                     channels = (await controller.ListChannelsAsync(application.VersionInfo, flags, ct)).ToList();
                 var filter = new MetadataFilter(target.Target.MetadataFilter);
                 // Channels whose metadata fails the target's filter are removed before the
                 // response is built.
                 channels.RemoveAll(x => !filter.Includes(x.Metadata));
                 foreach (var result in channels)
                     result.Metadata = FilterMetadata(result.Metadata, target.Target.IncludeMetadata);
                 responseTargets.Add(new ListChannelsResponseTargetType(application.Configuration.Name, channels));
             }
             return new ListChannelsResponseType(responseTargets);
         }

         public Task<SwitchChannelResponseType> RequestAsync(SwitchChannelRequestType request, CancellationToken ct = default)
         {
             Logger.Log("SwitchChannelRequest für " + request.Application + " zu " + request.TargetChannel);
             _ = new RequestFlags(request);
             // The permission check comes before any lookup, so an unprivileged caller is rejected
             // even for an unknown application.
             _info.RequireSuperUser();
             var application = GetRequiredSingleApplication(request.Application);
             if (application.VersionInfo == null)
                 throw new ApplicationManagementException(ErrorCode.InvalidVersionInfo, "Versions-Info inkorrekt");
             // The channel is changed on the loaded version info and then written back; the cache
             // is cleared so later lookups on this invocation read the new channel.
             application.VersionInfo.CurrentChannel = request.TargetChannel;
             application.SetVersionInfo(application.VersionInfo);
             _info.ClearCachedApplications();
             return Task.FromResult(new SwitchChannelResponseType());
         }

         public Task<AcceptLegalAgreementResponseType> RequestAsync(AcceptLegalAgreementRequestType request, CancellationToken ct = default)
         {
             Logger.Log($"AcceptLegalAgreementRequest für {request.LegalAgreements?.Count ?? 0} Dokumente");
             // A null list is a no-op that still returns success; otherwise all acceptances are
             // recorded and saved in one write.
             if (request.LegalAgreements != null)
             {
                 var acceptedLegalAgreements = AcceptedLegalAgreements.Load(_info.DataDirectory);
                 foreach (var agreement in request.LegalAgreements)
                 {
                     Logger.Log($"Dokument {agreement.Id} in Version {agreement.Version} wurde akzeptiert");
                     acceptedLegalAgreements.Accept(agreement.Id, agreement.Version);
                 }
                 acceptedLegalAgreements.Save();
             }
             return Task.FromResult(new AcceptLegalAgreementResponseType());
         }

         /// <summary>
         /// These checks run before the task is created, so the caller is refused immediately
         /// instead of through a failed task.
         /// </summary>
         public IpcTask RequestAsync(UpdateRequestType request, CancellationToken ct = default)
         {
             Logger.Log("UpdateRequest für " + string.Join(", ", request.Target.Select(x => x.Application)));
             // All operations except DownloadOnly require at least administrative rights.
             if (request.Target.Any(x => x.Operation != UpdateOperationType.DownloadOnly))
                 _info.RequireSuperUser();
             // The lambda defers the real work until VerctlTask runs it with a progress sink.
             return new VerctlTask(progress => RequestAsync(request, progress, ct));
         }

         private async Task<ResultFlags> RequestAsync(UpdateRequestType request, IProgress<TaskStatus> progress,
             CancellationToken ct = default)
         {
             var flags = new RequestFlags(request);
             var resultFlags = new ResultFlags();
             // Every target must match exactly one application; resolution happens before any
             // controller is created, so a bad name aborts the request with nothing queued.
             var targets = request.Target.Select(t => new {Target = t, Application = GetRequiredSingleApplication(t.Application)}).ToList();
             var downloadQueue = new TaskQueue();
             var installQueue = new TaskQueue();
             var controllers = new List<ApplicationVersionController>();
             var blobRepositories = new List<LocalBlobRepository>();
             try
             {
                 foreach (var target in targets)
                 {
                     // Each application gets its own blob repository named after its
                     // configuration, which is where downloads are stored between download and
                     // install.
                     var blobRepository = new LocalBlobRepository(_info, target.Application.Configuration.Name);
                     blobRepositories.Add(blobRepository);
                     target.Application.OverrideFeedUrl = request.OverrideFeedUrl;
                     var controller = new ApplicationVersionController(_info, blobRepository, target.Application) {Progress = progress};
                     controllers.Add(controller);
                     // Only queues work here; nothing downloads or installs until both queues run
                     // below.
                     await EnqueueUpdateTasks(target.Target, target.Application, controller,
                         downloadQueue, installQueue, flags, progress, ct);
                 }
                 // Both queues run at the same time; install entries wait on their own download
                 // task, so one application can install while another is still downloading.
                 await Task.WhenAll(downloadQueue.Run(ct), installQueue.Run(ct));
                 if (!_info.DontDeleteLocalBlobs)
                 {
                     // Only perform cleanup after installations, not after just downloads.
                     if (request.Target.All(x => x.Operation != UpdateOperationType.DownloadOnly))
                     {
                         progress.Report(new TaskStatus(TaskStatusOperation.Initialization, description: "Aufräumen nach Aktualisierung"));
                         foreach (var blobRepository in blobRepositories)
                             blobRepository.Delete();
                     }
                 }
             }
             finally
             {
                 // Runs on success and on failure, so partial result flags are still merged in and
                 // every controller and repository is disposed, controllers before their
                 // repositories.
                 foreach (var controller in controllers)
                 {
                     resultFlags.Apply(controller.ResultFlags);
                     controller.Dispose();
                 }
                 blobRepositories.ForEach(x => x.Dispose());
             }
             progress.Report(new TaskStatus(TaskStatusOperation.Initialization, description: "Fertig."));
             return resultFlags;
         }

         /// <summary>
         /// Decides the target version and puts up to two entries in the queues: one download and,
         /// when installing, one install that depends on it.
         /// </summary>
         private static async Task EnqueueUpdateTasks(UpdateRequestTargetType target, Application application,
             ApplicationVersionController controller, TaskQueue downloadQueue, TaskQueue installQueue, RequestFlags flags,
             IProgress<TaskStatus> progress, CancellationToken ct)
         {
             // Updating needs the installed version as a starting point, so missing version info
             // is reported as a corrupted installation that should be repaired.
             if (application.VersionInfo == null)
                 throw new ApplicationManagementException(ErrorCode.CorruptedInstallation,
                     "Installierte Version korrupt, bitte Reparatur versuchen");
             string targetVersion;
             if (target.TargetVersion != null)
                 targetVersion = target.TargetVersion;
             else
             {
                 // A null channel is passed, leaving the choice of channel to the controller.
                 var newestVersion = await controller.GetNewestVersionAsync(null, flags, ct);
                 if (newestVersion == null)
                     throw new ApplicationManagementException(ErrorCode.FeedEmpty,
                         "Keine installierbare Version gefunden");
                 targetVersion = newestVersion.Version!;
             }
             progress.Report(new TaskStatus(TaskStatusOperation.Initialization, application.RootPath, description: "Warten auf Download"));
             var parameters = DownloadInstallParameters.ForUpdate(application.VersionInfo, targetVersion, flags);
             Task? downloadTask = null;
             // Any operation other than these two enqueues nothing.
             if (target.Operation == UpdateOperationType.DownloadOnly || target.Operation == UpdateOperationType.DownloadAndInstall)
             {
                 downloadTask = downloadQueue.Enqueue(async () =>
                 {
                     await controller.DownloadVersionAsync(parameters, ct);
                     if (target.Operation == UpdateOperationType.DownloadAndInstall)
                         progress.Report(new TaskStatus(TaskStatusOperation.Initialization, application.RootPath, description: "Warten auf Installation"));
                 });
             }
             // DownloadAndInstall always passed the check above, so downloadTask is set here and
             // serves as the install entry's prerequisite.
             if (target.Operation == UpdateOperationType.DownloadAndInstall)
             {
                 installQueue.Enqueue(downloadTask!, async () =>
                 {
                     await controller.DownloadAndInstallVersionAsync(parameters, ct);
                 });
             }
         }

         public IpcTask RequestAsync(InstallRequestType request, CancellationToken ct = default)
         {
             Logger.Log("InstallRequest für " + string.Join(", ", request.Target.Select(x => x.Application)));
             // Installing needs both superuser rights and explicit elevation.
             _info.RequireSuperUser();
             _info.RequireExplicitElevation();
             // Two targets with the same path would write into the same directory, so duplicates
             // are rejected before anything touches the disk.
             if (request.Target.GroupBy(x => x.TargetPath).Any(x => x.Count() > 1))
                 throw new ApplicationManagementException(ErrorCode.InvalidOperation,
                     "Mehrere Anfragen für gleichen Zielpfad");
             foreach (var target in request.Target)
             {
                 if (Directory.Exists(target.TargetPath))
                 {
                     // If the target directory exists and contains only files that are parts of this application, then we
                     // remove them here, but keep the directory.
                     Logger.Log($"Zielverzeichnis {target.TargetPath} existiert bereits, führe Cleanup durch");
                     // The cleanup runs first; only files that remain after it make the directory
                     // count as not empty.
                     new UpdateEngineCleanup(target.TargetPath, true).Run();
                     if (!InstallationTargetPathCheck.IsInstallationTargetPathEmpty(target.TargetPath, target.Application))
                         throw new ApplicationManagementException(ErrorCode.TargetNotEmpty,
                             "Zielverzeichnis \"" + target.TargetPath + "\" nicht leer");
                 }

                 // An empty or null local name skips validation, while a non-empty one must be a
                 // valid file name.
                 if (!string.IsNullOrEmpty(target.LocalName) && !PathUtils.IsValidFileName(target.LocalName))
                     throw new ApplicationManagementException(ErrorCode.InvalidOperation,
                         "Lokaler Name enthält unzulässige Zeichen");
             }
             // All targets have been validated at this point, so the deferred work starts only for
             // a fully valid request.
             return new VerctlTask(progress => RequestAsync(request, progress, ct));
         }

         private async Task<ResultFlags> RequestAsync(InstallRequestType request, IProgress<TaskStatus> progress,
             CancellationToken ct = default)
         {
             var flags = new RequestFlags(request);
             var resultFlags = new ResultFlags();
             var targets = request.Target.Select(t =>
             {
                 // Lookup by target path is exact; with EnsurePresent off, no lookup happens and
                 // every target is treated as a new installation.
                 var preExistingApplication = flags.EnsurePresent ? GetSingleApplication(t.TargetPath, false) : null;
                 // An application found at the path but without version info is treated as absent
                 // and gets a newly built application.
                 if (flags.EnsurePresent && preExistingApplication?.VersionInfo != null)
                 {
                     // There is already an application at the target path, update configuration and create updater
                     // Ensures proper merging of existing and new feed URLs and auth data
                     preExistingApplication.Configuration.FeedUrls = t.FeedUrls;
                     // The request's feed URLs and authorities replace the stored ones before the
                     // controller is built, so the feed lookup below uses the new values.
                     preExistingApplication.Configuration.ValidAuthorities = t.ValidAuthorities;
                     return new {Target = t, Application = preExistingApplication, IsNewInstallation = false};
                 }
                 else
                 {
                     // No previous application exists
                     return new {Target = t, Application = CreateApplicationFromInstallRequest(t), IsNewInstallation = true};
                 }
             }).ToList();
             var downloadQueue = new TaskQueue();
             var installQueue = new TaskQueue();
             var controllers = new List<ApplicationVersionController>();
             var blobRepositories = new List<LocalBlobRepository>();
             try
             {
                 foreach (var target in targets)
                 {
                     // Unlike the update path, this repository is named after the requested
                     // application name, because a new installation has no stored configuration
                     // yet.
                     var blobRepository = new LocalBlobRepository(_info, target.Target.Application);
                     blobRepositories.Add(blobRepository);
                     var controller = new ApplicationVersionController(_info, blobRepository, target.Application)
                     {
                         Progress = progress
                     };
                     controllers.Add(controller);
                     string targetVersion;
                     if (target.Target.TargetVersion != null)
                         targetVersion = target.Target.TargetVersion;
                     else
                     {
                         var newestVersion = await controller.GetNewestVersionAsync(null, flags, ct);
                         if (newestVersion == null)
                             throw new ApplicationManagementException(ErrorCode.FeedEmpty,
                                 "Keine installierbare Version gefunden");
                         targetVersion = newestVersion.Version!;
                     }
                     // An existing installation already at the target version is skipped; with
                     // every target skipped, both queues stay empty and the result reports no
                     // changes.
                     if (!target.IsNewInstallation && targetVersion == target.Application.VersionInfo?.CurrentVersion)
                     {
                         Logger.Log($"Kein Update für {target.Target.Application} nötig, Version ist bereits bei {targetVersion}");
                         continue;
                     }
                     progress.Report(new TaskStatus(TaskStatusOperation.Initialization, target.Application.RootPath, description: "Warten auf Download"));
                     // Install parameters carry the local name and any channel override; update
                     // parameters start from the installed version info.
                     var parameters = target.IsNewInstallation || target.Application.VersionInfo == null ?
                         DownloadInstallParameters.ForInstall(target.Target.LocalName, target.Target.OverrideChannel, targetVersion, flags) :
                         DownloadInstallParameters.ForUpdate(target.Application.VersionInfo, targetVersion, flags);
                     // Each queued install waits on its own download task, so one target's install
                     // cannot start before its own download finishes.
                     var downloadTask = downloadQueue.Enqueue(async () =>
                     {
                         await controller.DownloadVersionAsync(parameters, ct);
                         progress.Report(new TaskStatus(TaskStatusOperation.Initialization, target.Application.RootPath, description: "Warten auf Installation"));
                     });
                     installQueue.Enqueue(downloadTask, async () =>
                     {
                         await controller.DownloadAndInstallVersionAsync(parameters, ct);
                     });
                 }
                 // Cleanup runs only when something was actually queued, so a request where
                 // nothing changes leaves existing blobs alone.
                 if (!installQueue.Empty || !downloadQueue.Empty)
                 {
                     await Task.WhenAll(downloadQueue.Run(ct), installQueue.Run(ct));
                     if (!_info.DontDeleteLocalBlobs)
                     {
                         progress.Report(new TaskStatus(TaskStatusOperation.Initialization, description: "Aufräumen nach Installation"));
                         foreach (var blobRepository in blobRepositories)
                             blobRepository.Delete();
                     }
                 }
                 else
                 {
                     resultFlags.NoChanges = true;
                 }
             }
             finally
             {
                 foreach (var controller in controllers)
                 {
                     resultFlags.Apply(controller.ResultFlags);
                     controller.Dispose();
                 }
                 blobRepositories.ForEach(x => x.Dispose());
             }
             progress.Report(new TaskStatus(TaskStatusOperation.Initialization, description: "Fertig."));
             return resultFlags;
         }

         public IpcTask RequestAsync(RepairRequestType request, CancellationToken ct = default)
         {
             Logger.Log("RepairRequest für " + string.Join(", ", request.Target.Select(x => x.Application)));
             _info.RequireSuperUser();
             return new VerctlTask(progress => RequestAsync(request, progress, ct));
         }

         private async Task<ResultFlags> RequestAsync(RepairRequestType request, IProgress<TaskStatus> progress,
             CancellationToken ct = default)
         {
             var flags = new RequestFlags(request);
             var resultFlags = new ResultFlags();
             // Every target must match exactly one application; this is checked for all targets
             // before any repair starts.
             var targets = request.Target
                 .Select(t => new {Target = t, Application = GetRequiredSingleApplication(t.Application)})
                 .ToList();
             // Unlike a typical update, repairing proceeds one application after the other.
             foreach (var target in targets)
             {
                 // The repository and controller are disposed per application, before the next one
                 // starts.
                 using (var blobRepository = new LocalBlobRepository(_info, target.Application.Configuration.Name))
                 {
                     target.Application.OverrideFeedUrl = request.OverrideFeedUrl;
                     using (var controller = new ApplicationVersionController(_info, blobRepository, target.Application)
                     {
                         Progress = progress
                     })
                     {
                         // The installed version info is repaired as-is when present; it is
                         // replaced only when missing.
                         var targetVersion = target.Application.VersionInfo;
                         if (targetVersion == null)
                         {
                             // The newest version will be downloaded and repaired
                             var channel = await controller.GetDefaultChannelNameAsync(flags, ct);
                             // The newest version on the default channel becomes the version to
                             // repair, paired with that channel in new version info.
                             var newestVersion = await controller.GetNewestVersionAsync(channel, flags, ct);
                             if (newestVersion == null)
                                 throw new ApplicationManagementException(ErrorCode.FeedEmpty,
                                     "Versions-Info korrupt, keine aktuelle Version verfügbar");
                             targetVersion = new VersionInfoType(newestVersion.Version!, channel);
                         }
                         // An exception here stops the loop, so later targets are not repaired and
                         // this target's flags are not merged.
                         await controller.RepairVersionAsync(targetVersion, flags, ct);
                         if (!_info.DontDeleteLocalBlobs)
                         {
                             progress.Report(new TaskStatus(TaskStatusOperation.Initialization, description: "Aufräumen nach Reparatur"));
                             blobRepository.Delete();
                         }
                         // Flags are merged only after a successful repair and cleanup.
                         resultFlags.Apply(controller.ResultFlags);
                     }

                 }
             }
             progress.Report(new TaskStatus(TaskStatusOperation.Initialization, description: "Fertig."));
             return resultFlags;
         }

         public IpcTask RequestAsync(UninstallRequestType request, CancellationToken ct = default)
         {
             Logger.Log("UninstallRequest für " + string.Join(", ", request.Target.Select(x => x.Application)));
             _info.RequireSuperUser();
             _info.RequireExplicitElevation();
             return new VerctlTask(progress => RequestAsync(request, progress, ct));
         }

         private async Task<ResultFlags> RequestAsync(UninstallRequestType request, IProgress<TaskStatus> progress,
             CancellationToken ct = default)
         {
             var flags = new RequestFlags(request);
             var resultFlags = new ResultFlags();
             // Each target must resolve to exactly one application before any uninstall runs.
             var targets = request.Target
                 .Select(t => new {Target = t, Application = GetRequiredSingleApplication(t.Application)})
                 .ToList();
             // Unlike updates, uninstalls also proceed one after another.
             foreach (var target in targets)
             {
                 // The uninstaller is disposed before the next target starts; a failure propagates
                 // and leaves later targets untouched.
                 using (var uninstaller = new Uninstaller(_info, flags, target.Application) {Progress = progress})
                 {
                     await uninstaller.UninstallAsync();
                     resultFlags.Apply(uninstaller.ResultFlags);
                 }
             }
             return resultFlags;
         }

         /// <summary>
         /// With allowLoadErrors set, an ApplicationManagementException during lookup yields an
         /// empty list instead of propagating; other exceptions always propagate.
         /// </summary>
         private IReadOnlyList<Application> GetApplications(string? targetApplication, bool allowFuzzy, bool allowLoadErrors)
         {
             try
             {
                 return ApplicationUtils.GetFromName(_info, targetApplication, allowFuzzy).ToList();
             }
             catch (ApplicationManagementException)
             {
                 if (!allowLoadErrors)
                     throw;
                 return Array.Empty<Application>();
             }
         }

         /// <summary>
         /// Returns null when nothing matches and throws when more than one does; lookup errors
         /// always propagate because load errors are not allowed here.
         /// </summary>
         private Application? GetSingleApplication(string? targetApplication, bool allowFuzzy)
         {
             var applications = GetApplications(targetApplication, allowFuzzy, false);
             if (applications.Count > 1)
                 throw new ApplicationManagementException(ErrorCode.MultipleTargets, "Es wurden mehrere Anwendungen mit dem angegebenen Namen gefunden");
             if (applications.Count != 0)
                 return applications[0];
             return null;
         }

         /// <summary>
         /// Never returns an empty list; a null name with fuzzy matching gets a different message
         /// from a name that simply matched nothing.
         /// </summary>
         private IReadOnlyList<Application> GetRequiredApplications(string? targetApplication, bool allowFuzzy)
         {
             var applications = ApplicationUtils.GetFromName(_info, targetApplication, allowFuzzy).ToList();
             if (applications.Count == 0)
             {
                 if (allowFuzzy && targetApplication == null)
                     throw new ApplicationManagementException(ErrorCode.TargetNotFound, "Es sind keine Anwendungen im System installiert");
                 throw new ApplicationManagementException(ErrorCode.TargetNotFound, "Es wurden keine Anwendungen mit dem angegebenen Namen gefunden");
             }
             return applications;
         }

         /// <summary>
         /// Exact matching only, so the single result is the one application with that name.
         /// </summary>
         private Application GetRequiredSingleApplication(string? targetApplication)
         {
             var applications = GetRequiredApplications(targetApplication, false);
             if (applications.Count > 1)
                 throw new ApplicationManagementException(ErrorCode.MultipleTargets,
                     "Es wurden mehrere Anwendungen mit dem angegebenen Namen gefunden");
             return applications[0];
         }

         /// <summary>
         /// Metadata is opt-in: a null or empty key list drops all metadata. With keys ["a"] and
         /// entries "a" and "b", only "a" is kept; null metadata stays null.
         /// </summary>
         private static List<MetadataType>? FilterMetadata(List<MetadataType>? metadata, List<string>? includeMetadata)
         {
             if (includeMetadata == null || includeMetadata.Count == 0)
                 return null;
             var dataToInclude = new HashSet<string>(includeMetadata);
             return metadata?.Where(x => dataToInclude.Contains(x.Key)).ToList();
         }

         /// <summary>
         /// Builds an in-memory application for a path that has no installed application yet, from
         /// the requested name, feed URLs and valid authorities.
         /// </summary>
         private static Application CreateApplicationFromInstallRequest(InstallRequestTargetType target)
         {
             return new Application(target.TargetPath, new ApplicationType(
                 target.Application,
                 null,
                 target.FeedUrls,
                 target.ValidAuthorities));
         }
    }
}
