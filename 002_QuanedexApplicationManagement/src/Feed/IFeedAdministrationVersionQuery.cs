using System;

namespace Quanedex.ApplicationManagement.Feed
{
    /// <summary>
    /// Selects versions of a feed: the handler is called once per matching channel and version.
    /// </summary>
    public interface IFeedAdministrationVersionQuery
    {
        void Query(FeedAdministration administration, Action<string, Version> channelVersionResultHandler);
    }
}
