/*
 * Defines the relative file names used inside a feed directory and converts between blob content
 * hashes and their two-level storage paths.
 */
using System;
using System.IO;

namespace Quanedex.ApplicationManagement.Feed
{
    public static class FeedNames
    {
        public const string Feed = "feed.xml";
        public const string ChannelDirectory = "channel";
        public const string BlobDirectory = "blob";
        public const string VersionDirectory = "version";

        public static string GetVersionName(string version)
        {
            return $"{VersionDirectory}/{version}.xml";
        }

        public static string GetChannelName(string channel)
        {
            return $"{ChannelDirectory}/{channel}.xml";
        }

        public static string GetBlobName(string contentHash)
        {
            // The first two hash characters become the subfolder: hash "abcdef" maps to
            // "blob/ab/cdef.bin". A hash shorter than two characters makes Substring throw.
            return $"{BlobDirectory}/{contentHash.Substring(0, 2)}/{contentHash.Substring(2)}.bin";
        }

        /// <summary>
        /// Reverses GetBlobName: ".../ab/cdef.bin" gives "abcdef". Only the extension and the
        /// two-character parent folder are checked, not the folder above it.
        /// </summary>
        public static string GetBlobHash(string path)
        {
            Exception InvalidBlobPath() => new InvalidOperationException("Invalid blob path: " + path);

            if (Path.GetExtension(path) != ".bin")
                throw InvalidBlobPath();

            var fileName = Path.GetFileNameWithoutExtension(path);
            var parentFolder = Path.GetFileName(Path.GetDirectoryName(path));

            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(parentFolder) || parentFolder.Length != 2)
                throw InvalidBlobPath();

            return parentFolder + fileName;
        }
    }
}
