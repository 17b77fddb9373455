/*
 * Picks a feed implementation from the URL: the "dar" scheme opens a local archive at the URI's
 * local path, and any other scheme becomes an online feed rooted at the application's subfolder.
 */
using System;

namespace Quanedex.ApplicationManagement.Feed
{
    public static class FeedFactory
    {
        public static IFeedInterface CreateFeed(KeyProviderCollection keyProvider, string applicationName,
            string feedUrl)
        {
            var uri = new Uri(feedUrl);
            if (uri.Scheme == "dar")
            {
                return new LocalFeed(keyProvider, uri.LocalPath, applicationName);
            }
            else
            {
                // Relative URI resolution replaces the last segment unless the base ends in '/': a
                // base ending in /feeds/ gives /feeds/App/, while /feeds gives /App/.
                return new OnlineFeed(keyProvider, new Uri(uri, applicationName + '/'));
            }
        }
    }
}
