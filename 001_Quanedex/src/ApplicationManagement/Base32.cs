using System.Text;

namespace Quanedex.ApplicationManagement
{
    /// <summary>
    /// Provides Base32 encoding.
    /// </summary>
    public static class Base32
    {
        /// <summary>
        /// Encodes the provided byte array to a Base32 string.
        /// </summary>
        /// <param name="data">A byte array to be converted to Base32 encoding.</param>
        /// <returns>The converted Base32 encoded string.</returns>
        public static string Encode(byte[] data)
        {
            //See https://tools.ietf.org/html/rfc4648

            StringBuilder sb = new();

            for (int i = 0; i < data.Length * 8; i += 5)
            {
                int word = data[i >> 3] << 8;

                if ((i >> 3) + 1 < data.Length)
                    word |= data[(i >> 3) + 1];

                word = CharSetMask & (word >> 16 - i % 8 - 5);

                sb.Append(CharSet[word]);
            }

            return sb.ToString();
        }

        private const string CharSet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        private const int CharSetMask = 31;
    }
}
