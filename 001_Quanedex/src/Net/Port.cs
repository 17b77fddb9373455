/*
 * Holds a port number in the range 1 to 65535. It is checked on construction, on implicit
 * conversion from int, and again on each read of Value, so a default Port holding 0 throws from
 * Value. Equality, hashing, ordering and ToString use the raw field and never throw.
 */
using System;

namespace Quanedex.Net
{
	public readonly struct Port : IEquatable<Port>, IComparable<Port>, IComparable
	{
		public const int MinValue = 1;
		public const int MaxValue = 65535;

		private readonly int _value;

		public Port(int value)
		{
			_value = Validate(value);
		}

		public int Value => Validate(_value);

		public static implicit operator Port(int port) => new Port(port);

		public static bool operator ==(Port left, Port right) => left.Equals(right);

		public static bool operator !=(Port left, Port right) => !left.Equals(right);

		public static bool operator <(Port left, Port right) => left.CompareTo(right) < 0;

		public static bool operator >(Port left, Port right) => left.CompareTo(right) > 0;

		public static bool operator <=(Port left, Port right) => left.CompareTo(right) <= 0;

		public static bool operator >=(Port left, Port right) => left.CompareTo(right) >= 0;

		/// <summary>
		/// Produces the high byte first. For 8080, 8080 / 256 = 31 and 8080 % 256 = 144, giving
		/// {31, 144}.
		/// </summary>
		public byte[] AsBytes()
		{
			int port = Value;
			return new[]
			{
				(byte)(port / 256),
				(byte)(port % 256)
			};
		}

		public bool Equals(Port other) => _value == other._value;

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is Port port && Equals(port);
		}

		public override int GetHashCode() => _value;

		public override string ToString() => _value.ToString();

		#region IComparable<Port>, IComparable
		
		public int CompareTo(Port other) => _value.CompareTo(other._value);

		/// <summary>
		/// Null sorts before any Port (the method returns 1), and a non-Port argument throws
		/// ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (ReferenceEquals(null, obj)) return 1;

			if (!(obj is Port port))
				throw new ArgumentException("Object must be of type Port");
				
			return CompareTo(port);
		}

		#endregion IComparable<Port>, IComparable

		private static int Validate(int port)
		{
			if (port < MinValue || port > MaxValue)
				throw new ArgumentOutOfRangeException(nameof(port), $"Die Portnummer {port} ist ungültig.");
			
			return port;
		}
	}
}
