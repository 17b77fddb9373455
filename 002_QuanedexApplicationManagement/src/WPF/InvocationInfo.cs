/*
 * Turns the command-line flags into the settings for this run and owns the connections to verctl,
 * which are created lazily and cached as tasks. A non-elevated connection is handed out until an
 * elevated one is requested; after that, every caller gets the elevated one. Clone copies the
 * settings and the finder but no connection, and Dispose closes only connections that were
 * actually established.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.WPF;

public class InvocationInfo : IDisposable
{
    private Task<VerctlConnector>? _connectorTask;
    private Task<VerctlConnector>? _connectorElevatedTask;
    private VerctlFinder _verctlFinder;
    private bool _wasImplicitlyElevated;

    public InvocationInfo(CliParser cli) : this(new VerctlFinder(true))
    {
        // When several mode flags are given, the first match in the order uninstall, install,
        // switch-channel, update wins.
        if (cli.HasFlag("uninstall"))
        {
            Mode = InvocationMode.Uninstall;
        }
        else if (cli.HasFlag("install"))
        {
            Mode = InvocationMode.Install;
        }
        else if (cli.HasFlag("switch-channel"))
        {
            Mode = InvocationMode.SwitchChannel;
        }
        else if (cli.HasFlag("update"))
        {
            Mode = InvocationMode.Update;
        }

        SkipUpdateWelcomePage = cli.HasFlag("skip-update-welcome");
        SkipUpdateSuccessPage = cli.HasFlag("skip-update-success");
        SkipUnavailableTargets = cli.HasFlag("skip-unavailable");
        OverrideFeedUrl = cli.GetOptionalValue("feed");
        RelaunchApplicationPath = cli.GetOptionalValue("relaunch-application");
        NoAutoElevate = cli.HasFlag("no-auto-elevate");

        // App.WaitPid reads this and blocks until that process exits.
        WaitPid = cli.GetOptionalIntValue("wait-pid");

        var targets = cli.GetValues("target").ToArray();
        // Without any target values, Targets stays null rather than an empty array.
        if (targets.Length > 0)
        {
            Targets = targets;
        }

        var positionals = cli.GetPositionalValues().ToList();
        if (positionals.Count > 1)
        {
            throw new ApplicationManagementException(ErrorCode.InvalidOperation,
                "Ungültiger Kommandozeilenparameter");
        }

        // A single positional argument is an archive: it replaces any feed option through
        // SetArchive and, if no mode flag was set, implies Update.
        if (positionals.Count == 1)
        {
            var archivePath = positionals[0];
            if (!System.IO.File.Exists(archivePath))
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, $"Archiv {archivePath} nicht gefunden");
            }

            SetArchive(archivePath);
            if (Mode == InvocationMode.Unspecified)
            {
                Mode = InvocationMode.Update;
            }
        }
    }

    /// <summary>
    /// Clone uses this to share the finder without parsing the command line again.
    /// </summary>
    private InvocationInfo(VerctlFinder verctlFinder)
    {
        _verctlFinder = verctlFinder;
    }

    public enum InvocationMode
    {
        Unspecified,
        Uninstall,
        Install,
        SwitchChannel,
        Update,
    }

    public InvocationMode Mode { get; set; }

    public bool SkipUpdateWelcomePage { get; set; }

    public bool SkipUpdateSuccessPage { get; set; }

    public bool SkipUnavailableTargets { get; set; }

    public bool NoAutoElevate { get; set; }

    public string[]? Targets { get; set; }

    public string? OverrideFeedUrl { get; set; }

    public string? RelaunchApplicationPath { get; set; }

    public int? WaitPid { get; set; }

    public bool BackToLoading { get; set; }

    public InvocationInfo Clone()
    {
        return new(_verctlFinder)
        {
            Mode = Mode,
            SkipUpdateWelcomePage = SkipUpdateWelcomePage,
            SkipUpdateSuccessPage = SkipUpdateSuccessPage,
            SkipUnavailableTargets = SkipUnavailableTargets,
            NoAutoElevate = NoAutoElevate,
            Targets = Targets?.ToArray(),
            OverrideFeedUrl = OverrideFeedUrl,
            RelaunchApplicationPath = RelaunchApplicationPath,
            BackToLoading = BackToLoading,
            WaitPid = WaitPid,
        };
    }

    public void SetArchive(string path)
    {
        // The full path becomes an absolute file URI whose scheme is swapped for dar while the
        // path is kept, so the archive is passed on as a feed URL.
        OverrideFeedUrl = new UriBuilder(new Uri(System.IO.Path.GetFullPath(path)))
        {
            Scheme = "dar",
        }.Uri.ToString();
    }

    public void SetVerctlPath(string path)
    {
        // Replaces the finder for connections started afterwards; connector tasks that are already
        // cached are kept.
        _verctlFinder = new VerctlFinder(path);
    }

    public Task<VerctlConnector> GetConnectorAsync()
    {
        CheckVerctl();

        if (_connectorElevatedTask is not null)
        {
            // Wenn wir eine elevated-Verbindung haben weiterschicken.
            return _connectorElevatedTask;
        }

        // The connection is started at most once; later calls get the same task, even before it
        // has finished.
        _connectorTask ??= VerctlConnector.StartAsync(RequestOriginType.Manual,
            PlatformDependent.Get().GetDataDirectory(), false, _verctlFinder);

        return _connectorTask;
    }

    public async Task<VerctlConnector> GetElevatedConnectorAsync(bool requiresExplicitElevation)
    {
        CheckVerctl();

        // Wir weisen die nicht-elevated Verbindung aus Sicherheitsgründen von uns aus an, zu beenden.
        if (_connectorTask is not null)
        {
            // Awaiting rethrows if starting the non-elevated connection failed.
            var connector = await _connectorTask;
            connector.Dispose();
        }

        // An elevated connection obtained implicitly is replaced when explicit elevation is now
        // required; any existing elevated connection satisfies an implicit request.
        if (_connectorElevatedTask is not null && _wasImplicitlyElevated && requiresExplicitElevation)
        {
            var connector = await _connectorElevatedTask;
            connector.Dispose();

            _connectorElevatedTask = null;
        }

        if (_connectorElevatedTask is null)
        {
            // The third argument is true only when explicit elevation is not required and the
            // no-auto-elevate flag was not given.
            _connectorElevatedTask = VerctlConnector.ElevateAsync(RequestOriginType.Manual,
                PlatformDependent.Get().GetDataDirectory(), !requiresExplicitElevation && !NoAutoElevate, false,
                _verctlFinder);
            _wasImplicitlyElevated = !requiresExplicitElevation;
        }

        return await _connectorElevatedTask;
    }

    public void Restart()
    {
        // Does nothing without a current WPF application; otherwise it starts a new instance
        // through Windows Forms and shuts this one down on the UI thread.
        Application.Current?.Dispatcher.Invoke(() =>
        {
            System.Windows.Forms.Application.Restart();
            Application.Current.Shutdown();
        });
    }

    public void Dispose()
    {
        // Pending or failed connector tasks are skipped, since reading Result would block or
        // throw.
        if (_connectorTask?.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
        {
            _connectorTask.Result.Dispose();
        }

        if (_connectorElevatedTask?.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
        {
            _connectorElevatedTask.Result.Dispose();
        }
    }

    private void CheckVerctl()
    {
        // Called before any connection attempt, so both getters throw ErrorCode.VerctlNotInstalled
        // instead of starting a connection.
        if (!_verctlFinder.Found)
        {
            throw new ApplicationManagementException(ErrorCode.VerctlNotInstalled, "verctl nicht gefunden");
        }
    }
}
