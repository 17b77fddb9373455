/*
 * Connector that serves a VerctlInterface built in-process from the invocation info, so connecting
 * completes immediately and dispose has nothing to release.
 */
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Connector;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Verctl;

namespace Quanedex.ApplicationManagement
{
    public class VerctlConnectorDirect : VerctlConnector
    {
        private readonly VerctlInterface _interface;

        public VerctlConnectorDirect(InvocationInfo info)
        {
            _interface = new VerctlInterface(info);
        }

        public override IIpcInterface GetInterface() => _interface;

        protected override Task ConnectAsync() => Task.FromResult(0);
        protected override void Dispose(bool disposing) {}
    }
}
