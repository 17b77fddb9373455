/*
 * The worker's side of the pipe: connects to the pipe a client opened, reads its requests and
 * answers each through the given interface. Every request runs in its own task with its own
 * cancellation, so the reader stays free for Cancel requests. A task request sends its status
 * changes and then one Completed status with its result flags or its error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Ipc
{
    public class IpcServer : IDisposable
    {
        private const int ConnectTimeoutMilliseconds = 30000;

        private readonly IIpcInterface _interface;
        private readonly NamedPipeClientStream _pipe;
        private readonly Dictionary<string, CancellationTokenSource> _openRequests = new Dictionary<string, CancellationTokenSource>();
        private readonly List<Task> _handlers = new List<Task>();

        public IpcServer(IIpcInterface iface, string connectionName)
        {
            _interface = iface;
            _pipe = new NamedPipeClientStream(".", connectionName, PipeDirection.InOut, PipeOptions.Asynchronous);
        }

        public bool HasOpenRequests
        {
            get
            {
                lock (_openRequests)
                {
                    return _openRequests.Count > 0;
                }
            }
        }

        /// <summary>
        /// Connects and serves requests until the client closes the connection.
        /// </summary>
        public void Run()
        {
            _pipe.Connect(ConnectTimeoutMilliseconds);
            Logger.Log("Verbindung zum Client hergestellt");

            while (IpcMessages.ReadRequest(_pipe) is { } message)
            {
                RequestType request;
                try
                {
                    request = Mappings.Map(message);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Ungültige Anfrage " + message.id);
                    Send(message.id, ApplicationManagementException.Create(ex).ToError());
                    continue;
                }

                if (request.Request is CancelRequestType)
                {
                    Logger.Log("Abbruch der Anfrage " + request.Id);
                    lock (_openRequests)
                    {
                        if (_openRequests.TryGetValue(request.Id, out var openRequest))
                        {
                            openRequest.Cancel();
                        }
                    }

                    continue;
                }

                var cts = new CancellationTokenSource();
                lock (_openRequests)
                {
                    _openRequests[request.Id] = cts;
                    _handlers.RemoveAll(x => x.IsCompleted);
                    _handlers.Add(Task.Run(() => HandleAsync(request, cts)));
                }
            }

            Logger.Log("Verbindung vom Client beendet");
        }

        /// <summary>
        /// Cancels every open request and waits until each has ended.
        /// </summary>
        public async Task CancelAllAsync()
        {
            Task[] handlers;
            lock (_openRequests)
            {
                foreach (var cts in _openRequests.Values)
                {
                    cts.Cancel();
                }

                handlers = _handlers.ToArray();
            }

            await Task.WhenAll(handlers);
        }

        public void Dispose()
        {
            _pipe.Dispose();
        }

        private async Task HandleAsync(RequestType request, CancellationTokenSource cts)
        {
            var ct = cts.Token;
            try
            {
                IResponse response = request.Request switch
                {
                    CheckForUpdatesRequestType r => await _interface.RequestAsync(r, ct),
                    ListApplicationsRequestType r => await _interface.RequestAsync(r, ct),
                    ListChannelsRequestType r => await _interface.RequestAsync(r, ct),
                    SwitchChannelRequestType r => await _interface.RequestAsync(r, ct),
                    AcceptLegalAgreementRequestType r => await _interface.RequestAsync(r, ct),
                    UpdateRequestType r => await RunTaskAsync(request.Id, _interface.RequestAsync(r, ct)),
                    InstallRequestType r => await RunTaskAsync(request.Id, _interface.RequestAsync(r, ct)),
                    RepairRequestType r => await RunTaskAsync(request.Id, _interface.RequestAsync(r, ct)),
                    UninstallRequestType r => await RunTaskAsync(request.Id, _interface.RequestAsync(r, ct)),
                    _ => throw new InvalidInputException("Ungültige Anfrage"),
                };
                Send(request.Id, response);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Fehler bei der Bearbeitung der Anfrage " + request.Id);
                Send(request.Id, ApplicationManagementException.Create(ex).ToError());
            }
            finally
            {
                lock (_openRequests)
                {
                    _openRequests.Remove(request.Id);
                }

                cts.Dispose();
            }
        }

        /// <summary>
        /// Sends each status of the task and returns its Completed status.
        /// </summary>
        private async Task<IResponse> RunTaskAsync(string id, IpcTask task)
        {
            void SendStatus(object? sender, PropertyChangedEventArgs e)
            {
                var status = task.Status;
                if (status != null)
                {
                    Send(id, new TaskStatusResponseType
                    {
                        TargetPath = status.TargetPath,
                        Operation = status.Operation == TaskStatusOperation.None ? null : status.Operation,
                        Progress = status.Progress,
                        DownloadTotalBytes = status.DownloadTotalBytes,
                        DownloadCompletedBytes = status.DownloadCompletedBytes,
                        DownloadBytesPerSecond = status.DownloadBytesPerSecond,
                        Description = status.Description,
                    });
                }
            }

            task.PropertyChanged += SendStatus;
            try
            {
                // A status reported before subscribing is sent once now.
                SendStatus(task, new PropertyChangedEventArgs(nameof(IpcTask.Status)));
                await task.AsTask();
                return new TaskStatusResponseType { Completed = true, SetFlags = task.ResultFlags?.ToFlags().ToList() };
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Fehler bei der Aufgabe " + id);
                return new TaskStatusResponseType { Completed = true, Error = ApplicationManagementException.Create(ex).ToError() };
            }
            finally
            {
                task.PropertyChanged -= SendStatus;
            }
        }

        private void Send(string id, IResponse response)
        {
            try
            {
                var message = Mappings.Map(new ResponseType(id, response));
                lock (_pipe)
                {
                    IpcMessages.Write(_pipe, message);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Antwort auf Anfrage " + id + " konnte nicht gesendet werden");
            }
        }
    }
}
