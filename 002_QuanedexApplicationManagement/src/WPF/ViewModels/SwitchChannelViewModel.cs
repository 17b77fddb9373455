/*
 * Lets the user pick a release channel for one application and requests the switch through an
 * elevated IPC connector. The switch runs on a thread-pool task; a fault shows an error view,
 * while success either returns to the loading view or shows a confirmation message, depending on
 * the backToLoading flag, which also decides whether cancelling returns to loading or shuts down
 * the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class SwitchChannelViewModel : INotifyPropertyChanged
    {
        private readonly string _application;
        private readonly bool _backToLoading;

        private bool _working;
        private ChannelModel? _selectedChannel;

        public SwitchChannelViewModel(string application, IReadOnlyCollection<ChannelModel> channels, ChannelModel? selectedChannel, bool backToLoading)
        {
            Channels = channels;
            // Assigned through the property before any handler can subscribe, so no change
            // notification is observed.
            SelectedChannel = selectedChannel;
            _application = application;
            _backToLoading = backToLoading;
            SwitchChannelCommand = new Command(SwitchChannel);
            CancelCommand = new Command(Cancel);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ICommand SwitchChannelCommand { get; }
        public ICommand CancelCommand { get; }

        public bool Working
        {
            get => _working;
            private set
            {
                if (value == _working)
                {
                    return;
                }
                _working = value;
                OnPropertyChanged();
            }
        }

        public IReadOnlyCollection<ChannelModel> Channels { get; }

        public ChannelModel? SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                if (Equals(value, _selectedChannel))
                {
                    return;
                }
                _selectedChannel = value;
                OnPropertyChanged();
            }
        }

        private void SwitchChannel()
        {
            // With nothing selected the command does nothing and Working stays unchanged.
            if (SelectedChannel == null)
            {
                return;
            }

            Working = true;

            // Only a faulted task continues here; t.Exception is the AggregateException wrapping
            // what SwitchChannelAsync threw.
            System.Threading.Tasks.Task
                .Run(SwitchChannelAsync)
                .ContinueWith(t =>
                {
                    ViewManager.Show(new ErrorViewModel(t.Exception!));
                }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        private async System.Threading.Tasks.Task SwitchChannelAsync()
        {
            // Without invocation info the task ends quietly, with no view change.
            if (App.InvocationInfo == null)
            {
                return;
            }

            var connector = await App.InvocationInfo.GetElevatedConnectorAsync(false);

            // SelectedChannel is read when the request is built, after the connector has been
            // obtained.
            var request = new SwitchChannelRequestType(_application, SelectedChannel!.Name);
            await connector.GetInterface().RequestAsync(request);

            if (_backToLoading)
            {
                BackToLoading();
            }
            else
            {
                // The error view is reused to display the success message, with no exception
                // attached.
                ViewManager.Show(new ErrorViewModel("Der Kanal wurde erfolgreich gewechselt.", null));
            }
        }

        private void BackToLoading()
        {
            ViewManager.Show(new LoadingViewModel());
        }

        private void Cancel()
        {
            // Matches the success path: with backToLoading set, cancelling returns to a fresh
            // loading view instead of closing the app.
            if (_backToLoading)
            {
                BackToLoading();
            }
            else
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
