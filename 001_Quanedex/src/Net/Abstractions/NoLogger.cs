/*
 * Provides an ILogger whose four methods discard every message and exception.
 */
using System;

namespace Quanedex.Net.Abstractions
{
	internal class NoLogger : ILogger
	{
		/// <summary>
		/// This is the shared instance; the private constructor keeps others from being created.
		/// </summary>
		public static readonly NoLogger Instance = new NoLogger();

		private NoLogger()
		{
		}
		
		public void LogDebug(Exception? exception, string message)
		{
		}

		public void LogInfo(Exception? exception, string message)
		{
		}

		public void LogError(Exception? exception, string message)
		{
		}

		public void LogWarn(Exception? exception, string message)
		{
		}
	}
}
