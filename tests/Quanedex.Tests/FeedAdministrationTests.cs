/*
 * Tests the feed administration's version query and copy against feeds built with TestFeed. Each
 * test works in a fresh temporary directory that is deleted afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Quanedex.ApplicationManagement;
using Quanedex.ApplicationManagement.Feed;
using Xunit;

namespace Quanedex.Tests
{
    public class FeedAdministrationTests
    {
        /// <summary>
        /// The feed holds stable 1.0, 1.1 and 1.2 plus beta 2.0. For example, "stable:&lt;1.2"
        /// keeps stable 1.0 and 1.1. "beta,stable:1.0,&gt;1.5" keeps beta 2.0, which matches
        /// &gt;1.5, and stable 1.0. "*:latest=1" keeps the newest of each channel, and
        /// "stable:latest=0" keeps nothing.
        /// </summary>
        [Theory]
        [InlineData("*:*", "beta 2.0|stable 1.0|stable 1.1|stable 1.2")]
        [InlineData("stable:<1.2", "stable 1.0|stable 1.1")]
        [InlineData("stable:>=1.1;beta:2.0", "beta 2.0|stable 1.1|stable 1.2")]
        [InlineData("beta,stable:1.0,>1.5", "beta 2.0|stable 1.0")]
        [InlineData("*:latest=1", "beta 2.0|stable 1.2")]
        [InlineData("*:maxdays=1", "beta 2.0|stable 1.0|stable 1.1|stable 1.2")]
        [InlineData("stable:latest=0", "")]
        public void VersionQuerySelectsChannelsAndVersions(string query, string expected)
        {
            var root = Path.Combine(Path.GetTempPath(), "quanedex-query-" + Guid.NewGuid().ToString("N"));
            try
            {
                var feed = new TestFeed(root, "http://127.0.0.1:9/");
                feed.Publish("1.0");
                feed.Publish("1.1");
                feed.Publish("1.2");
                feed.Publish("2.0", "beta");
                using var administration = feed.Open();

                var result = new FeedAdministrationVersionQueryString(query).QueryChannelsAndVersions(administration);

                // Sorting the "channel version" strings makes the comparison independent of the
                // order the query returns.
                Assert.Equal(expected, string.Join("|", result.Select(x => x.channel + " " + x.version).OrderBy(x => x)));
            }
            finally
            {
                // Runs in finally, so the temporary feeds are removed recursively even when an
                // assertion fails.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CopyLeavesOneDefaultChannelInTheTarget()
        {
            var root = Path.Combine(Path.GetTempPath(), "quanedex-copy-" + Guid.NewGuid().ToString("N"));
            try
            {
                var source = new TestFeed(Path.Combine(root, "source"), "http://127.0.0.1:9/");
                source.Publish("1.0");
                var target = new TestFeed(Path.Combine(root, "target"), "http://127.0.0.1:9/");
                // Here beta is published before stable. After the copy, the test expects stable as
                // the single default channel and a feed that validates.
                target.Publish("2.0", "beta");
                target.Publish("1.0");
                using var sourceAdministration = source.Open();
                using var targetAdministration = target.Open();

                sourceAdministration.Copy(targetAdministration, new FeedAdministrationVersionQueryString("*:*"), false);

                Assert.Equal("stable", targetAdministration.DefaultChannelName);
                targetAdministration.Validate();
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void VersionQueryRejectsMalformedText()
        {
            // Text without a colon fails as a FormatException. An unparsable version fails as an
            // ApplicationManagementException with InvalidFormat.
            Assert.Throws<FormatException>(() => new FeedAdministrationVersionQueryString("stable"));
            var exception = Assert.Throws<ApplicationManagementException>(() => new FeedAdministrationVersionQueryString("stable:<x"));
            Assert.Equal(ErrorCode.InvalidFormat, exception.Code);
        }
    }
}
