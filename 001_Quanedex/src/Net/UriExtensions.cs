/*
 * Converts a Uri's host and port into Host and Port values.
 */
using System;

namespace Quanedex.Net
{
	public static class UriExtensions
	{
		public static Host GetHost(this Uri uri) => new Host(uri.Host);

		public static bool TryGetPort(this Uri uri, out Port port)
		{
			int portValue = uri.Port;
			// Uri.Port is -1 when there is neither an explicit port nor a known scheme default;
			// that case reports false with a default Port.
			if (portValue == -1)
			{
				port = default;
				return false;
			}

			port = new Port(portValue);
			return true;
		}

		public static Port GetPort(this Uri uri)
		{
			if (!TryGetPort(uri, out var port))
				throw new NotSupportedException($"Der Port des URI {uri} kann nicht ermittelt werden.");
			return port;
		}
	}
}
