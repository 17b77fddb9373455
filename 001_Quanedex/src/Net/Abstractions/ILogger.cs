using System;

namespace Quanedex.Net.Abstractions
{
	/// <summary>
	/// Protokollierung der Netzwerk-Hilfsklassen
	/// </summary>
	public interface ILogger
	{
		void LogDebug(Exception? exception, string message);

		void LogInfo(Exception? exception, string message);

		void LogError(Exception? exception, string message);

		void LogWarn(Exception? exception, string message);
	}
}
