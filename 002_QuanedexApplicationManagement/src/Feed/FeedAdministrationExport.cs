/*
 * Builds a self-contained feed export in a fresh temporary work directory, then either moves that
 * directory to a target path or packs it into a zip archive. The constructor creates the work
 * directory. Add copies selected versions of a source feed into a new per-application
 * administration created with the given RSA key, and AddDar unpacks an existing archive into the
 * same directory. All Add and AddDar calls must come before the single export call, because
 * CheckNotExported makes later calls throw. Dispose deletes the work directory unless
 * ExportDirectory has moved it away.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace Quanedex.ApplicationManagement.Feed
{
    public class FeedAdministrationExport : IDisposable
    {
        /// <summary>
        /// Handed to FeedAdministration.Create for each added feed, so every feed written into the
        /// export uses this key.
        /// </summary>
        private readonly RSA _key;
        /// <summary>
        /// A timestamp down to the second plus a hyphen-free GUID keeps two exports started in the
        /// same second in separate directories.
        /// </summary>
        private readonly string _exportPath;
        /// <summary>
        /// Set only by ExportDirectory, and tells Dispose that nothing is left at _exportPath to
        /// delete.
        /// </summary>
        private bool _moved;
        /// <summary>
        /// Set by either export method; once true, every Add, AddDar and export call throws
        /// InvalidOperationException.
        /// </summary>
        private bool _exported;

        public FeedAdministrationExport(RSA key)
        {
            _key = key;
            _exportPath = Path.Combine(Path.GetTempPath(), $"quanedex-feedexport-{DateTime.Now:yyyyMMddHHmmss}-{Guid.NewGuid():N}");
            Directory.CreateDirectory(_exportPath);
        }

        /// <summary>
        /// Wraps the arrays in array queries; a null sourceVersions stays null, so no source
        /// versions are passed on for each copied version.
        /// </summary>
        public void Add(FeedAdministration feed, string channel, Version[] versions, Version[] sourceVersions)
        {
            Add(feed, channel, new FeedAdministrationVersionQueryArray(versions),
                sourceVersions != null ? new FeedAdministrationVersionQueryArray(sourceVersions) : null);
        }

        public void Add(FeedAdministration feed, string channel, IFeedAdministrationVersionQuery versions,
            IFeedAdministrationVersionQuery sourceVersions)
        {
            CheckNotExported();

            // One subfolder per application name; ExportDar later treats this folder as the first
            // segment of every entry path.
            string path = Path.Combine(_exportPath, feed.Feed.Application);
            Directory.CreateDirectory(path);
            using (var administration = FeedAdministration.Create(path, _key, feed.Feed))
            {
                administration.AddChannel(channel, true, null);

                // The query returns distinct versions gathered across all channels of the source
                // feed, so a version that is not in this channel reaches the fallback below.
                foreach (var version in versions.QueryVersions(feed))
                {
                    // Without release data for this channel, the version gets the current local
                    // time as its release date and no metadata.
                    if (!feed.TryGetVersionReleaseData(version, channel, out var releaseDate, out var metadata))
                    {
                        releaseDate = DateTime.Now;
                        metadata = null;
                    }

                    // Evaluated again for each version, so each CopyFrom call receives its own
                    // freshly opened source version administrations.
                    var srcVersions = sourceVersions?.QueryVersions(feed).ToArray();
                    var srcAdmins = srcVersions?.Select(x => feed.OpenVersion(x, false)).ToArray();

                    // The content is copied from the matching source version together with the
                    // source administrations (null when there is no source query), then saved
                    // before the version is listed in the channel.
                    administration.OpenVersion(version, create: true)
                        .CopyFrom(feed.OpenVersion(version, false), srcAdmins).Save();
                    administration.AddVersionToChannel(version, releaseDate, channel, srcVersions, metadata);
                }
            }
        }

        /// <summary>
        /// Extracts into the root of the work directory, so the archive's top-level folders sit
        /// next to the application folders created by Add; this ExtractToDirectory overload throws
        /// if a file already exists.
        /// </summary>
        public void AddDar(string darPath)
        {
            CheckNotExported();
            using (var stream = File.OpenRead(darPath))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                archive.ExtractToDirectory(_exportPath);
        }

        /// <summary>
        /// Directory.Move needs a target that does not exist yet; setting _moved keeps Dispose from
        /// deleting the moved files.
        /// </summary>
        public void ExportDirectory(string path)
        {
            CheckNotExported();
            Directory.Move(_exportPath, path);
            _moved = true;
            _exported = true;
        }

        public void ExportDar(string path)
        {
            ExportDar(path, true);
        }

        /// <summary>
        /// With useGlobalBlobs, the application folder is stripped from blob paths. For example,
        /// App/blob/ab/cdef.bin becomes blob/ab/cdef.bin, so all applications share one blob folder
        /// in the archive.
        /// </summary>
        public void ExportDar(string path, bool useGlobalBlobs)
        {
            CheckNotExported();

            // Creates the target's parent folder when the path has one; GetDirectoryName returns
            // null for a root path.
            var dir = Path.GetDirectoryName(path);
            if (dir != null)
                Directory.CreateDirectory(dir);
            
            using (var stream = File.Create(path))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                // The trailing separator makes the root a directory URI, so MakeRelativeUri gives
                // paths below it instead of paths relative to its parent.
                var rootUri = new Uri(Path.GetFullPath(_exportPath) + Path.DirectorySeparatorChar, UriKind.Absolute);
                var entries = new System.Collections.Generic.HashSet<string>();
                foreach (var file in Directory.EnumerateFiles(_exportPath, "*", SearchOption.AllDirectories))
                {
                    var fileUri = new Uri(file, UriKind.Absolute);

                    // Relative URIs escape characters such as spaces as %20; unescaping restores
                    // the real file names for the entry names.
                    var entryName = Uri.UnescapeDataString(rootUri.MakeRelativeUri(fileUri).ToString());
                    var nameSplit = entryName.Split('/'); // note: MakeRelativeUri uses '/' on Windows too
                    // nameSplit[1] is the folder directly under the application folder; only that
                    // position counts as a blob folder.
                    if (useGlobalBlobs && nameSplit.Length > 1 && nameSplit[1] == FeedNames.BlobDirectory)
                        entryName = entryName.Substring(entryName.IndexOf('/') + 1);

                    // ensure no duplicate entry names result
                    if (entries.Add(entryName))
                    {
                        archive.CreateEntryFromFile(file, entryName, CompressionLevel.Optimal);
                    }
                }

                // _moved stays false here, so Dispose still removes the work directory after a zip
                // export.
                _exported = true;
            }
        }

        public void Dispose()
        {
            if (!_moved)
            {
                // Deletes recursively, including every extracted or copied file.
                Directory.Delete(_exportPath, true);
            }
        }

        private void CheckNotExported()
        {
            if (_exported)
                throw new InvalidOperationException("Feed wurde bereits exportiert");
        }
    }
}
