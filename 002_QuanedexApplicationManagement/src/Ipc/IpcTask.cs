using System.ComponentModel;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// A running task request: its latest status, raised through PropertyChanged, and its result
    /// flags, set before AsTask completes.
    /// </summary>
    public abstract class IpcTask : INotifyPropertyChanged
    {
        private TaskStatus? _status;

        public event PropertyChangedEventHandler? PropertyChanged;

        public TaskStatus? Status
        {
            get => _status;
            protected set
            {
                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public ResultFlags? ResultFlags { get; protected set; }

        /// <summary>
        /// Completes with the task, faults with an ApplicationManagementException, or is canceled.
        /// </summary>
        public abstract Task AsTask();
    }
}
