/*
 * Provides several ways to select (channel, version) pairs from a FeedAdministration, all
 * reporting results through a callback instead of returning a collection. The all query reports
 * every version of every channel, the inverse query reports what remains after another query's
 * results are removed, the array query matches a fixed version list against each channel, and the
 * string query parses a small text syntax into per-channel version filters. The extension methods
 * at the end gather the callback results into sets, holding either versions only or
 * channel-version pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanedex.ApplicationManagement.Feed
{
    /// <summary>
    /// Reports each version once per channel it is listed in, in the order AllChannelNames and
    /// GetChannelVersions give.
    /// </summary>
    public class FeedAdministrationVersionQueryAll : IFeedAdministrationVersionQuery
    {
        public void Query(FeedAdministration administration, Action<string, Version> channelVersionResultHandler)
        {
            foreach (var channel in administration.AllChannelNames)
            foreach (var version in administration.GetChannelVersions(channel))
            {
                channelVersionResultHandler(channel, version);
            }
        }
    }

    public class FeedAdministrationVersionQueryInverse : IFeedAdministrationVersionQuery
    {
        private readonly IFeedAdministrationVersionQuery _baseQuery;

        public FeedAdministrationVersionQueryInverse(IFeedAdministrationVersionQuery baseQuery)
        {
            _baseQuery = baseQuery;
        }

        public void Query(FeedAdministration administration, Action<string, Version> channelVersionResultHandler)
        {
            // Every pair is collected first, so the base query's callback can remove its matches;
            // Remove ignores pairs that are not in the set.
            var allVersions = new FeedAdministrationVersionQueryAll().QueryChannelsAndVersions(administration);

            _baseQuery.Query(administration, (channel, version) => allVersions.Remove((channel, version)));

            // Results come out in HashSet enumeration order, not grouped by channel.
            foreach (var (channel, version) in allVersions)
            {
                channelVersionResultHandler(channel, version);
            }
        }
    }

    /// <summary>
    /// Reports each array version once for every channel that contains it; versions found in no
    /// channel produce nothing.
    /// </summary>
    public class FeedAdministrationVersionQueryArray : IFeedAdministrationVersionQuery
    {
        private readonly Version[] _versions;

        public FeedAdministrationVersionQueryArray(Version[] versions)
        {
            _versions = versions;
        }

        public void Query(FeedAdministration administration, Action<string, Version> channelVersionResultHandler)
        {
            foreach (var channel in administration.AllChannelNames)
            {
                // Built per channel so each lookup in the loop below is a set lookup instead of a
                // list scan.
                var channelVersions = new HashSet<Version>(administration.GetChannelVersions(channel));
                foreach (var version in _versions)
                {
                    if (channelVersions.Contains(version))
                        channelVersionResultHandler(channel, version);
                }
            }
        }
    }

    // query format: channel:version-query
    //               channel1,channel2:version-query
    //               channel1:version-query;channel2:version-query
    // channel: name, *
    // version-query: version, operator && version (e.g. <3.1.10.233) or * (e.g. *), fromdate= && date, maxdays= && integer, latest= && number
    
    public class FeedAdministrationVersionQueryString : IFeedAdministrationVersionQuery
    {
        private const string FromDatePrefix = "fromdate=";
        private const string MaxDaysPrefix = "maxdays=";
        private const string LatestPrefix = "latest=";
        
        /// <summary>
        /// Parsed (channel, filters) pairs; channels from one comma list share the same filter list
        /// instance, and "*" is stored as is and expanded at query time.
        /// </summary>
        private readonly List<(string, List<IVersionQuery>)> _channelQueries = new List<(string, List<IVersionQuery>)>();

        /// <summary>
        /// Example: "stable,beta:&gt;=2.0,latest=3;dev:*" gives stable and beta each the filters
        /// [&gt;=2.0, latest 3], and dev the filter that matches everything.
        /// </summary>
        public FeedAdministrationVersionQueryString(string query)
        {
            foreach (var channelQuery in query.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
            {
                // Splits at the first colon only, so later colons stay in the version part, where
                // a fromdate value with a time can need them.
                var split = channelQuery.IndexOf(':');
                // Empty segments between semicolons are dropped before this check, but any other
                // segment without a colon makes the whole constructor throw.
                if (split == -1)
                    throw new FormatException("Ungültiges Query-Format");

                var versionQueries = new List<IVersionQuery>();
                foreach (var versionQuery in channelQuery.Substring(split + 1)
                    .Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries))
                    versionQueries.Add(CreateVersionQuery(versionQuery));

                foreach (var channel in channelQuery.Substring(0, split)
                    .Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries))
                    _channelQueries.Add((channel, versionQueries));
            }
        }

        /// <summary>
        /// Two-character operators are tested before "&lt;" and "&gt;"; otherwise "&lt;=3.1" would
        /// be read as "&lt;" with "=3.1", which Version.Parse rejects. Text that matches no prefix
        /// must be an exact version, or Version.Parse throws.
        /// </summary>
        private static IVersionQuery CreateVersionQuery(string query)
        {
            if (query == "*")
                return new VersionAllQuery();
            if (query.StartsWith("<="))
                return new VersionOperatorQuery(Version.Parse(query.Substring(2)), VersionOperator.LessThanOrEqual);
            if (query.StartsWith(">="))
                return new VersionOperatorQuery(Version.Parse(query.Substring(2)), VersionOperator.LargerThanOrEqual);
            if (query.StartsWith("<"))
                return new VersionOperatorQuery(Version.Parse(query.Substring(1)), VersionOperator.LessThan);
            if (query.StartsWith(">"))
                return new VersionOperatorQuery(Version.Parse(query.Substring(1)), VersionOperator.LargerThan);
            if (query.StartsWith(FromDatePrefix))
                return new VersionFromDateQuery(DateTime.Parse(query.Substring(FromDatePrefix.Length)));
            // The cutoff is fixed at parse time: maxdays=7 means released at or after the moment
            // of construction minus seven days.
            if (query.StartsWith(MaxDaysPrefix))
                return new VersionFromDateQuery(DateTime.Now.AddDays(-int.Parse(query.Substring(MaxDaysPrefix.Length))));
            if (query.StartsWith(LatestPrefix))
                return new VersionLatestQuery(int.Parse(query.Substring(LatestPrefix.Length)));

            return new VersionOperatorQuery(Version.Parse(query), VersionOperator.Equal);
        }

        public void Query(FeedAdministration administration, Action<string, Version> channelVersionResultHandler)
        {
            var channelQueries = new List<(string, List<IVersionQuery>)>();
            foreach (var (channelQuery, versionQueries) in _channelQueries)
            {
                // "*" becomes every channel existing when Query runs, not when the string was
                // parsed.
                if (channelQuery == "*")
                {
                    foreach (var channel in administration.AllChannelNames)
                        channelQueries.Add((channel, versionQueries));
                    continue;
                }

                // A channel named twice, as in "a:1.0;a:2.0", is processed twice, so a version can
                // be reported twice; the set-based extension methods absorb this.
                channelQueries.Add((channelQuery, versionQueries));
            }

            foreach (var (channel, versionQueries) in channelQueries)
            {
                var versionInfos = administration.GetChannelVersionInfos(channel)
                    .Select(x => new VersionInfo(x, channel)).ToList();
                // Sorted ascending so VersionLatestQuery can count from the end.
                var channelInfo = new ChannelInfo(versionInfos
                    .Select(x => x.Version).OrderBy(x => x).ToList());

                foreach (var versionInfo in versionInfos)
                {
                    // Filters are combined with OR: a version is reported if any single filter
                    // matches it.
                    if (versionQueries.Any(x => x.Matches(versionInfo, channelInfo)))
                        channelVersionResultHandler(channel, versionInfo.Version);
                }
            }
        }

        /// <summary>
        /// Pairs the raw channel entry with its parsed Version; a malformed version string in the
        /// channel data makes Version.Parse throw here.
        /// </summary>
        private readonly struct VersionInfo
        {
            public VersionInfo(VersionInfoType info, string channel)
            {
                Info = info;
                Channel = channel;
                Version = Version.Parse(info.Version);
            }

            public VersionInfoType Info { get; }
            public string Channel { get; }
            public Version Version { get; }
        }

        private readonly struct ChannelInfo
        {
            public ChannelInfo(IReadOnlyList<Version> sortedVersions)
            {
                SortedVersions = sortedVersions;
            }

            public IReadOnlyList<Version> SortedVersions { get; }
        }

        private class VersionAllQuery : IVersionQuery
        {
            public bool Matches(VersionInfo version, ChannelInfo channelInfo)
            {
                return true;
            }
        }

        private class VersionOperatorQuery : IVersionQuery
        {
            private readonly Version _version;
            private readonly VersionOperator _op;

            public VersionOperatorQuery(Version version, VersionOperator op)
            {
                _version = version;
                _op = op;
            }

            /// <summary>
            /// Uses System.Version ordering, in which unset components are lower than zero: "3.1"
            /// neither equals nor exceeds version 3.1.0.
            /// </summary>
            public bool Matches(VersionInfo version, ChannelInfo channelInfo)
            {
                switch (_op)
                {
                    case VersionOperator.Equal: return version.Version == _version;
                    case VersionOperator.LargerThan: return version.Version > _version;
                    case VersionOperator.LargerThanOrEqual: return version.Version >= _version;
                    case VersionOperator.LessThan: return version.Version < _version;
                    case VersionOperator.LessThanOrEqual: return version.Version <= _version;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        private class VersionFromDateQuery : IVersionQuery
        {
            private readonly DateTime _fromDate;

            public VersionFromDateQuery(DateTime fromDate)
            {
                _fromDate = fromDate;
            }

            public bool Matches(VersionInfo version, ChannelInfo channelInfo)
            {
                // Inclusive cutoff; DateTime comparison ignores Kind, so local and UTC values are
                // compared as plain ticks.
                return version.Info.ReleaseDate >= _fromDate;
            }
        }

        private class VersionLatestQuery : IVersionQuery
        {
            private readonly int _count;

            public VersionLatestQuery(int count)
            {
                _count = count;
            }

            /// <summary>
            /// Example: sorted [1.0, 1.1, 2.0, 2.1] with latest=2 picks index 4 − 2 = 2, version
            /// 2.0, so 2.0 and 2.1 match. latest=0 matches nothing, and a count at least as large
            /// as the channel matches all.
            /// </summary>
            public bool Matches(VersionInfo version, ChannelInfo channelInfo)
            {
                if (_count == 0)
                    return false;
                if (channelInfo.SortedVersions.Count <= _count)
                    return true;

                var matchVersion = channelInfo.SortedVersions[channelInfo.SortedVersions.Count - _count];
                return version.Version >= matchVersion;
            }
        }

        private interface IVersionQuery
        {
            bool Matches(VersionInfo version, ChannelInfo channelInfo);
        }

        private enum VersionOperator
        {
            Equal,
            LargerThan,
            LargerThanOrEqual,
            LessThan,
            LessThanOrEqual
        }
    }

    public static class FeedAdministrationVersionQueryExtensions
    {
        /// <summary>
        /// Gathers distinct versions from all channels; the channel names are dropped.
        /// </summary>
        public static ISet<Version> QueryVersions(this IFeedAdministrationVersionQuery query,
            FeedAdministration administration)
        {
            var result = new HashSet<Version>();

            query.Query(administration, (_, v) => result.Add(v));

            return result;
        }

        /// <summary>
        /// Keeps channel and version together, so the same version in two channels yields two
        /// entries.
        /// </summary>
        public static ISet<(string channel, Version version)> QueryChannelsAndVersions(
            this IFeedAdministrationVersionQuery query, FeedAdministration administration)
        {
            var result = new HashSet<(string channel, Version version)>();

            query.Query(administration, (c, v) => result.Add((c, v)));

            return result;
        }
    }
}
