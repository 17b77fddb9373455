namespace Quanedex.ApplicationManagement.Feed
{
    /// <summary>
    /// How a version of a channel is rolled out: manually or staged over days.
    /// </summary>
    public interface IRolloutType
    {
    }
}
