using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Feed
{
    /// <summary>
    /// Read access to one application's feed, online or from an archive.
    /// </summary>
    public interface IFeedInterface : IDisposable
    {
        bool Available { get; }

        bool Online { get; }

        /// <summary>
        /// The channel an archive holding exactly one channel forces, else null.
        /// </summary>
        string? OverrideChannel { get; }

        Task<FeedType> LoadFeedAsync(CancellationToken ct = default);

        Task<ChannelContentType> LoadChannelAsync(string channelName, CancellationToken ct = default);

        Task<VersionContentType> LoadVersionAsync(string version, CancellationToken ct = default);

        /// <summary>
        /// Opens the decompressed content of a blob.
        /// </summary>
        Task<Stream> OpenDataBlobStreamAsync(string contentHash, CancellationToken ct = default);
    }
}
