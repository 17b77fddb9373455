namespace Quanedex.ApplicationManagement;

public readonly partial struct Version
{
    /// <summary>
    /// Takes prerelease and build as text, as parsed; null or empty means none.
    /// </summary>
    public Version(int major, int minor, int patch, int revision, string prerelease, string build)
        : this(major, minor, patch, revision, ToMetadata(prerelease), ToMetadata(build))
    {
    }

    private static VersionMetadata? ToMetadata(string text)
    {
        return string.IsNullOrEmpty(text) ? null : new VersionMetadata(text);
    }
}
