/*
 * Provides the shared base for engines that change an application's files under a root directory.
 * It runs external tools found under that root and reads marker lines from their output, and it
 * moves files aside to hidden temp names instead of deleting them outright. The constructor builds
 * one temp suffix and one LockFile per instance: every MoveToTemp call on the same engine reuses
 * that suffix, and the LockFile lives until Dispose. Tool output can set
 * ResultFlags.RebootRequired, report status through a progress sink, or turn a run into a failure.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Update
{
    public abstract class BaseEngine : IDisposable
    {
        /// <summary>
        /// Name of the lock file placed directly in the root directory; InstallationTargetPathCheck
        /// accepts it as a leftover when deciding whether a target folder counts as empty.
        /// </summary>
        public const string LockFileName = ".dalnevik_tmplock";
        /// <summary>
        /// Common part of every temp suffix; the full suffix is a dot, this text and the characters
        /// returned by UniqueId.GetChars.
        /// </summary>
        public const string TmpSuffixStart = "dalnevik_tmp";
        private readonly string _tmpSuffix;
        private readonly LockFile _lockFile;

        /// <summary>
        /// Filled in while tools run; a '##dlverctl_require_reboot' output line sets RebootRequired
        /// to true.
        /// </summary>
        public ResultFlags ResultFlags { get; } = new ResultFlags();

        protected BaseEngine(string rootPath, RequestFlags flags)
        {
            RootPath = rootPath;
            Flags    = flags;

            // Built once per engine, so all files moved aside by one engine share the same suffix.
            _tmpSuffix = "." + TmpSuffixStart + UniqueId.GetChars(6);
            _lockFile  = new LockFile(Path.Combine(rootPath, LockFileName));
        }

        public string RootPath { get; }
        public RequestFlags Flags { get; }

        /// <summary>
        /// Runs a tool given relative to RootPath and completes once the process has exited. It
        /// throws when the tool printed an update error line, even with failSilently. A missing
        /// tool or a non-zero exit code throws only when failSilently is false. Cancelling ct
        /// faults the await with a cancellation exception, and the finally block then kills the
        /// process.
        /// </summary>
        protected async Task ExecuteCommandAsync(string path, string? arguments, bool failSilently, IProgress<string>? progress, CancellationToken ct = default)
        {
            // With command execution disabled the call returns normally without starting anything,
            // so the caller sees the same outcome as a tool that ran cleanly.
            if (Flags.DisableCommandExecution)
            {
                Logger.Log($"Ausführung von Tool {path} unterbunden");
                return;
            }

            string toolName = Path.GetFileName(path);
            string? updateError = null;

            // Path.Combine returns path unchanged if it is rooted, so an absolute path is used as
            // given instead of under RootPath.
            string fullPath = Path.Combine(RootPath, path);

            if (!File.Exists(fullPath))
            {
                if (failSilently)
                    return;

                throw new ApplicationManagementException(ErrorCode.ExternalCommandFailed, $"Command target {path} not found");
            }

            Logger.Log($"Ausführung von Tool {fullPath} {arguments}");

            // Standard output is redirected and read as UTF-8 so the marker lines below can be
            // parsed; standard error is not redirected.
            var startInfo = new ProcessStartInfo(fullPath, arguments ?? string.Empty)
            {
                CreateNoWindow         = true,
                ErrorDialog            = false,
                UseShellExecute        = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            // Hook for subclasses to extend the tool's environment before it starts.
            SetupCommandEnvironment(startInfo.EnvironmentVariables);

            using (var process = new Process())
            {
                process.StartInfo             = startInfo;
                process.EnableRaisingEvents   = true;

                // Completed by the Exited event or cancelled through ct; its int result is not
                // used.
                var tcs = new TaskCompletionSource<int>();
                using (ct.Register(() => tcs.TrySetCanceled()))
                {
                    process.OutputDataReceived += (sender, args) =>
                    {
                        // A null Data marks the end of the output stream.
                        if (args?.Data == null)
                            return;

                        try
                        {
                            string line = args.Data.Trim();
                            Logger.Log($"Tool-Ausgabe [{toolName}]: {line}");
                            // If several error lines arrive, the last one is kept; a line that
                            // fails to decode still records an error, using the fixed fallback
                            // text.
                            if (line.StartsWith("##dlverctl_update_error "))
                            {
                                string? text = Utf8SafeEncoding.Decode(line.Substring("##dlverctl_update_error ".Length));
                                updateError = text ?? "Die Fehlermeldung konnte nicht konvertiert werden.";
                            }
                            else if (line.StartsWith("##dlverctl_set_status "))
                            {
                                string? status = Utf8SafeEncoding.Decode(line.Substring("##dlverctl_set_status ".Length));

                                // Status lines that fail to decode are dropped without a report.
                                if (status != null)
                                    progress?.Report(status);
                            }
                            else if (line.StartsWith("##dlverctl_require_reboot"))
                            {
                                ResultFlags.RebootRequired = true;
                            }
                        }
                        catch (Exception exc)
                        {
                            // Exceptions are only logged here, because this handler runs on a
                            // stream-reading callback where a throw would not reach the awaiting
                            // caller.
                            Logger.Log(exc, "Ausnahme in OutputDataReceived");
                        }
                    };

                    // This event fires only because EnableRaisingEvents was set above.
                    process.Exited += (sender, args) => tcs.TrySetResult(0);

                    try
                    {
                        process.Start();
                        process.BeginOutputReadLine();

                        await tcs.Task.ConfigureAwait(continueOnCapturedContext: false);

                        Logger.Log($"Tool beendet mit Exit-Code {process.ExitCode}");
                        // The parameterless WaitForExit also waits until redirected output has
                        // been fully read, so updateError and ResultFlags are final before they
                        // are checked.
                        process.WaitForExit();

                        // An error reported by the tool takes precedence over the exit code.
                        if (updateError != null)
                        {
                            throw new ApplicationManagementException(ErrorCode.CustomMessage, updateError);
                        }

                        if (!failSilently && process.ExitCode != 0)
                        {
                            throw new ApplicationManagementException(ErrorCode.ExternalCommandFailed,
                                $"Command {path} returned with exit code {process.ExitCode}");
                        }
                    }
                    finally
                    {
                        // cleanup in any case to prevent the "data received" handler
                        // from being called after our lambda was destroyed
                        try { process.CancelOutputRead(); }
                        catch { }

                        // if an exception occured, we might still have process pending
                        try
                        {
                            if (!process.HasExited)
                                process.Kill();
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Adds FENBEFEN_ROOTPATH with the root directory. StringDictionary.Add throws if the key
        /// already exists, so an override that calls this must not add the same key again.
        /// </summary>
        protected virtual void SetupCommandEnvironment(StringDictionary env)
        {
            env.Add("FENBEFEN_ROOTPATH", RootPath);
        }

        /// <summary>
        /// Renames path to a hidden sibling so it can later be restored or deleted, and returns the
        /// new path. For example, C:\app\lib\x.dll becomes C:\app\lib\.x.dll followed by
        /// _tmpSuffix. Any failure, including a path with no parent directory or a target name that
        /// already exists, is rethrown as FileMoveFailed.
        /// </summary>
        protected string MoveToTemp(string path)
        {
            try
            {
                string? dirName = Path.GetDirectoryName(path);
                if (dirName == null)
                    throw new Exception("Kann kein übergeordnetes Verzeichnis ermitteln");

                string tempPath = Path.Combine(dirName, "." + Path.GetFileName(path) + _tmpSuffix);
                Logger.Log($"Verschieben von {path} nach {tempPath}");
                File.Move(path, tempPath);

                return tempPath;
            }
            catch (Exception exc)
            {
                throw new ApplicationManagementException(ErrorCode.FileMoveFailed, "Konnte " + Path.GetFileName(path) + " nicht verschieben", exc);
            }
        }

        /// <summary>
        /// Releases the LockFile created in the constructor; an override should still call this.
        /// </summary>
        public virtual void Dispose()
        {
            _lockFile.Dispose();
        }
    }
}
