/*
 * Wraps streams in raw Deflate compression; OpenRead decompresses what OpenWrite wrote.
 */
using System.IO;
using System.IO.Compression;

namespace Quanedex.ApplicationManagement.Feed
{
    public static class BlobStream
    {
        public static Stream OpenWrite(Stream rawStream) => new DeflateStream(rawStream, CompressionMode.Compress);
        public static Stream OpenRead(Stream blobStream) => new DeflateStream(blobStream, CompressionMode.Decompress);
    }
}
