/*
 * Checks string input values: Require throws InvalidInputException when a value is null or empty,
 * and NonEmptyOrNull turns empty into null. The exception always carries ErrorCode.InvalidInput
 * and prefixes any message with a fixed text.
 */
namespace Quanedex.ApplicationManagement;

public static class SerializationExtensions
{
    public static string Require(this string str, string message = null)
    {
        if (string.IsNullOrEmpty(str))
        {
            throw new InvalidInputException(message ?? @"Ein erforderlicher Wert ist nicht gesetzt");
        }

        return str;
    }

    public static string NonEmptyOrNull(this string str)
    {
        return string.IsNullOrEmpty(str) ? null : str;
    }
}

public class InvalidInputException : ApplicationManagementException
{
    public InvalidInputException(string message = null) : base(ErrorCode.InvalidInput, message != null ? "Ungültige Eingabedaten: " + message : "Ungültige Eingabedaten")
    {
    }
}
