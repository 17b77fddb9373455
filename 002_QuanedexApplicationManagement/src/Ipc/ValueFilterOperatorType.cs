namespace Quanedex.ApplicationManagement.Ipc
{
    /// <summary>
    /// How a metadata filter compares a metadata value with its own.
    /// </summary>
    public enum ValueFilterOperatorType
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        Contains,
    }
}
