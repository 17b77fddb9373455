using System;

namespace Quanedex.Net
{
	/// <summary>
	/// Basisklasse für alle von der Library geworfenen Netzwerk-Fehler.
	/// </summary>
	public class NetException : Exception
	{
		public NetException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}
}
