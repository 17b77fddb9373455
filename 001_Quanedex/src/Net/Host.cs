/*
 * Wraps a non-empty host name or IP literal as a value type and resolves it to addresses. The
 * constructor and every read of Value run the same non-empty check. A default Host, whose string
 * is null, therefore throws from Value, while ToString returns null and Equals compares the raw
 * strings ordinally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Quanedex.Net
{
	public readonly struct Host : IEquatable<Host>
	{
		private readonly string _value;

		public Host(string host)
		{
			_value = Validate(host);
		}

		public string Value => Validate(_value);

		public static implicit operator Host(string host) => new Host(host);

		public static bool operator ==(Host left, Host right) => left.Equals(right);

		public static bool operator !=(Host left, Host right) => !left.Equals(right);

		/// <summary>
		/// An IP literal is returned without any DNS lookup, while a name goes through
		/// Dns.GetHostAddresses. IPv4 always passes, IPv6 passes only when ipv4Only is false, and
		/// other address families are dropped.
		/// </summary>
		public IEnumerable<IPAddress> GetIPAddresses(bool ipv4Only = false)
		{
			var host = Value;
			if (IPAddress.TryParse(host, out var ip))
			{
				if (Matches(ip))
				{
					yield return ip;
				}
			}
			else
			{
				var addresses = Dns.GetHostAddresses(host);
				foreach (var address in addresses)
				{
					if (Matches(address))
					{
						yield return address;
					}
				}
			}
			
			bool Matches(IPAddress ip)
			{
				return ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
				       || (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && !ipv4Only);
			}
		}

		/// <summary>
		/// Takes the first matching address in resolver order. An empty result, for example a name
		/// with only IPv6 addresses when ipv4Only is true, becomes a NameResolutionException.
		/// </summary>
		public IPAddress GetIPAddress(bool ipv4Only = false)
		{
			var result = GetIPAddresses(ipv4Only).FirstOrDefault();
			if (result == null)
				throw NameResolutionException.CannotResolve(_value);
			
			return result;
		}

		/// <summary>
		/// Exactly one output is non-null: the parsed address for an IP literal, otherwise the name
		/// itself.
		/// </summary>
		public void GetIPAddressOrHostname(out IPAddress? address, out string? hostname)
		{
			var v = Value;
			if (IPAddress.TryParse(v, out address))
			{
				hostname = null;
				return;
			}

			hostname = v;
			address = null;
		}

		public byte[] AsAscii() => Encoding.ASCII.GetBytes(Value);

		public override string ToString() => _value;

		public bool Equals(Host other) => string.Equals(_value, other._value);

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is Host host && Equals(host);
		}

		/// <summary>
		/// A default Host has a null string and hashes to 0.
		/// </summary>
		public override int GetHashCode() => _value?.GetHashCode() ?? 0;

		private static string Validate(string host)
		{
			if (string.IsNullOrEmpty(host)) throw new ArgumentNullException(nameof(host), "Der Hostname war nicht gesetzt.");
			return host;
		}
	}
}
