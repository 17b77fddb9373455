using Quanedex.ApplicationManagement;
using Xunit;
using Version = Quanedex.ApplicationManagement.Version;

namespace Quanedex.Tests
{
    public class VersionTests
    {
        [Fact]
        public void ParseKeepsPrereleaseAndBuildAndPrintsShortestForm()
        {
            var version = Version.Parse("1.2.0.0-rc.1+build.5");

            Assert.Equal(1, version.Major);
            Assert.Equal(2, version.Minor);
            Assert.Equal("rc.1", version.Prerelease.ToString());
            Assert.Equal("build.5", version.Build.ToString());
            Assert.Equal("1.2-rc.1+build.5", version.ToString());
            Assert.Equal("1.0", Version.Parse("1.0.0").ToString());
            Assert.Null(Version.Parse("3").Prerelease);
        }

        [Theory]
        [InlineData("1.0.0.1.2")]
        [InlineData("1.x")]
        [InlineData("")]
        public void ParseRejectsMalformedText(string text)
        {
            var exception = Assert.Throws<ApplicationManagementException>(() => Version.Parse(text));
            Assert.Equal(ErrorCode.InvalidFormat, exception.Code);
        }

        [Fact]
        public void OrderComparesNumbersThenPrereleaseAndIgnoresBuild()
        {
            string[] ascending = { "1.0-alpha", "1.0-alpha.1", "1.0-alpha.beta", "1.0-beta.2", "1.0-beta.11", "1.0", "1.0.1", "1.2", "1.10" };
            for (var i = 1; i < ascending.Length; i++)
            {
                Assert.True(Version.Parse(ascending[i - 1]) < Version.Parse(ascending[i]), ascending[i - 1] + " < " + ascending[i]);
            }

            Assert.Equal(Version.Parse("2.0+a"), Version.Parse("2.0.0+b"));
        }

        [Fact]
        public void FrameworkVersionWithUnsetPartsEqualsParsedVersion()
        {
            var version = new Version(new System.Version(1, 2), (string?)null);

            Assert.Equal(Version.Parse("1.2"), version);
            Assert.Equal("1.2", version.ToString());
        }
    }
}
