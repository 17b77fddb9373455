/*
 * Hashes data with SHA-256 and returns the hash as Base32 text.
 */
using System.IO;
using System.Security.Cryptography;

namespace Quanedex.ApplicationManagement
{
    public static class FileHashing
    {
        /// <summary>
        /// Reads the stream from its current position to the end; the 32-byte hash becomes 52
        /// Base32 characters, and the raw bytes come back through hash.
        /// </summary>
        public static string GetHash(Stream fileStream, out byte[] hash)
        {
            using (var sha = SHA256.Create())
            {
                hash = sha.ComputeHash(fileStream);
                return Base32.Encode(hash);
            }
        }

        public static string GetHash(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return GetHash(stream, out _);
            }
        }
    }
}
