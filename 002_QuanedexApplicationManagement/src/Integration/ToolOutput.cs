/*
 * Writes marker lines to standard output that the update management program reads to set its
 * status text, require a reboot after the update, or report an error and abort. Free text is
 * passed through Utf8SafeEncoding before being appended.
 */
using System;

namespace Quanedex.ApplicationManagement.Integration
{
    public static class ToolOutput
    {
        /// <summary>
        /// Setzt den Ausgabetext im Programm Update verwalten.
        /// </summary>
        public static void SetStatus(string status)
        {
            Console.WriteLine($"##dlverctl_set_status {Utf8SafeEncoding.Encode(status)}");
        }

        /// <summary>
        /// Meldet dem Programm Update verwalten, dass der Updateprozess nach dem Update einen Neustart erfordert.
        /// </summary>
        public static void RequireReboot()
        {
            // The marker alone is the whole message.
            Console.WriteLine("##dlverctl_require_reboot");
        }

        /// <summary>
        /// Meldet einen Fehler im Programm Update verwalten und bricht den Updateprozess ab.
        /// </summary>
        public static void CancelWithError(string error)
        {
            Console.WriteLine($"##dlverctl_update_error {Utf8SafeEncoding.Encode(error)}");
        }
    }
}
