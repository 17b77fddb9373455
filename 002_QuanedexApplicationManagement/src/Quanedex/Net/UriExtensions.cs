using System;

namespace Quanedex.Net
{
	public static class UriExtensions
	{
		/// <summary>
		/// Holt den <see cref="Host"/> eines URI.
		/// </summary>
		public static Host GetHost(this Uri uri)
		{
			return new Host(uri.Host);
		}

		/// <summary>
		/// Versucht, den <see cref="Port"/> eines URI zu holen.
		/// </summary>
		public static bool TryGetPort(this Uri uri, out Port port)
		{
			var value = uri.Port;
			if (value == -1)
			{
				port = default;
				return false;
			}

			port = new Port(value);
			return true;
		}

		/// <summary>
		/// Holt den <see cref="Port"/> eines URI.
		/// </summary>
		public static Port GetPort(this Uri uri)
		{
			if (!uri.TryGetPort(out var port))
				throw new NotSupportedException($"Der Port des URI {uri} kann nicht ermittelt werden.");
			return port;
		}
	}
}
