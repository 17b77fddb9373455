/*
 * Routes log text to a replaceable handler, which discards everything until LogHandler is
 * assigned.
 */
using System;
using System.Linq;
using System.Text;

namespace Quanedex.ApplicationManagement
{
    public static class Logger
    {
        public delegate void LogFunc(string message);
        
        public static LogFunc LogHandler = NoLog;

        public static string CurrentLogPath;

        public static void Log(string message)
        {
            // Prefixes the local time in the current culture's long time format.
            LogHandler($"[{DateTime.Now:T}] {message}");
        }

        public static void Log(Exception e, string message)
        {
            // After aggregates are unwrapped, each exception in the InnerException chain adds its
            // type, message and stack trace on new lines.
            e = e.UnwrapAggregateException();

            StringBuilder sb = new StringBuilder(message);
            while (e != null)
            {
                sb.AppendLine().Append(e.GetType().Name).Append(": ").AppendLine(e.Message).Append(e.StackTrace);
                e = e.InnerException;
            }
            Log(sb.ToString());
        }

        private static void NoLog(string message)
        {
        }
    }
}
