/*
 * Edits the HTTP proxy settings of the provider that HttpProxyConfiguration.CreateProvider
 * returns. The constructor copies the current configuration into bindable properties, except the
 * password. If the provider cannot save, it disables Save and fills Info. Save checks the input in
 * SaveCore and stores either an empty configuration or a filled one. After a successful save, and
 * also on Cancel, it calls Restart on App.InvocationInfo. Exceptions raised while saving are shown
 * in an error box, and the screen stays open.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Quanedex.Net;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class ProxySettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One provider instance is used both for loading in the constructor and for saving in
        /// SaveCore.
        /// </summary>
        private readonly IHttpProxyConfigurationProvider _proxyProvider;

        private bool _useProxy;
        private bool _useHttps;
        private string _host;
        private string _port;
        private string _userName;
        private string _password;

        public ProxySettingsViewModel()
        {
            _proxyProvider = HttpProxyConfiguration.CreateProvider();

            var configuration = _proxyProvider.GetProxyConfiguration();

            // Without a configured proxy the fields keep their defaults: UseProxy is false and the
            // strings are null.
            if (configuration.IsProxyConfigured)
            {
                UseProxy = true;
                // Port is held as text so the field can hold any input, and SaveCore parses it
                // again.
                Port = configuration.Port.ToString();
                UseHttps = configuration.UseHttps;
                Host = configuration.Host;
                // The password is never loaded. Because SaveCore rejects a user name without a
                // password, saving with a stored user name requires typing the password again.
                UserName = configuration.Username;
            }

            if (!_proxyProvider.CanSave)
                Info =
                    "Das aktuelle System unterstützt das Ändern der Proxy-Einstellungen nicht. Bitte konsultieren Sie das Handbuch für weitere Informationen.";

            // Info, which is set above, explains why Save is disabled in this case.
            SaveCommand = new Command(Save) {Enabled = _proxyProvider.CanSave};
            CancelCommand = new Command(GoBackToLoadingScreen);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Info is null when the provider can save. It is set only in the constructor, so it raises
        /// no change notification.
        /// </summary>
        public string Info { get; }

        public bool UseProxy
        {
            get => _useProxy;
            set
            {
                if (value == _useProxy)
                    return;
                _useProxy = value;
                OnPropertyChanged();
            }
        }

        public bool UseHttps
        {
            get => _useHttps;
            set
            {
                if (value == _useHttps)
                    return;
                _useHttps = value;
                OnPropertyChanged();
            }
        }

        public string Host
        {
            get => _host;
            set
            {
                if (value == _host)
                    return;
                _host = value;
                OnPropertyChanged();
            }
        }

        public string Port
        {
            get => _port;
            set
            {
                if (value == _port)
                    return;
                _port = value;
                OnPropertyChanged();
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                if (value == _userName)
                    return;
                _userName = value;
                OnPropertyChanged();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (value == _password)
                    return;
                _password = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// If InvocationInfo is null, nothing happens and the view stays as it is.
        /// </summary>
        private void GoBackToLoadingScreen() => App.InvocationInfo?.Restart();

        private void Save()
        {
            try
            {
                // Validation failures return false after their own warning, so the restart happens
                // only after a save that passed validation.
                if (SaveCore())
                    GoBackToLoadingScreen();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Speichern der Einstellungen ist ein Fehler aufgetreten:\n\n" + ex.Message,
                    "Programmverwaltung", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool SaveCore()
        {
            // Turning the proxy off saves a default configuration and ignores any values still
            // entered in the fields.
            if (!UseProxy)
                _proxyProvider.SaveProxyConfiguration(new HttpProxyConfiguration());
            else
            {
                // The checks run in order, and the first one that fails shows a warning and stops.
                // Host is only checked for being empty, not for its format.
                if (string.IsNullOrEmpty(Host))
                {
                    MessageBox.Show("Bitte geben Sie eine URL ein.", "Programmverwaltung", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }

                int port;

                if (string.IsNullOrEmpty(Port))
                {
                    MessageBox.Show("Bitte geben Sie einen gültigen Port ein.", "Programmverwaltung", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
                // The accepted range is 1 to 65535. For example, "8080" passes, while "0", "65536"
                // and "abc" are rejected with the same message as an empty port.
                if (!int.TryParse(Port, out port) || port <= 0 || port > ushort.MaxValue)
                {
                    MessageBox.Show("Bitte geben Sie einen gültigen Port ein.", "Programmverwaltung", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }


                // A password without a user name is allowed, but a user name without a password is
                // not.
                if (!string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password))
                {
                    MessageBox.Show("Wenn Sie einen Benutzernamen angeben, muss auch ein Passwort angegeben werden.",
                        "Programmverwaltung", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // The parsed integer port is stored, not the entered text.
                _proxyProvider.SaveProxyConfiguration(new HttpProxyConfiguration
                    {Host = Host, Port = port, UseHttps = UseHttps, Username = UserName, Password = Password});
            }

            return true;
        }
    }
}
