/*
 * Wraps a required legal agreement for acceptance. Opening the document is not done here:
 * OpenCommand raises OpenRequested with the wrapped agreement, and whoever subscribes shows it.
 * HasAgreed raises PropertyChanged only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// A document the user has to accept, with whether he did and a command to open it.
    /// </summary>
    public class LegalAgreementModel : INotifyPropertyChanged
    {
        private readonly RequiredLegalAgreementType _agreement;
        private bool _hasAgreed;

        public LegalAgreementModel(RequiredLegalAgreementType agreement)
        {
            _agreement = agreement;
            // The command passes the wrapped agreement as event data. Without a subscriber,
            // executing it does nothing.
            OpenCommand = new Command(() => OpenRequested?.Invoke(this, _agreement));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public event EventHandler<RequiredLegalAgreementType>? OpenRequested;

        public string Description => _agreement.Description;

        public ICommand OpenCommand { get; }

        public bool HasAgreed
        {
            get => _hasAgreed;
            set
            {
                if (value == _hasAgreed)
                {
                    return;
                }

                _hasAgreed = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
