/*
 * Routes Logger output to a UTF-8 file in the platform's log directory for the data directory,
 * appending to "log-<yyyyMMdd>[-suffix].log" and publishing the path in Logger.CurrentLogPath.
 * After the handler is installed, runs that are not superuser delete session logs older than 30
 * days. Any setup failure is swallowed, so Logger keeps its previous handler.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.Verctl;

namespace Quanedex.ApplicationManagement
{
    public static class FileLogger
    {
        private static StreamWriter _logWriter;

        public static void Start(InvocationInfo info, string suffix)
        {
            try
            {
                string logDir = PlatformDependent.Get().GetLogDirectory(info.DataDirectory);
                Directory.CreateDirectory(logDir);

                // Append continues the current day's file, and FileShare.ReadWrite lets other
                // processes open it at the same time.
                _logWriter = new StreamWriter(
                    File.Open(Logger.CurrentLogPath = Path.Combine(logDir, $"log-{DateTime.Today:yyyyMMdd}{(suffix != null ? "-" + suffix : "")}.log"), FileMode.Append,
                        FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
                // The handler is set only after the file opens, so an open failure leaves the
                // previous handler in place.
                Logger.LogHandler = LogHandler;

                // Cleanup runs after the handler is set, so its own errors land in the new file.
                LogCleanup(logDir);
            }
            catch
            {
                // Nothing to do
            }
        }

        private static void LogCleanup(string logDir)
        {
            if (PlatformDependent.Get().GetIsSuperUser())
            {
                return;
            }

            try
            {
                // Remove old logs

                if (Directory.Exists(logDir))
                {
                    // The eight wildcard characters after "log-" are the part parsed as the date
                    // below.
                    const string sessionLogPattern = "log-????????*.log";

                    foreach (string logPath in Directory.EnumerateFiles(logDir, sessionLogPattern, SearchOption.TopDirectoryOnly))
                    {
                        try
                        {
                            // Skips the "log-" prefix and parses the next eight characters as
                            // yyyyMMdd. A file dated at midnight is deleted once more than 30 days
                            // have passed. A name that does not parse throws, is logged, and is
                            // kept.
                            if (DateTime.Now - DateTime.ParseExact(Path.GetFileName(logPath).Substring("log-".Length, "yyyyMMdd".Length), "yyyyMMdd", CultureInfo.InvariantCulture) > TimeSpan.FromDays(30))
                            {
                                SafeAccess.ValidatePath(logPath);
                                File.Delete(logPath);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, "Konnte alte Logdatei " + logPath + " nicht löschen");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e, "Konnte Log-Cleanup nicht ausführen");
            }
        }

        private static void LogHandler(string message)
        {
            if (_logWriter == null) return;

            // The lock serializes concurrent messages, and flushing each line keeps the file
            // current.
            lock (_logWriter)
            {
                _logWriter.WriteLine(message);
                _logWriter.Flush();
            }
        }
    }
}
