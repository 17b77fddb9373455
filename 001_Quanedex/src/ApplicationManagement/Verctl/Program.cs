/*
 * Command-line entry point for the application management tool. Main parses the arguments, and Run
 * either hosts the Windows service (when the first positional value is "svc") or treats the first
 * positional value as a verb and dispatches it to a handler. Most verbs go through RunUser, which
 * runs an async handler on the thread pool, waits for it, and turns any failure into error lines
 * on stderr and a negative exit code. Handlers that change installations get a connector from
 * CreateConnectorAsync, send one request, and await it through AwaitIpcTask so progress reaches
 * the console. "connect" and the service path instead run RunIpc, which serves requests on a named
 * connection until the server stops or the watching parent process exits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.Update;
using Quanedex.ApplicationManagement.WindowsService;

namespace Quanedex.ApplicationManagement.Verctl
{
    /// <summary>
    /// Holds the parsed command line, the invocation info built from it, and the optional status
    /// output that every handler reads. None of the fields are reassigned after construction, but
    /// the RequestFlags collection inside _info can be appended to, as RunInstall does for
    /// --ensure-present.
    /// </summary>
    class Program
    {
        private readonly CliParser _cli;
        /// <summary>
        /// Null when --no-progress is given; AwaitIpcTask then attaches no status listener.
        /// PrintUpdateInfo creates its own output and ignores this field.
        /// </summary>
        private readonly ConsoleStatusOutput? _statusOutput;
        private readonly InvocationInfo _info;

        /// <summary>
        /// isAutoElevated is only passed into InvocationInfo; Run reads it back through
        /// _info.IsAutoElevated.
        /// </summary>
        public Program(CliParser cli, bool isAutoElevated)
        {
            _cli = cli;
            _info = new InvocationInfo(cli, isAutoElevated);
            if (!cli.HasFlag("no-progress"))
            {
                _statusOutput = new ConsoleStatusOutput();
            }
        }

        static void Main(string[] args)
        {
            var cli = new CliParser(args);
            // Only the first positional value is checked. "svc" alone gives true, while "update
            // svc" gives false because "update" comes first. With no arguments FirstOrDefault
            // yields null, which gives false.
            var isAutoElevated = cli.GetPositionalValues().FirstOrDefault() == "svc";
            var program = new Program(cli, isAutoElevated);
            // Run and RunUser record failures in Environment.ExitCode instead of throwing, so that
            // value is what the process reports when it exits.
            program.Run();
            // Ends at once: under Mono, returning from Main can wait up to a minute for an idle
            // thread-pool thread.
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// Accepts a --log value made only of letters and digits, so "--log=a.b" is rejected
        /// because of the dot. "stdout" selects the console logger. Every other value, including an
        /// absent option (null), goes to FileLogger together with the invocation info.
        /// </summary>
        private void InitLogging()
        {
            var logArg = _cli.GetOptionalValue("log");
            if (logArg != null)
            {
                if (logArg.Any(x => !char.IsLetterOrDigit(x)))
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Log-Argument ungültig");
                }
            }

            // An absent option leaves logArg null, which never equals "stdout", so it takes the
            // file branch.
            if (logArg == "stdout")
            {
                StdoutLogger.Start();
            }
            else
            {
                FileLogger.Start(_info, logArg);
            }
        }

        /// <summary>
        /// Returns right after scheduling the work: RunIpc blocks until the server ends, so it runs
        /// on a thread-pool thread. The whole positional list is passed on, so its first value
        /// becomes the connection name.
        /// </summary>
        public void StartRunningFromService()
        {
            InitLogging();
            Logger.Log($"Dienststart mit Parametern {_cli}");
            Task.Run(() =>
            {
                try
                {
                    RunIpc(_cli.GetPositionalValues().ToList());
                }
                catch (Exception ex)
                {
                    Logger.Log("Der Updatedienst wird unerwartet beendet");
                    // FailFast ends the process at once without running further handlers. A
                    // failure in RunIpc therefore takes the whole service process down instead of
                    // leaving it running with no server.
                    Environment.FailFast("Der Updatedienst hat einen Fehler festgestellt", ex);
                }
            });
        }

        public void StopRunningFromService()
        {
            // Environment.Exit(0) ends the process whether or not the IPC worker started by
            // StartRunningFromService is still serving requests.
            Logger.Log("Dienstende");
            Environment.Exit(0);
        }

        private void Run()
        {
            // In service mode InitLogging is not called here, so logging is started later, in
            // StartRunningFromService.
            if (_info.IsAutoElevated)
            {
                // If the configuration forbids auto-elevation, a service process that was started
                // anyway stops immediately through FailFast instead of serving requests.
                if (AppmgConfiguration.DisableAutoElevation)
                {
                    var msg = "Auto-Elevation-Dienst gestartet, doch Auto-Elevation ist deaktiviert";
                    Logger.Log(msg);
                    Environment.FailFast(msg);
                }

                if (PlatformDependent.Get().IsWindows)
                {
                    using var service = new Service();
                    // ServiceBase.Run blocks until the service stops. The using declaration then
                    // disposes the service before the final log line.
                    ServiceBase.Run(service);
                }
                else
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Auto-Elevation nicht unterstützt");
                }
                Logger.Log("Reguläres Programmende");
                return;
            }

            InitLogging();
            Logger.Log($"quanedex-verctl gestartet mit Parametern {_cli}");

            // The verb is removed from the list, so handlers see only their operands. For example,
            // "install foo bar" gives verb "install" and operands ["foo", "bar"].
            var positional = _cli.GetPositionalValues().ToList();
            // Calling with no arguments prints help and sets exit code 1, the same as an unknown
            // verb.
            if (positional.Count == 0)
            {
                PrintHelp();
                Environment.ExitCode = 1;
                return;
            }
            else
            {
                var verb = positional[0];
                positional.RemoveAt(0);
                // Every verb except "connect" goes through RunUser, which catches all exceptions.
                // "connect" calls RunIpc directly, so its errors propagate out of Run and Main
                // after RunIpc has printed and logged them.
                switch (verb)
                {
                    case "gui":
                        RunUser(StartGui);
                        break;
                    case "update":
                        RunUser(() => RunUpdate(positional));
                        break;
                    case "install":
                        RunUser(() => RunInstall(positional));
                        break;
                    case "uninstall":
                        RunUser(() => RunUninstall(positional));
                        break;
                    case "repair":
                        RunUser(() => RunRepair(positional));
                        break;
                    case "set-channel":
                        RunUser(() => RunSetChannel(positional));
                        break;
                    case "list":
                        RunUser(() => RunList(positional));
                        break;
                    case "add":
                        RunUser(() => RunAdd(positional));
                        break;
                    case "remove":
                        RunUser(() => RunRemove(positional));
                        break;
                    case "cleanup":
                        RunUser(RunCleanup);
                        break;
                    case "enable-auto-elevate":
                        RunUser(() => RunSetAutoElevate(true));
                        break;
                    case "disable-auto-elevate":
                        RunUser(() => RunSetAutoElevate(false));
                        break;
                    case "after-install":
                        RunUser(RunAfterInstall);
                        break;
                    case "before-uninstall":
                        RunUser(RunBeforeUninstall);
                        break;
                    case "connect":
                        RunIpc(positional);
                        break;
                    default:
                        PrintHelp();
                        Environment.ExitCode = 1;
                        break;
                }
            }

            // Also reached after a verb failed inside RunUser, because RunUser swallows the
            // exception and only sets the exit code.
            Logger.Log("Reguläres Programmende");
        }

        /// <summary>
        /// Serves IPC requests on the connection named by the first operand, with VerctlInterface
        /// built from _info. It ends when the server returns or the process given by --pid exits,
        /// whichever comes first. Missing or invalid inputs throw, and the outer catch prints, logs
        /// and rethrows them.
        /// </summary>
        private void RunIpc(IEnumerable<string> args)
        {
            try
            {
                var connectionName = args.FirstOrDefault();
                if (string.IsNullOrEmpty(connectionName))
                {
                    throw new InvalidOperationException("Verbindungsname erforderlich");
                }

                var parentPid = _cli.GetOptionalValue("pid");
                if (string.IsNullOrEmpty(parentPid))
                {
                    throw new InvalidOperationException("PID-Parameter erforderlich");
                }

                // int.Parse throws FormatException for a non-numeric --pid. GetProcessById throws
                // ArgumentException when no process with that id is running. Both land in the
                // outer catch.
                var parentPidInt = int.Parse(parentPid);
                var parentProcess = Process.GetProcessById(parentPidInt);

                var iface = new VerctlInterface(_info);
                var server = new IpcServer(iface, connectionName);
                var isEnding = false;
                var isEndingLock = new object();

                // Both the normal path and the parent-exit handler call End. The lock and flag let
                // only the first caller proceed; a second caller returns at once while the first
                // one is still cancelling and exiting.
                async Task End()
                {
                    lock (isEndingLock)
                    {
                        if (isEnding)
                        {
                            return;
                        }

                        isEnding = true;
                    }

                    // Open requests are cancelled and awaited before Environment.Exit, so running
                    // tasks get the chance to stop rather than being cut off by the exit.
                    if (server.HasOpenRequests)
                    {
                        Logger.Log("Abbruch aller laufenden Aufgaben");
                        await server.CancelAllAsync();
                        Logger.Log("Abbruch aller laufenden Aufgaben abgeschlossenen");
                    }

                    Logger.Log("Ende des Verctl-Workers");
                    Environment.Exit(0);
                }

                // Process.Exited is raised on another thread, so this handler blocks that thread
                // on End until cancellation finishes and the process exits.
                void EndOnParentExited(object? sender, EventArgs e)
                {
                    Logger.Log($"Übergeordneter Prozess {parentPidInt} hat sich beendet");
                    End().Wait();
                }

                try
                {
                    // The handler is subscribed before event raising is enabled, so the event
                    // cannot be raised before a handler exists.
                    parentProcess.Exited += EndOnParentExited;
                    Logger.Log($"Übergeordneter Prozess {parentPidInt} wird überwacht");
                    parentProcess.EnableRaisingEvents = true;

                    // server.Run blocks until the server stops; End then runs with the same
                    // once-only guard as the parent-exit path.
                    server.Run();
                    End().Wait();
                }
                finally
                {
                    // Disposes the server when Run or End throws. On the normal path End calls
                    // Environment.Exit before this point is reached.
                    server.Dispose();
                }
            }
            catch (Exception exception)
            {
                // Writes the exception type name and message to stdout for the connected caller,
                // then rethrows so the caller decides the outcome (FailFast in service mode).
                Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
                Logger.Log(exception, "Der Updateprozess hat einen Fehler festgestellt");
                throw;
            }
        }

        private static void PrintHelp()
        {
            // The version shown is the version of the assembly that contains Program.
            Console.WriteLine($@"QUANEDEX Programmverwaltung {typeof(Program).Assembly.GetName().Version}

Aktualisieren Sie alle installierten Produkte mit:
    quanedex-verctl update

Weitere Informationen über die Benutzung dieses Programms finden Sie in unserem Handbuch:
    https://help.example/alias/programmverwaltung.html");
        }

        /// <summary>
        /// Runs the handler through Task.Run and blocks with Wait. Even a handler that throws
        /// synchronously before returning a Task fails inside the task and reaches this catch. Wait
        /// wraps failures in AggregateException. Unwrap pulls out every
        /// ApplicationManagementException, and each is printed as "Fehler &lt;code&gt;:
        /// &lt;message&gt;". Any other failure prints the message of the unwrapped exception, and
        /// the exit code becomes -1 in both cases.
        /// </summary>
        private static void RunUser(Func<Task> action)
        {
            try
            {
                Task.Run(action).Wait();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Programmfehler");
                var appmgExceptions = ApplicationManagementException.Unwrap(ex).ToList();
                if (appmgExceptions.Count > 0)
                {
                    foreach (var exception in appmgExceptions)
                    {
                        Console.Error.WriteLine($"Fehler {(int) exception.Code}: {exception.Message}");
                    }
                }
                else
                {
                    Console.Error.WriteLine($"Unbekannter Fehler: {ex.UnwrapAggregateException().Message}");
                }
                Environment.ExitCode = -1;
            }
        }

        private Task StartGui()
        {
            // A null path means no local management tool is registered, and that becomes an
            // InvalidOperation error.
            var apppath = _info.GetLocalManagementToolPath();
            if (apppath == null)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Keine GUI installiert");
            }
            // UseShellExecute lets the operating system open the path. The method does not wait
            // for the started process and returns a completed task.
            var processStartInfo = new ProcessStartInfo(apppath) { UseShellExecute = true };
            Process.Start(processStartInfo);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Works in two modes. Without --version it checks every operand for updates and then
        /// updates each target to the last version offered. With --version it updates exactly one
        /// named application to that version. --check only prints what is available and is not
        /// allowed together with --version.
        /// </summary>
        private async Task RunUpdate(IReadOnlyList<string> targets)
        {
            var targetVersionStr = _cli.GetOptionalValue("version");
            Version? targetVersion = default;
            if (targetVersionStr != null)
            {
                targetVersion = Version.Parse(targetVersionStr);
            }
            // No operands give a single null application, for example [null]; "update a b" gives
            // ["a", "b"].
            var targetsArr = targets.Count == 0 ? new string?[] { null } : targets.ToArray();
            var overrideFeedUrl = GetOverrideFeedUrl();
            var checkOnly = _cli.HasFlag("check");
            // Elevation is required only when changes will be made, so "--check" can run
            // unelevated. Auto-elevation is permitted here, unlike install and uninstall.
            using var connector = await CreateConnectorAsync(!checkOnly, true);
            var updateRequests = new List<UpdateRequestTargetType>();
            if (targetVersion == null)
            {
                // Erstelle aus der Prüfung Einzelupdates (kein checkonly)
                var checkRequests = targetsArr.Select(x => new CheckForUpdatesRequestTargetType { Application = x }).ToList();
                var updates = await connector.GetInterface().RequestAsync(new CheckForUpdatesRequestType(checkRequests) { OverrideFeedUrl = overrideFeedUrl, Flags = _info.RequestFlags });
                if (checkOnly)
                {
                    PrintUpdateInfo(updates);
                    return;
                }
                // Returns false when documents must be accepted and --agree is missing; the run
                // then stops with exit code -2 before anything is updated.
                if (!CheckAndPrintRequiredLegalAgreements(updates))
                {
                    Environment.ExitCode = -2;
                    return;
                }
                // Getting here with required agreements means --agree was given, so those
                // documents are accepted before the update request is sent.
                if (updates.RequiredLegalAgreements != null && updates.RequiredLegalAgreements.Count > 0)
                {
                    // --agree wurde angegeben, Löse das "verpflichtend erforderliche" Dokument nun ein
                    await connector.GetInterface().RequestAsync(new AcceptLegalAgreementRequestType
                    {
                        LegalAgreements = updates.RequiredLegalAgreements.Select(x => new LegalAgreementType(x.Id, x.Version)).ToList()
                    });
                }
                foreach (var update in updates.Target)
                {
                    // The last listed update is taken as the version to install; for Updates [1.1,
                    // 1.2] the request asks for 1.2. Targets with no updates or no path are
                    // skipped.
                    var lastUpdate = update.Updates?.LastOrDefault();
                    if (lastUpdate != null && update.TargetPath != null)
                    {
                        updateRequests.Add(new UpdateRequestTargetType(update.TargetPath, UpdateOperationType.Update, lastUpdate.Version));
                    }
                }
            }
            else
            {
                if (checkOnly)
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "\"check\" nicht erlaubt bei Angabe einer Version");
                }
                // No operands produce [null], which fails this check just as two or more operands
                // do.
                if (targetsArr.Length != 1 || targetsArr[0] is null)
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Angabe einer Version erfordert Angabe einer einzelnen Anwendung");
                }
                // Version.Parse has already thrown for text such as "abc". A valid "2.1" is sent
                // as its ToString form, "2.1".
                updateRequests.Add(new UpdateRequestTargetType(targetsArr[0]!, UpdateOperationType.Update, targetVersion.ToString()));
            }


            // The update request is sent even when updateRequests is empty, with an empty target
            // list.
            var task = connector.GetInterface().RequestAsync(new UpdateRequestType(updateRequests) { OverrideFeedUrl = overrideFeedUrl, Flags = _info.RequestFlags });
            await AwaitIpcTask(task);
        }

        /// <summary>
        /// Installs one or more applications. Each target starts from its default path and any
        /// common-application entry, then takes overrides from --local-name, --path,
        /// --archive/--feed and --key. With --ensure-present the exit code reports change: 0 only
        /// when the result says NoChanges, otherwise 1.
        /// </summary>
        private async Task RunInstall(IReadOnlyList<string> applications)
        {
            var targetVersionStr = _cli.GetOptionalValue("version");
            var localName = _cli.GetOptionalValue("local-name");
            var targetPath = _cli.GetOptionalValue("path");
            var reportChanges = false;

            if (_cli.HasFlag("ensure-present"))
            {
                reportChanges = true;
                // The flag goes into the shared _info.RequestFlags, which the install request
                // below carries in its Flags property.
                _info.RequestFlags.Add(new FlagType(RequestFlags.EnsurePresentFlag, true));
            }

            if (applications.Count == 0)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Anwendungsname erforderlich");
            }

            // --version, --local-name and --path describe a single installation, so each is
            // rejected when more than one application is named.
            if (applications.Count > 1)
            {
                if (targetVersionStr != null)
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Versionsangabe unzulässig bei mehreren Anwendungen");
                }
                if (localName != null)
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Angabe eines lokalen Namens unzulässig bei mehreren Anwendungen");
                }
                if (targetPath != null)
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Angabe eines Installationspfads unzulässig bei mehreren Anwendungen");
                }
            }

            // Select is lazy. This lambda runs only when ToList is called on the request below,
            // after the connector has been created, so errors such as a bad local name, a missing
            // key file or a missing feed are raised after any elevation prompt. The feed and key
            // options are also re-read once per application.
            var targets = applications.Select(application =>
            {
                var defaultInstallPath = CommonApplications.GetInstallPath(application);
                var target = new InstallRequestTargetType(application, defaultInstallPath, targetVersionStr, new List<string>(), new List<byte[]>());

                // Zunächst commonapplications prüfen, falls vorhanden
                CommonApplications.TryGetCommonApplication(application, target);

                // Name aus --local-name auf Pfad addieren
                if (!string.IsNullOrEmpty(localName))
                {
                    if (!PathUtils.IsValidFileName(localName))
                    {
                        throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Lokaler Name enthält unzulässige Zeichen");
                    }
                    // The local name is appended to the current path with an underscore: a path P
                    // with --local-name test becomes P_test.
                    target.TargetPath = $"{target.TargetPath}_{localName}";
                    target.LocalName = localName;
                }

                if (!string.IsNullOrEmpty(targetPath))
                {
                    // An explicit --path replaces the whole target path, including any local-name
                    // suffix; LocalName itself stays set.
                    target.TargetPath = Path.GetFullPath(targetPath);
                }

                // Falls --feed angegeben wurde, wird die (ansonsten commonapplications)-Feed-URL überschrieben (--archive hat Vorrang)
                var feedUrls = _cli.GetValues("feed").ToList();
                var overrideFeedUrl = GetOverrideFeedUrl();
                // Precedence is --archive, then the --feed values, then the feeds already set from
                // the common-application entry.
                if (overrideFeedUrl != null)
                {
                    feedUrls.Clear();
                    feedUrls.Add(overrideFeedUrl);
                }
                if (feedUrls.Count > 0)
                {
                    target.FeedUrls.Clear();
                    target.FeedUrls.AddRange(feedUrls);
                }

                // Every target needs at least one feed URL after the overrides; otherwise the
                // whole request fails.
                if (target.FeedUrls.Count == 0)
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Feed-Angabe erforderlich");
                }

                // Falls --key angegeben wurde, wird die alte KeyList überschrieben
                var authorities = _cli.GetValues("key").ToList().Select(x =>
                {
                    if (!File.Exists(x))
                    {
                        throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Schlüssel existiert nicht");
                    }

                    return File.ReadAllBytes(x);
                }).ToList();
                if (authorities.Count > 0)
                {
                    target.ValidAuthorities.Clear();
                    target.ValidAuthorities.AddRange(authorities);
                }

                // Falls keine Authority/Key angegeben wurde, wird die Standard-Authority verwendet
                if (target.ValidAuthorities.Count == 0)
                {
                    // The default authority is added only when neither the common-application
                    // entry nor --key supplied one.
                    target.ValidAuthorities.Add(CommonApplications.AuthorityAppMg1);
                }

                return target;
            });

            using var connector = await CreateConnectorAsync(true, false);
            var task = connector.GetInterface().RequestAsync(new InstallRequestType(targets.ToList()) {Flags = _info.RequestFlags});
            var result = await AwaitIpcTask(task);
            if (reportChanges)
            {
                // A null result counts as "changes made", so the exit code is 1 unless NoChanges
                // is explicitly true.
                Environment.ExitCode = !(result?.NoChanges ?? false) ? 1 : 0;
            }
        }

        private async Task RunRepair(IReadOnlyList<string> targets)
        {
            // Repair needs at least one operand. The names are passed to the request as given,
            // without resolving them locally first.
            if (targets.Count == 0)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss mindestens ein Ziel angegeben werden");
            }

            var requestTargets = targets.Select(x => new RepairRequestTargetType(x)).ToList();
            var overrideFeedUrl = GetOverrideFeedUrl();

            // Repair requires elevation and allows auto-elevation, like update.
            using var connector = await CreateConnectorAsync(true, true);
            var task = connector.GetInterface().RequestAsync(new RepairRequestType(requestTargets) { OverrideFeedUrl = overrideFeedUrl, Flags = _info.RequestFlags});
            await AwaitIpcTask(task);
        }

        private async Task RunSetChannel(IReadOnlyList<string> targets)
        {
            // Needs exactly one operand, and that name must resolve to exactly one installation. A
            // name that matches two installs fails with the same message as passing two operands.
            if (targets.Count != 1)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss genau ein Ziel angegeben werden");
            }
            var resolvedTargets = ApplicationUtils.GetFromName(_info, targets[0], true).ToList();
            if (resolvedTargets.Count != 1)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss genau ein Ziel angegeben werden");
            }

            // --to names the target channel and must be non-empty.
            var to = _cli.GetOptionalValue("to");
            if (string.IsNullOrEmpty(to))
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss ein Zielkanal angegeben werden");
            }

            var req = new SwitchChannelRequestType(resolvedTargets[0].RootPath, to);

            using var connector = await CreateConnectorAsync(true, true);
            // The request is awaited directly rather than through AwaitIpcTask, so no status
            // listener is attached and no progress is printed.
            await connector.GetInterface().RequestAsync(req);
        }

        private async Task RunUninstall(IReadOnlyList<string> targets)
        {
            if (targets.Count == 0)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss mindestens ein Ziel angegeben werden");
            }

            // Each name can resolve to several installations; all of them are gathered, and the
            // command fails only if none are found.
            var resolvedTargets = targets.SelectMany(target => ApplicationUtils.GetFromName(_info, target, true)).ToList();

            if (resolvedTargets.Count == 0)
            {
                throw new ApplicationManagementException(ErrorCode.TargetNotFound, "Keine Anwendungen mit dem angegebenen Namen installiert");
            }

            Console.WriteLine("Die folgenden Anwendungen werden deinstalliert:");
            foreach (var target in resolvedTargets)
            {
                Console.WriteLine($"  {target.Configuration.Product} ({target.RootPath})");
            }

            // The default answer is "no". With redirected input and no -y nothing is uninstalled,
            // and the command still ends without an error.
            if (Ask("Wollen Sie fortfahren?", false))
            {

                var requestTargets = resolvedTargets.Select(x => new UninstallRequestTargetType(x.RootPath)).ToList();
                // Uninstall requires elevation and does not allow auto-elevation.
                using var connector = await CreateConnectorAsync(true, false);
                var task = connector.GetInterface().RequestAsync(new UninstallRequestType(requestTargets) { Flags = _info.RequestFlags});
                await AwaitIpcTask(task);
            }
        }

        /// <summary>
        /// Lists installations matching the operands, or all of them when none are given (a null
        /// name). Entries that compare equal are printed once, sorted by product and then by root
        /// path. A missing version prints as "keine".
        /// </summary>
        private Task RunList(IReadOnlyList<string> targets)
        {
            var installs = new List<Application>();

            if (targets.Count > 0)
            {
                foreach (var target in targets)
                {
                    installs.AddRange(ApplicationUtils.GetFromName(_info, target, true));
                }
            }
            else
            {
                installs.AddRange(ApplicationUtils.GetFromName(_info, null, true));
            }

            foreach (var application in installs.Distinct().OrderBy(x => x.Configuration.Product).ThenBy(x => x.RootPath))
            {
                Console.WriteLine($"{application.Configuration.Product} [Version: {application.VersionInfo?.CurrentVersion ?? "keine"}] ({application.RootPath})");
            }

            return Task.FromResult(0);
        }

        private Task RunAdd(IReadOnlyList<string> targets)
        {
            if (targets.Count == 0)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss mindestens ein Ziel angegeben werden");
            }

            // Targets are handled in order and the loop stops at the first failure, so targets
            // already registered stay registered.
            foreach (var target in targets)
            {
                // Prüfen, ob Konfiguration vorliegt
                new Application(target);

                // Paths are stored in full form, so relative and absolute spellings of the same
                // directory register the same entry.
                var fullPath = Path.GetFullPath(target);
                Logger.Log("Füge Applikation der Target-Liste hinzu: " + fullPath);
                // A false result is reported as the tool not being installed, which stops the
                // loop.
                if (!_info.AddAvailableApplication(fullPath))
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "verctl ist nicht installiert");
                }
            }
            return Task.FromResult(0);
        }

        private Task RunRemove(IReadOnlyList<string> targets)
        {
            if (targets.Count == 0)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss mindestens ein Ziel angegeben werden");
            }

            // Unlike RunAdd, no Application is constructed here, so a path with no configuration
            // can still be removed from the list.
            foreach (var target in targets)
            {
                var fullPath = Path.GetFullPath(target);
                Logger.Log("Entferne Applikation aus der Target-Liste: " + fullPath);
                if (!_info.RemoveAvailableApplication(fullPath))
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "verctl ist nicht installiert");
                }
            }
            return Task.FromResult(0);
        }

        private Task RunCleanup()
        {
            // The cleanup runs in-process with the current user's rights; no connector or
            // elevation is involved.
            LocalBlobRepository.Cleanup(_info);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Windows-only and superuser-only. After the service change it warns when
        /// DisableAutoElevation contradicts the request: enabling has no effect while it is set,
        /// and disabling lasts only until the next update while it is not set.
        /// </summary>
        private Task RunSetAutoElevate(bool autoElevate)
        {
            if (!PlatformDependent.Get().IsWindows)
            {
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Diese Operation wird nur unter Windows unterstützt");
            }

            if (!_info.IsSuperUser)
            {
                throw new ApplicationManagementException(ErrorCode.SuperUserRequired, "Administratorrechte erforderlich");
            }

            SetAutoElevateWindows(autoElevate);

            if (autoElevate && AppmgConfiguration.DisableAutoElevation)
            {
                Console.WriteLine("Achtung: DisableAutoElevation ist konfiguriert. Die Auto-Elevation kann nicht aktiviert werden.");
            }

            if (!autoElevate && !AppmgConfiguration.DisableAutoElevation)
            {
                Console.WriteLine("Achtung: DisableAutoElevation ist nicht konfiguriert. Auto-Elevation wird beim nächsten Update automatisch wieder aktiviert.");
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Brings the auto-elevation service to the wanted state; DisableAutoElevation always
        /// forces that state to "off". Calling it again is harmless: an installed service with
        /// autoElevate true, or a missing one with false, leads to no install or uninstall.
        /// Afterwards the install logs next to the entry assembly are deleted unless --keep-logs is
        /// given.
        /// </summary>
        private void SetAutoElevateWindows(bool autoElevate)
        {
            if (AppmgConfiguration.DisableAutoElevation)
            {
                Logger.Log("Auto-Elevation wurde deaktiviert, Installation des Dienstes wird nicht durchgeführt");
                autoElevate = false;
            }

            // Example: a service is present and autoElevate is false, so it is uninstalled; a
            // service is absent and autoElevate is true, so it is installed and given access
            // rights.
            var serviceInstalled =
                ServiceController.GetServices().Any(x => x.ServiceName == VerctlConnector.ServiceName);
            var installService = !serviceInstalled && autoElevate;
            var uninstallService = serviceInstalled && !autoElevate;
            if (installService)
            {
                Logger.Log("Auto-Elevation-Dienst wird installiert");
                ServiceInstallHelper.Install();
                // Access rights are set only right after a fresh install, not when the service
                // already existed.
                ServiceAccessRightsHelper.SetAccessRights(VerctlConnector.ServiceName);
            }
            else if (uninstallService)
            {
                Logger.Log("Auto-Elevation-Dienst wird deinstalliert");
                ServiceInstallHelper.Uninstall();
            }

            if (!_cli.HasFlag("keep-logs"))
            {
                string[] installLogNames = { "quanedex-verctl.InstallLog", "InstallUtil.InstallLog"};
                var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                foreach (var installLogName in installLogNames)
                {
                    var installLogPath = Path.Combine(path, installLogName);
                    if (File.Exists(installLogPath))
                    {
                        try
                        {
                            // The path is validated before deletion. Any failure here is only
                            // logged, and the loop moves on to the next log name.
                            SafeAccess.ValidatePath(installLogPath, false);
                            File.Delete(installLogPath);
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, "Konnte " + installLogPath + " nicht löschen");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Post-install setup: the targets configuration is created first, and if that fails the
        /// method stops with exit code -1 before touching the service. A failure while installing
        /// the service is only logged, while an exception from the cleanup-utility install reaches
        /// RunUser.
        /// </summary>
        private Task RunAfterInstall()
        {
            try
            {
                _info.CreateEmptyTargetConfiguration();
            }
            catch (Exception exception)
            {
                Logger.Log(exception, "Fehler beim Initialisieren der Targets-Datei");
                // This marker line goes to stdout, unlike RunUser errors, which go to stderr.
                Console.WriteLine("##dlverctl_update_error  Die Programmverwaltung konnte nicht initialisiert werden, bitte versuchen Sie den Vorgang erneut.");
                Environment.ExitCode = -1;
                return Task.FromResult(0);
            }

            var platform = PlatformDependent.Get();

            try
            {
                if (platform.IsWindows)
                {
                    SetAutoElevateWindows(true);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(exception, "Fehler beim Installieren des Dienstes");
            }

            if (platform.IsWindows)
            {
                WindowsDataCleanupUtility.Install(_info);
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Pre-uninstall teardown runs in this order: remove the targets configuration (errors only
        /// logged), remove the service, then remove the cleanup utility. Exceptions from the last
        /// two steps are not caught here and reach RunUser.
        /// </summary>
        private Task RunBeforeUninstall()
        {
            try
            {
                _info.RemoveTargetConfiguration();
            }
            catch (Exception exception)
            {
                Logger.Log(exception, "Fehler beim Entfernen der Targets-Datei");
            }

            var platform = PlatformDependent.Get();

            if (platform.IsWindows)
            {
                SetAutoElevateWindows(false);
            }

            if (platform.IsWindows)
            {
                WindowsDataCleanupUtility.Uninstall();
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns true at once for -y. With redirected input it returns the default without
        /// reading. Otherwise Enter gives the default, 'j' or 'J' gives true, 'n' or 'N' gives
        /// false, and any other key, such as 'x', prints a newline and asks again.
        /// </summary>
        private bool Ask(string question, bool defaultValue)
        {
            if (_cli.HasFlag("y"))
            {
                return true;
            }

            while (true)
            {
                Console.Write(question);
                Console.Write(defaultValue ? " [J/n] " : " [j/N] ");

                // The prompt is flushed before a key is read, so it appears even when the output
                // is buffered.
                Console.Out.Flush();

                if (Console.IsInputRedirected)
                {
                    Console.WriteLine();
                    Console.WriteLine($"Die derzeitige Konsole ist nicht interaktiv. Verwende Standardantwort: {(defaultValue ? "J" : "N")}");
                    if (!defaultValue)
                    {
                        Console.WriteLine("Tipp: Verwenden Sie den -y Parameter in nicht-interaktiven Konsolen.");
                    }
                    return defaultValue;
                }

                var key = Console.ReadKey();

                // Enter returns without printing the newline that other keys get.
                if (key.Key == ConsoleKey.Enter)
                {
                    return defaultValue;
                }

                Console.WriteLine();

                var lower = char.ToLowerInvariant(key.KeyChar);

                if (lower == 'j')
                {
                    return true;
                }

                if (lower == 'n')
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns --archive into a feed URL: the file must exist, its full path becomes a file URI,
        /// and the scheme is replaced with "dar" while the path is kept. Returns null when the
        /// option is absent, so callers keep their normal feeds.
        /// </summary>
        private string? GetOverrideFeedUrl()
        {
            var archivArg = _cli.GetOptionalValue("archive");
            if (archivArg != null)
            {
                if (!File.Exists(archivArg))
                {
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Archiv existiert nicht");
                }
                var builder = new UriBuilder(new Uri(Path.GetFullPath(archivArg))) { Scheme = "dar" };
                return builder.Uri.ToString();
            }

            return null;
        }

        /// <summary>
        /// A superuser, or a call that needs no elevation, gets an in-process direct connector.
        /// Otherwise an elevated connector is requested, and auto-elevation is allowed only when
        /// the caller supports it and --no-auto-elevate is absent. For example, update by a
        /// non-admin may auto-elevate, while install never does.
        /// </summary>
        private async Task<VerctlConnector> CreateConnectorAsync(bool requiresElevation, bool supportsAutoElevation)
        {
            if (requiresElevation && !_info.IsSuperUser)
            {
                Logger.Log("Fordere Administratorrechte an");
                var noAutoElevate =  _cli.HasFlag("no-auto-elevate");
                return await VerctlConnector.ElevateAsync(RequestOriginType.Manual, _info.DataDirectory, supportsAutoElevation && !noAutoElevate, true);
            }

            return new VerctlConnectorDirect(_info);
        }

        private async Task<ResultFlags?> AwaitIpcTask(IpcTask task)
        {
            if (_statusOutput != null)
            {
                // The listener is attached before the await so that status changes during the run
                // are relayed; changes that leave Status null are skipped.
                task.PropertyChanged += (sender, args) =>
                {
                    if (task.Status != null)
                    {
                        _statusOutput?.Report(task.Status);
                    }
                };
            }
            await task.AsTask();
            // ResultFlags can be null; RunInstall treats null as "changes were made".
            return task.ResultFlags;
        }

        /// <summary>
        /// Prints one line for each target that has an update, naming its last listed version.
        /// Fetch errors are printed only with --errors. It uses its own output, so --no-progress
        /// does not silence it, and it ends with the legal-agreement notice.
        /// </summary>
        private void PrintUpdateInfo(CheckForUpdatesResponseType updates)
        {
            var statusOutput = new ConsoleStatusOutput();
            foreach (var responseTargetType in updates.Target)
            {
                var last = responseTargetType.Updates?.LastOrDefault();
                if (last != null)
                {
                    statusOutput.Report(new TaskStatus(TaskStatusOperation.None, responseTargetType.TargetPath, null, null, null, null, $"Neue Version {last.Version} [{responseTargetType.Application}]"));
                }
            }

            if (_cli.HasFlag("errors"))
            {
                foreach (var error in updates.Error)
                {
                    statusOutput.Report(new TaskStatus(TaskStatusOperation.None, error.TargetPath, null, null, null, null, $"Fehler {error.Code} beim Abruf: {error.Message}"));
                }
            }

            CheckAndPrintRequiredLegalAgreements(updates);
        }

        /// <summary>
        /// Returns true when --agree is given or nothing has to be accepted. Otherwise it prints
        /// each required document's description and local path and returns false.
        /// </summary>
        private bool CheckAndPrintRequiredLegalAgreements(CheckForUpdatesResponseType updates)
        {
            if (!_cli.HasFlag("agree") && updates.RequiredLegalAgreements != null && updates.RequiredLegalAgreements.Count > 0)
            {
                Console.WriteLine("*** Sie müssen folgende Dokumente akzeptieren, um Software zu installieren:");
                foreach (var x in updates.RequiredLegalAgreements)
                {
                    Console.WriteLine("  - " + x.Description + ":");
                    Console.WriteLine("    " + x.LocalPath);
                }

                Console.WriteLine("Benutzen Sie hierzu das Argument \"--agree\".");

                return false;
            }

            return true;
        }
    }
}
