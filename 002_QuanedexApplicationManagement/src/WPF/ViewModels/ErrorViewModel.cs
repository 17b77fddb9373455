/*
 * Turns an exception into the two texts of the error screen: a short German message for the user
 * and a detailed report with error codes and stack traces. Both texts and the proxy flag come from
 * ApplicationManagementException.Unwrap, which yields the error entries found in the exception.
 * The first entry picks the message, and all entries feed the detail. The screen offers closing
 * the application and a proxy settings command, with a flag set when any unwrapped error is a
 * network error.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class ErrorViewModel
    {
        /// <summary>
        /// Info and Detail are computed by the chained constructor before this body runs;
        /// ShowProxyOptions checks every unwrapped error, not only the first one that chose the
        /// message.
        /// </summary>
        public ErrorViewModel(Exception exception)
            : this(GetErrorInfo(exception), GetErrorDetail(exception))
        {
            ShowProxyOptions = ApplicationManagementException.Unwrap(exception).Any(x => x.Code == ErrorCode.NetworkError);
        }

        /// <summary>
        /// Takes ready-made texts; used directly, ShowProxyOptions stays false and HasDetail is
        /// false when detail is null.
        /// </summary>
        public ErrorViewModel(string info, string detail)
        {
            Info = info;
            Detail = detail;

            // Finishing closes the whole application with the default exit code.
            FinishCommand = new Command(() => Application.Current.Shutdown());
            ProxyOptionsCommand = new Command(() => ViewManager.Show(new ProxySettingsViewModel()));
        }

        public ICommand FinishCommand { get; }
        public ICommand ProxyOptionsCommand { get; }
        public string Info { get; }
        public string Detail { get; }
        public bool ShowProxyOptions { get; }
        public bool HasDetail => Detail != null;

        private static string GetErrorInfo(Exception exception)
        {
            // Only the first unwrapped error decides the message; when there is none, for example
            // for a plain exception, the generic unknown-error text is returned.
            var error = ApplicationManagementException.Unwrap(exception).FirstOrDefault();
            if (error == null)
            {
                return "Es ist ein unbekannter Fehler aufgetreten. Bitte versuchen Sie den Vorgang erneut.";
            }

            // CancelWithUrl treats the error message as a target to open through the shell, then
            // asks the application, when one exists, to shut down with exit code 1 via the
            // dispatcher; the method still continues, and since CancelWithUrl is not in the switch
            // below, it returns the unknown-error text.
            if (error.Code == ErrorCode.CancelWithUrl)
            {
                Process.Start(new ProcessStartInfo(error.Message) { UseShellExecute = true });
                Application.Current?.Dispatcher.Invoke(() => { Application.Current.Shutdown(1); });
            }

            // Codes not listed here map to null, while CustomMessage passes the error's own text
            // through unchanged; several codes share one text.
            var message = error.Code switch
            {
                ErrorCode.CustomMessage => error.Message,
                ErrorCode.InvalidOperation => "Eine ungültige Anfrage wurde gesendet. Bitte versuchen Sie den Vorgang erneut.",
                ErrorCode.SuperUserRequired => "Für diese Aktion sind Administratorrechte erforderlich.",
                ErrorCode.IpcFailed => "Es gab ein Problem bei der Kommunikation mit dem Update-Prozess. Bitte versuchen Sie den Vorgang erneut.",
                ErrorCode.AutoElevated => "Die Aktion kann nicht ausgeführt werden.",
                ErrorCode.UpdateRequired => "Es ist eine Aktualisierung der Programmverwaltung erforderlich.",
                ErrorCode.SecurityViolation => "Es wurde ein Verstoß gegen die Sicherheitsrichtlinie festgestellt.",
                ErrorCode.VerctlNotInstalled => "Die Programmverwaltung ist nicht installiert.",
                ErrorCode.TargetNotEmpty => "Der Zielordner ist nicht leer.",
                ErrorCode.TargetNotFound => "Das Ziel wurde nicht gefunden.",
                ErrorCode.MultipleTargets => "Für das Ziel existieren mehrere Ergebnisse.",
                ErrorCode.InvalidVersionContent => "Das heruntergeladene Update ist ungültig. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.InvalidVersionInfo => "Die lokale Installation ist defekt. Bitte versuchen Sie, sie zu reparieren.",
                ErrorCode.InvalidFeed => "Das heruntergeladene Update ist ungültig. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.InvalidInput => "Die empfangenen Daten konnten nicht verarbeitet werden. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.InvalidFormat => "Die empfangenen Daten konnten nicht verarbeitet werden. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.FeedEmpty => "Es stehen momentan keine Daten zur Verfügung. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.FeedApplicationNotFound => "Die Applikation steht momentan nicht zur Verfügung. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.FeedChannelNotFound => "Der Zielkanal steht momentan nicht zur Verfügung. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.FeedVersionNotFound => "Die Zielversion steht momentan nicht zur Verfügung. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.FeedBlobNotFound => "Eine Zieldatei hat gefehlt. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.FeedUnavailable => "Der Update-Server kann momentan nicht erreicht werden. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.UnknownChannel => "Der Zielkanal ist nicht bekannt.",
                ErrorCode.LockingFailed => "Es läuft bereits eine Installation (eventuell läuft diese im Hintergrund). Bitte versuchen Sie den Vorgang nach Beendigung der Installation erneut.",
                ErrorCode.CorruptedDownload => "Die heruntergeladenen Daten sind ungültig. Bitte versuchen Sie den Vorgang erneut.",
                ErrorCode.ExternalCommandFailed => "Bei der Ausführung eines Tools ist ein Fehler aufgetreten.",
                ErrorCode.FileMoveFailed => "Ein Zugriff auf das Dateisystem ist fehlgeschlagen.",
                ErrorCode.FileDeleteFailed => "Ein Zugriff auf das Dateisystem ist fehlgeschlagen.",
                ErrorCode.RollbackFailed => "Eine fehlgeschlagene Installation konnte nicht vollständig wiederhergestellt werden. Bitte verwenden Sie die Reparaturfunktion, um sie zu reparieren.",
                ErrorCode.UnsupportedSourceVersion => "Dieser Updater ist nicht mit der installierten Programmversion kompatibel. Wenn Sie eine veraltete Programmversion aktualisieren möchten, empfehlen wir das Online-Update oder den Download des kompletten Installationspakets von der QUANEDEX-Website.",
                ErrorCode.UnsupportedFlag => "Ein Parameter konnte nicht verarbeitet werden. Eventuell ist eine Aktualisierung der Programmverwaltung nötig.",
                ErrorCode.NetworkError => "Der Update-Server kann momentan nicht erreicht werden. Bitte versuchen Sie den Vorgang später erneut.",
                ErrorCode.ApplicationDidNotExit => "Die zu aktualisierende Anwendung hat sich nicht rechtzeitig beendet. Bitte versuchen Sie es erneut.",
                ErrorCode.VerctlProcessError => "Der Update-Prozess hat sich unerwartet beendet.",
                _ => null
            };

            // A null here also covers CustomMessage whose message is null.
            if (message == null)
            {
                return "Es ist ein unbekannter Fehler aufgetreten. Bitte versuchen Sie den Vorgang erneut.";
            }

            // Known codes get a fixed lead-in line; for example LockingFailed yields the lead-in,
            // a newline, then the locking text.
            return "Es ist ein Fehler aufgetreten:\n" + message;
        }

        /// <summary>
        /// Builds the detail text from the unwrapped errors when there are any, otherwise from the
        /// exception returned by ExceptionUtils.UnwrapAggregateException.
        /// </summary>
        private static string GetErrorDetail(Exception exception)
        {
            var errors = ApplicationManagementException.Unwrap(exception).ToList();
            if (errors.Count > 0)
            {
                // One line per error; the D format writes the enum as its numeric value, so the
                // line shows the code number rather than its name.
                var builder = new StringBuilder(string.Join("\n", errors.Select(x => $"Fehler {x.Code:D}: {x.Message}")));

                // Errors without an inner exception add nothing here, so the report may contain
                // only the code lines.
                foreach (var innerException in errors.Select(x => x.InnerException).Where(x => x != null))
                {
                    // Appending two line breaks leaves a blank line before each inner exception's
                    // type, message and stack trace.
                    builder.AppendLine().AppendLine().Append(innerException.GetType().Name + ": " + innerException.Message + "\n\n" + innerException.StackTrace);
                }

                return builder.ToString();
            }

            // Reached only when nothing unwraps; the report then describes the exception returned
            // by this call rather than the one passed in.
            var e = ExceptionUtils.UnwrapAggregateException(exception);
            return e.GetType().Name + ": " + e.Message + "\n\n" + e.StackTrace;
        }
    }
}
