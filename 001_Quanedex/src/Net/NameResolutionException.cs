/*
 * Carries the host name that failed to resolve together with a user-facing message; only this
 * assembly can create it.
 */
namespace Quanedex.Net
{
	public class NameResolutionException : NetException
	{
		internal NameResolutionException(string host, string message)
			: base(message)
		{
			Host = host;
		}

		public string Host { get; }

		internal static NameResolutionException CannotResolve(string host) => 
			new NameResolutionException(host, $"Der Domain-Name \"{host}\" konnte nicht aufgelöst werden. Bitte überprüfen Sie Ihre Netzwerkeinstellungen.");
	}
}
