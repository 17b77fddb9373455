/*
 * Stores a TCP/IP port number checked to lie in 1..65535, with equality, ordering and a two-byte
 * form. Value re-validates because default(Port) holds 0 and throws there. Equals, GetHashCode,
 * ToString and CompareTo read the raw field and accept that 0.
 */
using System;

namespace Quanedex.Net
{
	/// <summary>
	/// Speichert einen validierten TCP/IP Portnummer.
	/// </summary>
	public readonly struct Port : IEquatable<Port>, IComparable<Port>, IComparable
	{
		/// <summary>
		/// Der kleinste zulässige Wert.
		/// </summary>
		public const int MinValue = 1;

		/// <summary>
		/// Der größte zulässige Wert.
		/// </summary>
		public const int MaxValue = 65535;

		readonly int _value;

		public Port(int value)
		{
			_value = Validate(value);
		}

		/// <summary>
		/// Der Port.
		/// </summary>
		public int Value => Validate(_value);

		/// <summary>
		/// Converting an out-of-range int, for example 0 or 70000, throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static implicit operator Port(int port)
		{
			return new Port(port);
		}

		public static bool operator ==(Port left, Port right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Port left, Port right)
		{
			return !left.Equals(right);
		}


		public static bool operator <(Port left, Port right)
		{
			return left.CompareTo(right) < 0;
		}

		public static bool operator >(Port left, Port right)
		{
			return left.CompareTo(right) > 0;
		}

		public static bool operator <=(Port left, Port right)
		{
			return left.CompareTo(right) <= 0;
		}

		public static bool operator >=(Port left, Port right)
		{
			return left.CompareTo(right) >= 0;
		}

		/// <summary>
		/// Produces the two bytes high byte first. For example, 8080 gives 8080/256 = 31 and
		/// 8080%256 = 144, so the bytes are {31, 144}.
		/// </summary>
		public byte[] AsBytes()
		{
			var value  = Value;
			var buffer = new byte[2];
			buffer[0] = (byte)(value / 256);
			buffer[1] = (byte)(value % 256);
			return buffer;
		}
		
		#region IEquatable implementation

		public bool Equals(Port other)
		{
			return _value == other._value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;
			return obj is Port port && Equals(port);
		}

		public override int GetHashCode()
		{
			return _value;
		}

		public override string ToString()
		{
			return _value.ToString();
		}

		public int CompareTo(Port other)
		{
			return _value.CompareTo(other._value);
		}

		/// <summary>
		/// Null sorts before every port (returns 1), and any non-Port object throws
		/// ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is null) return 1;
			if (!(obj is Port)) throw new ArgumentException("Object must be of type Port");
			return CompareTo((Port)obj);
		}

		#endregion

		/// <summary>
		/// Both bounds are inclusive, so 1 and 65535 pass.
		/// </summary>
		private static int Validate(int port)
		{
			if (port < MinValue || port > MaxValue)
				throw new ArgumentOutOfRangeException(nameof(port), $"Die Portnummer {port} ist ungültig.");
			return port;
		}
	}
}
