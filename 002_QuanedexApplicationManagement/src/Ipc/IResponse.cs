namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// A response of the verctl worker.
    /// </summary>
    public interface IResponse
    {
    }
}
