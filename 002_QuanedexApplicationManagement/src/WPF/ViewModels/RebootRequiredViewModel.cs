/*
 * Screen that offers a reboot after installation. CanClose, from IGuardClose, asks the user to
 * confirm leaving without a reboot unless _closing is already set. Close goes through CanClose and
 * then shuts the application down. Reboot sets _closing first, so no prompt appears, then starts
 * an immediate system restart and closes.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class RebootRequiredViewModel : IGuardClose
    {
        /// <summary>
        /// Once this is true, every later CanClose call returns true without asking again.
        /// </summary>
        private bool _closing;

        public RebootRequiredViewModel()
        {
            CloseCommand = new Command(Close);
            RebootCommand = new Command(Reboot);
        }

        public ICommand CloseCommand { get; }

        public ICommand RebootCommand { get; }

        private void Reboot()
        {
            _closing = true;

            // The arguments /r /t 0 ask shutdown.exe to restart with no delay.
            Process.Start("shutdown.exe", "/r /t 0");

            Close();
        }

        private void Close()
        {
            if (!CanClose())
                return;

            _closing = true;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The default button is No, so only an explicit Yes allows closing. The caption is taken
        /// from the main window's title.
        /// </summary>
        public bool CanClose() => _closing || MessageBox.Show(
            "Die installierte bzw. aktualisierte Software funktioniert möglicherweise nicht ohne einen Neustart.\n\nSind Sie sicher, dass Sie die Installation beenden wollen, ohne einen Neustart durchzuführen?",
            Application.Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Warning,
            MessageBoxResult.No) == MessageBoxResult.Yes;
    }
}
