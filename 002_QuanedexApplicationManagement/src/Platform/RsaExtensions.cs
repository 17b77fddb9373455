/*
 * Signs and verifies precomputed SHA-256 hashes with PKCS#1 v1.5 padding by casting to
 * RSACryptoServiceProvider. That class takes the hash algorithm as an OID, which is looked up
 * through CryptoConfig from the name SHA256. Verification returns false on a mismatch rather than
 * throwing.
 */
using System.Security.Cryptography;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>Erweitert die RSA-Implementierung um gebräuchliche Hash- und Signaturschemata</summary>
    public static class RsaExtensions
    {
        public static bool VerifyHashSha256Pkcs1(this RSA rsa, byte[] hash, byte[] signature)
        {
            return ((RSACryptoServiceProvider)rsa).VerifyHash(hash, CryptoConfig.MapNameToOID(nameof(SHA256)), signature);
        }

        public static byte[] SignHashSha256Pkcs1(this RSA rsa, byte[] hash)
        {
            return ((RSACryptoServiceProvider)rsa).SignHash(hash, CryptoConfig.MapNameToOID(nameof(SHA256)));
        }
    }
}
