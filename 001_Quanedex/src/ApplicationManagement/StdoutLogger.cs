/*
 * Sends every Logger message to standard output, one line each, replacing the current handler.
 */
using System;

namespace Quanedex.ApplicationManagement
{
    public static class StdoutLogger
    {
        public static void Start()
        {
            Logger.LogHandler = LogHandler;
        }

        private static void LogHandler(string message)
        {
            Console.WriteLine(message);
        }
    }
}
