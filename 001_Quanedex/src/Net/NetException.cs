/*
 * Base network exception with a message and an optional inner exception.
 */
using System;

namespace Quanedex.Net
{
	public class NetException : Exception
	{
		public NetException(string message, Exception? innerException = null) : base(message, innerException)
		{
		}
	}
}
