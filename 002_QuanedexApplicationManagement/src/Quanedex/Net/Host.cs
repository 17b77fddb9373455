/*
 * Wraps a non-empty host string, which is either a literal IP address or a name, and resolves it
 * to addresses. Validation runs at construction and again on every Value read, which also catches
 * a default struct whose field is null. ToString, Equals and GetHashCode read the raw field and
 * never throw. Equality is ordinal and case-sensitive. GetIPAddresses parses a literal address
 * without DNS and otherwise queries DNS, filtering both by address family.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Quanedex.Net
{
	public readonly struct Host : IEquatable<Host>
	{
		readonly string _value;

		public Host(string host)
		{
			_value = Validate(host);
		}

		public string Value => Validate(_value);

		public static implicit operator Host(string host)
		{
			return new Host(host);
		}

		public static bool operator ==(Host left, Host right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Host left, Host right)
		{
			return !left.Equals(right);
		}
		
		public IEnumerable<IPAddress> GetIPAddresses(bool ipv4Only = false)
		{
			// IPv4 is always kept, and IPv6 only when ipv4Only is false; any other family is
			// dropped.
			bool IsUsable(IPAddress ip)
			{
				return ip.AddressFamily == AddressFamily.InterNetwork ||
					(ip.AddressFamily == AddressFamily.InterNetworkV6 && !ipv4Only);
			}

			var host = Value;

			if (IPAddress.TryParse(host, out var ip))
			{
				if (IsUsable(ip))
					yield return ip;
			}
			else
			{
				foreach (var address in Dns.GetHostAddresses(host))
				{
					if (IsUsable(address))
						yield return address;
				}
			}
		}

		public IPAddress GetIPAddress(bool ipv4Only = false)
		{
			// The iterator is lazy, so parsing or the DNS lookup happens here. For example, "::1"
			// with ipv4Only set yields nothing, so a resolution error is thrown.
			var candidate = GetIPAddresses(ipv4Only).FirstOrDefault();

			if (candidate == null)
				throw NameResolutionException.CannotResolve(_value);

			return candidate;
		}

		/// <summary>
		/// Exactly one output is non-null: either a parsed address with a null hostname, or the
		/// host string with a null address.
		/// </summary>
		public void GetIPAddressOrHostname(out IPAddress address, out string hostname)
		{
			string host = Value;

			if (IPAddress.TryParse(host, out address))
			{
				hostname = null;
			}
			else
			{
				hostname = host;
				address = null;
			}
		}

		public byte[] AsAscii()
		{
			return Encoding.ASCII.GetBytes(Value);
		}
		
		public override string ToString()
		{
			return _value;
		}

		#region IEquatable implementation

		public bool Equals(Host other)
		{
			return string.Equals(_value, other._value);
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;
			return obj is Host host && Equals(host);
		}

		public override int GetHashCode()
		{
			return _value == null ? 0 : _value.GetHashCode();
		}

		#endregion

		static string Validate(string host)
		{
			if (string.IsNullOrEmpty(host))
				throw new ArgumentNullException(nameof(host), "Der Hostname war nicht gesetzt.");
			return host;
		}
	}
}
