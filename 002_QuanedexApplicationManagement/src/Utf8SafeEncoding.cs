/*
 * Encode prefixes the Base64 of the string's UTF-8 bytes with a marker; Decode reverses only
 * strings that carry the marker and returns all others as they are.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Quanedex.ApplicationManagement;

/// <summary>
/// Reversible transformation that ensures an arbitrary string can be serialized/deserialized into XML
/// and even persist encoding errors without throwing exceptions.
/// </summary>
public static class Utf8SafeEncoding
{
    private const string Base64Prefix = "!b64!";

    public static string Encode(string s)
    {
        // Base64 output uses only ASCII letters, digits, '+', '/' and '=', none of which need XML
        // escaping.
        return Base64Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    }

    public static string Decode(string s)
    {
        // s must be non-null; this prefix test is culture-sensitive and case-sensitive.
        if (!s.StartsWith(Base64Prefix))
        {
            return s; // no encoding applied
        }

        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s.Substring(Base64Prefix.Length)));
        }
        catch (FormatException)
        {
            return null; // some other string that just happens to begin that way; strings from XML will never be null
        }
    }
}
