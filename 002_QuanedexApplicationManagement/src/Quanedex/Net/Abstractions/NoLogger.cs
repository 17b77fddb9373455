/*
 * A logger that discards every message and exception; its single shared instance is the fallback
 * when no logger is given.
 */
using System;

namespace Quanedex.Net.Abstractions
{
	class NoLogger : ILogger
	{
		// ReSharper disable once MemberHidesStaticFromOuterClass
		public static readonly NoLogger Instance = new NoLogger();

		/// <summary>
		/// The constructor is private, so Instance is the only object.
		/// </summary>
		private NoLogger() { }

		public void LogDebug(Exception exception, string message)
		{
		}

		public void LogInfo(Exception exception, string message)
		{
		}

		public void LogError(Exception exception, string message)
		{
		}

		public void LogWarn(Exception exception, string message)
		{
		}
	}
}
