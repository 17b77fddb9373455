/*
 * Turns bytes into Base32 text without = padding.
 */
using System.Text;

namespace Quanedex.ApplicationManagement
{
    /// <summary>
    /// Encodes binary data to human readable strings by the RFC 4648 rules.
    /// </summary>
    public static class Base32
    {
        private const string Base32Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string Encode(byte[] data)
        {
            var result = new StringBuilder();

            // Wandle je fünf Bytes in acht Zeichen.
            for (int bitPos = 0; bitPos < data.Length * 8; bitPos += 5)
            {
                // Reads two bytes into a 16-bit window so that a 5-bit group can cross a byte
                // edge; past the last byte the low half stays zero. Example: the single byte 0xFF
                // yields groups 31 and 28, written as 74.
                int word = data[bitPos / 8] << 8;

                if (bitPos / 8 + 1 < data.Length)
                {
                    word |= data[bitPos / 8 + 1];
                }

                word = (word >> (16 - (bitPos % 8) - 5)) & 0x1F;

                result.Append(Base32Chars[word]);
            }

            return result.ToString();
        }
    }
}
