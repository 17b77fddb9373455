/*
 * Returns a random uppercase hex string built from cryptographic random bytes.
 */
using System;
using System.Security.Cryptography;

namespace Quanedex.ApplicationManagement;

public static class UniqueId
{
    public static string GetChars(int count)
    {
        // An odd count rounds down, so GetChars(7) returns 6 characters.
        var buffer = new byte[count / 2]; // each byte becomes 2 hex chars
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(buffer);
        }
        return BitConverter.ToString(buffer).Replace("-", "");
    }
}
