/*
 * Runs a repeating background update check and exposes its outcome as bindable properties, and
 * launches the separate update tool to install updates, switch channels or manage installations.
 * Start begins RunAsync at most once at a time. RunAsync calls CheckForUpdatesAsync, which may
 * download what it finds, then waits UpdateCheckInterval, and keeps going until Dispose cancels
 * _cts. While a check or download runs, a deny message held under _lock makes StartUpdate refuse
 * to launch the installer. Subclasses can watch found updates, errors and each started check
 * through the protected virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Integration
{
    /// <summary>
    /// Property changes are raised on whatever thread runs the check, normally a thread-pool thread
    /// from Start, and are not marshalled to any UI thread here.
    /// </summary>
    public class EmbeddedUpdateController : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Cancelled only by Dispose; its token ends both waits in RunAsync and, through the inner
        /// source, the check in progress.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Guards _currentTask and _denyStartUpdateMessage, which callers' threads and the check
        /// loop both touch.
        /// </summary>
        private readonly object _lock = new();
        private readonly string _rootPath;

        private Task? _currentTask;
        /// <summary>
        /// Non-null while a check or background download runs; StartUpdate returns it as an
        /// informative error instead of launching the installer, and the finally block in
        /// CheckForUpdatesAsync clears it even on failure or cancellation.
        /// </summary>
        private string? _denyStartUpdateMessage;
        private Exception? _exception;
        private string _statusText = "Updater nicht gestartet";
        private bool _working;
        /// <summary>
        /// Download percentage from the service; null when no download is reported, and reset to
        /// null after every loop pass.
        /// </summary>
        private int? _progress;
        private bool _updatesAvailable;

        /// <summary>
        /// Intervall zwischen Updateprüfungen bzw. nach Update-und-Restart-Zyklen.
        /// </summary>
        public TimeSpan UpdateCheckInterval { get; set; } = TimeSpan.FromHours(1);

        /// <summary>
        /// Ob beim Starten des Updaters einmalig nach Updates gesucht werden soll.
        /// </summary>
        public bool CheckForUpdatesAtStart { get; set; } = true;

        /// <summary>
        /// When true, updates found by a check are fetched right away as download-only operations,
        /// and the check counts as running until the download ends.
        /// </summary>
        public bool DownloadUpdatesInBackground { get; set; } = false;
        /// <summary>
        /// Extra application names added to the update targets after the root path and the
        /// platform's management tool.
        /// </summary>
        public string[]? AdditionalUpdateApplicationNames { get; set; } = null;
        public bool SkipUpdateWelcomePage { get; set; }
        public bool SkipUpdateSuccessPage { get; set; }
        /// <summary>
        /// Passes the path from the platform layer to the tool so this program is started again;
        /// StartUpdate fails when that path is null.
        /// </summary>
        public bool RelaunchSelfAfterUpdate { get; set; } = false;
        public string? NoUpdatesStatusText { get; set; } = "Software ist aktuell";
        /// <summary>
        /// Copied into IncludeMetadata of every check target; UpdateFilter is copied into
        /// MetadataFilter the same way.
        /// </summary>
        public string[]? RequestedUpdateMetadata { get; set; } = null;
        /// <summary>
        /// Adds completed bytes, total bytes and rate to the download status, but only when the
        /// service reports both byte counts.
        /// </summary>
        public bool ShowDownloadedBytesInStatus { get; set; } = false;
        public ValueFilterType[]? UpdateFilter { get; set; } = null;

        /// <summary>
        /// Last error from a check or background download; cleared at the start of every check.
        /// </summary>
        public Exception? Exception
        {
            get => _exception;
            private set
            {
                // Like the other setters below, raises PropertyChanged only when the value really
                // changes, so repeated assignments per loop pass stay silent.
                if (Equals(value, _exception))
                    return;

                _exception = value;
                OnPropertyChanged();
            }
        }

        public string StatusText
        {
            get => _statusText;
            private set
            {
                if (value == _statusText)
                    return;

                _statusText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True from the start of a loop pass until its check, including any download, has ended.
        /// </summary>
        public bool Working
        {
            get => _working;
            private set
            {
                if (value == _working)
                    return;

                _working = value;
                OnPropertyChanged();
            }
        }

        public int? Progress
        {
            get => _progress;
            private set
            {
                if (value == _progress)
                    return;

                _progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ob die letzte Updateprüfung neue Updates ergab, die nach dem Neustart installiert werden.
        /// </summary>
        public bool UpdatesAvailable
        {
            get => _updatesAvailable;
            private set
            {
                if (value == _updatesAvailable)
                    return;

                _updatesAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// rootPath is always the first update target and the target of channel selection.
        /// </summary>
        public EmbeddedUpdateController(string rootPath)
        {
            _rootPath = rootPath;
        }

        /// <summary>
        /// Uses the entry assembly's directory; with no entry assembly the null-forgiving access
        /// throws here.
        /// </summary>
        public EmbeddedUpdateController()
            : this(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!)
        {
        }

        public void Start()
        {
            lock (_lock)
            {
                // A second call while the loop is alive does nothing; a new loop starts only after
                // the previous one has completed, for example by cancellation or fault.
                if (_currentTask is null || _currentTask.IsCompleted)
                    _currentTask = Task.Run(RunAsync);
            }
        }

        /// <summary>
        /// Öffnet ein verctl-Prozess zum Installieren der Updates.
        /// </summary>
        /// <returns>
        /// <c>true</c>, wenn der Prozess gestartet wurde, sonst <c>false</c> (z.B.,
        /// weil verctl nicht gefunden wurde oder gerade eine Updateprüfung stattfindet)
        /// </returns>
        public bool StartUpdate(out EmbeddedUpdateError errorMessage)
        {
            lock (_lock)
            {
                // Only the deny message is checked; unlike a missing tool, this error is marked
                // informative.
                if (_denyStartUpdateMessage is not null)
                {
                    errorMessage = new EmbeddedUpdateError(_denyStartUpdateMessage, true);
                    return false;
                }
            }

            // Arguments are collected as separate items and combined into one command line in
            // StartApplicationManagementProcess.
            var args = new List<string>
            {
                "--update",
                "--skip-unavailable",
                "--wait-pid", Process.GetCurrentProcess().Id.ToString()
            };

            if (SkipUpdateWelcomePage)
                args.Add("--skip-update-welcome");
            if (SkipUpdateSuccessPage)
                args.Add("--skip-update-success");

            // Uses the same target list as the check: root path, management tool name, then any
            // extra names, each as its own --target pair.
            foreach (string target in GetUpdateTargets())
            {
                args.Add("--target");
                args.Add(target);
            }

            if (RelaunchSelfAfterUpdate)
            {
                string? executingPath = PlatformDependent.Get().GetExecutingPath();
                if (executingPath is null)
                {
                    errorMessage = new EmbeddedUpdateError(
                        "Die Anwendung kann nicht neu gestartet werden, da die Ausführungsumgebung nicht unterstützt wird",
                        false);
                    return false;
                }

                args.Add("--relaunch-application");
                args.Add(executingPath);
            }

            return StartApplicationManagementProcess(null, args, out errorMessage);
        }

        /// <summary>
        /// Öffnet ein verctl-Prozess zur Auswahl eines alternativen Updatekanals für die aktuelle Anwendung.
        /// </summary>
        /// <param name="completionAction">
        /// Optionale Funktion, die aufgerufen wird, wenn der Prozess sich beendet hat.
        /// </param>
        /// <returns>
        /// <c>true</c>, wenn der Prozess gestartet wurde, sonst <c>false</c> (z.B.,
        /// weil verctl nicht gefunden wurde oder gerade eine Updateprüfung stattfindet)
        /// </returns>
        public bool StartChannelSelection(Action? completionAction, out EmbeddedUpdateError errorMessage)
        {
            string[] args = ["--switch-channel", "--target", _rootPath];
            return StartApplicationManagementProcess(completionAction, args, out errorMessage);
        }

        /// <summary>
        /// Öffnet eine grafische Oberfläche zur Verwaltung der installierten Updates.
        /// </summary>
        /// <returns>
        /// <c>true</c>, wenn der Prozess gestartet wurde, sonst <c>false</c> (z.B.,
        /// weil der Prozess nicht gefunden wurde)
        /// </returns>
        public bool StartApplicationManagement(Action? completionAction, out EmbeddedUpdateError errorMessage)
        {
            // Starts the tool with no arguments.
            return StartApplicationManagementProcess(completionAction, Enumerable.Empty<string>(), out errorMessage);
        }

        public async Task CheckForUpdatesAsync(CancellationToken ct)
        {
            try
            {
                // Set first so StartUpdate is refused for the whole check, including the connector
                // startup.
                lock (_lock)
                    _denyStartUpdateMessage = "Bitte warten Sie, bis die Suche nach Updates beendet wurde.";

                Exception = null;
                StatusText = "Suche nach Updates...";
                UpdatesAvailable = false;

                VerctlConnector connector;
                try
                {
                    connector = await VerctlConnector.StartAsync(RequestOriginType.Background,
                        PlatformDependent.Get().GetDataDirectory(), false);
                }
                catch (ApplicationManagementException ex) when (ex.Code == ErrorCode.VerctlNotInstalled)
                {
                    StatusText = "Update deaktiviert";
                    return;
                }

                // The connector stays open until any background download ends, because
                // DownloadUpdatesAsync reuses it.
                using (connector)
                {
                    // All targets go into one request, each carrying the metadata and filter
                    // settings.
                    List<CheckForUpdatesRequestTargetType> updateTargets = GetUpdateTargets()
                        .Select(CreateUpdateRequest)
                        .ToList();
                    CheckForUpdatesResponseType response = await connector.GetInterface().RequestAsync(
                        new CheckForUpdatesRequestType(updateTargets)
                        {
                            Flags = new List<FlagType>
                            {
                                new(RequestFlags.IgnoreUnavailableApplicationsFlag, true),
                            },
                        },
                        ct);

                    // Each entry is one application with pending updates, so Count counts
                    // applications, not versions.
                    List<CheckForUpdatesResponseTargetType> updates = response.Target!;

                    // A failed download is reported through the hook and Exception but does not
                    // end the check; status and UpdatesAvailable still reflect the updates found.
                    if (DownloadUpdatesInBackground && updates.Count > 0)
                    {
                        lock (_lock)
                            _denyStartUpdateMessage = "Bitte warten Sie, bis die Updates heruntergeladen wurden.";

                        try
                        {
                            await DownloadUpdatesAsync(updates, connector);
                        }
                        catch (Exception ex)
                        {
                            OnUpdateException(ex, true);
                            Exception = ex;
                        }
                    }

                    // Example: 1 target gives "1 Update verfügbar", 3 give "3 Updates verfügbar".
                    StatusText = updates.Count == 0
                        ? NoUpdatesStatusText
                        : $"{updates.Count} {(updates.Count == 1 ? "Update" : "Updates")} verfügbar";
                    UpdatesAvailable = updates.Count > 0;

                    // Each target's last listed update is passed as its target version, with empty
                    // metadata when none came back.
                    foreach (CheckForUpdatesResponseTargetType update in updates)
                    {
                        UpdateType lastUpdate = update.Updates.Last();
                        OnUpdateFound(update.Application, lastUpdate.Version, lastUpdate.Metadata ?? Enumerable.Empty<MetadataType>());
                    }
                }
            }
            finally
            {
                lock (_lock)
                    _denyStartUpdateMessage = null;
            }
        }

        /// <summary>
        /// Called once per target after status and UpdatesAvailable are set, on the check's thread.
        /// </summary>
        protected virtual void OnUpdateFound(string application, string targetVersion, IEnumerable<MetadataType> metadata)
        {
        }

        /// <summary>
        /// whileDownloading is true for download failures, after which the check goes on, and false
        /// for failures that end a loop pass; a direct CheckForUpdatesAsync call only reports
        /// download failures here.
        /// </summary>
        protected virtual void OnUpdateException(Exception ex, bool whileDownloading)
        {
        }

        /// <summary>
        /// Receives every check started by the loop with its own token source; cancelling it aborts
        /// just that check, RunAsync shows the cancelled status and resumes after the interval.
        /// </summary>
        protected virtual void OnUpdateTaskStarted(Task task, CancellationTokenSource cancellationTokenSource)
        {
        }

        private bool StartApplicationManagementProcess(Action? completionAction, IEnumerable<string> args,
            out EmbeddedUpdateError errorMessage)
        {
            // The tool's path is looked up on every launch.
            var toolFinder = new GuiToolFinder(new VerctlFinder(true));
            if (!toolFinder.Found)
            {
                errorMessage = new EmbeddedUpdateError("Die Update-Anwendung wurde nicht gefunden.", false);
                return false;
            }

            var startInfo = new ProcessStartInfo(toolFinder.Path)
            {
                Arguments = LegacyPathUtils.CombineArguments(args),
            };

            // Process.Start can return null without throwing, which is reported as a start
            // failure.
            Process? process = Process.Start(startInfo);
            if (process is null)
            {
                errorMessage = new EmbeddedUpdateError("Die Update-Anwendung konnte nicht gestartet werden.", false);
                return false;
            }

            if (completionAction is not null)
            {
                // The process object is disposed only in this handler, after the completion action
                // has run.
                process.Exited += (_, _) =>
                {
                    completionAction();
                    process.Dispose();
                };
                // Exited fires only once EnableRaisingEvents is true, and then on a thread-pool
                // thread, not the caller's.
                process.EnableRaisingEvents = true;
            }
            else
            {
                process.Dispose();
            }

            // default leaves Message null; callers should read errorMessage only when false is
            // returned.
            errorMessage = default;
            return true;
        }

        private async Task RunAsync()
        {
            CancellationToken ct = _cts.Token;
            // With CheckForUpdatesAtStart false, the first check happens one interval after Start.
            if (!CheckForUpdatesAtStart)
                await Task.Delay(UpdateCheckInterval, ct);

            while (true)
            {
                // The loop ends only by an OperationCanceledException from the outer token here or
                // in the delay below, both outside the try, so the loop task finishes cancelled.
                ct.ThrowIfCancellationRequested();

                Working = true;
                UpdatesAvailable = false;

                try
                {
                    // The inner source is cancelled by Dispose through the registration, but can
                    // also be cancelled alone by a subclass via OnUpdateTaskStarted.
                    using var innerCts = new CancellationTokenSource();
                    using CancellationTokenRegistration ctr = ct.Register(() => innerCts.Cancel());

                    Task task = CheckForUpdatesAsync(innerCts.Token);
                    OnUpdateTaskStarted(task, innerCts);
                    await task;
                }
                catch (OperationCanceledException)
                {
                    // Covers both a hook-cancelled check and Dispose; after Dispose the following
                    // delay throws and ends the loop.
                    StatusText = "Update-Suche abgebrochen";
                }
                catch (Exception ex)
                {
                    OnUpdateException(ex, false);
                    StatusText = "Update-Fehler";
                    Exception = ex;
                }

                // Reset after success and failure alike so no stale busy state or percentage
                // remains.
                Working = false;
                Progress = null;

                await Task.Delay(UpdateCheckInterval, ct);
            }
        }

        private CheckForUpdatesRequestTargetType CreateUpdateRequest(string application)
        {
            var req = new CheckForUpdatesRequestTargetType()
            {
                Application = application,
            };

            // ToList copies the arrays, so later changes to the settings do not alter a request
            // already built.
            req.IncludeMetadata = RequestedUpdateMetadata?.ToList();
            req.MetadataFilter = UpdateFilter?.ToList();

            return req;
        }

        /// <summary>
        /// Lazily evaluated, so the settings are read each time the targets are enumerated.
        /// </summary>
        private IEnumerable<string> GetUpdateTargets()
        {
            yield return _rootPath;

            if (PlatformDependent.Get().IsWindows)
                yield return CommonApplications.ApplicationManagementWin.Name;
            else
                yield return CommonApplications.ApplicationManagementLinux.Name;

            if (AdditionalUpdateApplicationNames is not null)
            {
                foreach (string name in AdditionalUpdateApplicationNames)
                    yield return name;
            }
        }

        private async Task DownloadUpdatesAsync(List<CheckForUpdatesResponseTargetType> updates,
            VerctlConnector connector)
        {
            // Skips targets without a path or updates and requests each remaining one at its last
            // listed version, download only.
            List<UpdateRequestTargetType> updateRequest = updates
                .Where(x => x.TargetPath is not null && x.Updates?.Count > 0)
                .Select(x => new UpdateRequestTargetType(x.TargetPath!, UpdateOperationType.DownloadOnly,
                    x.Updates!.Last().Version!))
                .ToList();

            StatusText = "Lade Updates...";

            // CancellationToken.None means cancelling the check does not stop a download in
            // progress.
            var task = connector.GetInterface().RequestAsync(new UpdateRequestType(updateRequest),
                CancellationToken.None);
            // Rebuilds the status on every change of the request task. Example: progress 42 with
            // both byte counts and ShowDownloadedBytesInStatus gives "Lade Updates... (42 %,
            // <done> von <total>)", sizes formatted by AppendSize.
            task.PropertyChanged += (_, _) =>
            {
                if (task.Status?.Progress is not null)
                {
                    if (task.Status.Progress.Value > 0)
                    {
                        TaskStatus status = task.Status;
                        var text = new StringBuilder("Lade Updates...");
                        text.Append(" (").Append(status.Progress!.Value).Append(" %");
                        if (ShowDownloadedBytesInStatus)
                        {
                            if (status.DownloadCompletedBytes is not null && status.DownloadTotalBytes is not null)
                            {
                                text.Append(", ")
                                    .AppendSize(status.DownloadCompletedBytes.Value)
                                    .Append(" von ")
                                    .AppendSize(status.DownloadTotalBytes.Value);

                                if (status.DownloadBytesPerSecond is not null)
                                    text.Append(", ").AppendSize(status.DownloadBytesPerSecond.Value).Append("/s");
                            }
                        }

                        text.Append(')');
                        StatusText = text.ToString();
                        Progress = status.Progress!.Value;
                        return;
                    }
                }

                // Progress missing or 0 shows the plain text and leaves Progress unchanged.
                StatusText = "Lade Updates...";
            };

            // A failed download surfaces here and is caught in CheckForUpdatesAsync.
            await task.AsTask();
        }

        public void Dispose()
        {
            // Only signals cancellation; the loop is not awaited before the source is disposed, and
            // a still running loop task cannot be disposed.
            _cts.Cancel();
            _cts.Dispose();
            if (_currentTask?.IsCompleted == true)
                _currentTask.Dispose();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raised synchronously on the thread that changed the property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged
    }
}
