using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// The requests the verctl worker serves, in-process or through the pipe. Simple requests
    /// answer once; the four task requests report progress through the returned IpcTask.
    /// </summary>
    public interface IIpcInterface
    {
        Task<CheckForUpdatesResponseType> RequestAsync(CheckForUpdatesRequestType request, CancellationToken ct = default);

        Task<ListApplicationsResponseType> RequestAsync(ListApplicationsRequestType request, CancellationToken ct = default);

        Task<ListChannelsResponseType> RequestAsync(ListChannelsRequestType request, CancellationToken ct = default);

        Task<SwitchChannelResponseType> RequestAsync(SwitchChannelRequestType request, CancellationToken ct = default);

        Task<AcceptLegalAgreementResponseType> RequestAsync(AcceptLegalAgreementRequestType request, CancellationToken ct = default);

        IpcTask RequestAsync(UpdateRequestType request, CancellationToken ct = default);

        IpcTask RequestAsync(InstallRequestType request, CancellationToken ct = default);

        IpcTask RequestAsync(RepairRequestType request, CancellationToken ct = default);

        IpcTask RequestAsync(UninstallRequestType request, CancellationToken ct = default);
    }
}
