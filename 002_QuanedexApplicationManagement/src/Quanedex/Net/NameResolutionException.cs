namespace Quanedex.Net
{
	/// <summary>
	/// Wird geworfen, wenn ein Hostnamen nicht aufgelöst werden kann.
	/// </summary>
	public class NameResolutionException : NetException
	{
		internal NameResolutionException(string host, string message)
			: base(message)
		{
			Host = host;
		}

		/// <summary>
		/// Der Hostname, welcher nicht aufgelöst werden konnte.
		/// </summary>
		public string Host { get; }

		internal static NameResolutionException CannotResolve(string host)
		{
			return new NameResolutionException(host, "Der Domain-Name \"" + host + "\" konnte nicht aufgelöst werden. Bitte überprüfen Sie Ihre Netzwerkeinstellungen.");
		}
	}
}
