/*
 * An ICommand that runs a stored delegate and whose CanExecute is simply the Enabled flag.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Quanedex.ApplicationManagement.WPF
{
    public class Command : ICommand
    {
        private readonly Action<object?> _action;
        private bool _enabled = true;

        /// <summary>
        /// The parameterless action is wrapped, so the command parameter is ignored.
        /// </summary>
        public Command(Action action) : this(_ => action()) { }

        public Command(Action<object?> action)
        {
            _action = action;
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;

                // Raised synchronously through the dispatcher, so setting Enabled from a
                // background thread waits until WPF's handlers have re-queried CanExecute; an
                // unchanged value raises nothing.
                Application.Current.Dispatcher.Invoke(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
            }
        }

        public bool CanExecute(object? parameter)
        {
            return Enabled;
        }

        public void Execute(object? parameter)
        {
            _action(parameter);
        }

        public event EventHandler? CanExecuteChanged;
    }
}
