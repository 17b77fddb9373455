/*
 * Outcome of a failed tool launch: the user-facing message, and whether it only asks the user to
 * wait.
 */
namespace Quanedex.ApplicationManagement.Integration
{
    public readonly struct EmbeddedUpdateError
    {
        public EmbeddedUpdateError(string message, bool isInformative)
        {
            Message = message;
            IsInformative = isInformative;
        }

        public string Message { get; }
        public bool IsInformative { get; }
    }
}
