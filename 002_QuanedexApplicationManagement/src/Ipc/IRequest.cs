using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// A request to the verctl worker; every request carries flags.
    /// </summary>
    public interface IRequest
    {
        List<FlagType> Flags { get; }
    }
}
