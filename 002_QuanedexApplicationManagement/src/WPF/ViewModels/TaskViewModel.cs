/*
 * Runs a subclass's RunAsync on the thread pool and shows an error view if it faults. Start
 * launches it only when no run has begun; Restart always launches a new one.
 */
using System;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public abstract class TaskViewModel : BaseViewModel
    {
        private Task? _task;

        public void Start()
        {
            if (_task == null)
            {
                Restart();
            }
        }

        public void Restart()
        {
            _task = Task
                .Run(RunAsync)
                .ContinueWith(t =>
                {
                    ViewManager.Show(new ErrorViewModel(t.Exception!));
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        protected abstract Task RunAsync();
    }
}
