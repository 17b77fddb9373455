/*
 * Decides what an update has to download and change by comparing the target's blobs with the
 * hashes recorded for installed files and with the blobs a local repository already holds. Callers
 * add installed files and target blobs first. The enumerations are lazy, so they read the current
 * state at the time they are iterated.
 */
using System.Collections.Generic;
using System.Linq;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Feed;

namespace Quanedex.ApplicationManagement.Update
{
    public class BlobResolver
    {
        private readonly ILocalBlobRepository _localBlobRepository;
        /// <summary>
        /// Maps installed file path to hash. Paths compare case-sensitively with the default
        /// comparer, and a repeated path keeps the hash added last.
        /// </summary>
        private readonly Dictionary<string, string> _localPathToHashMapping = new Dictionary<string, string>();
        private readonly List<DataBlobType> _targetBlobs = new List<DataBlobType>();

        public BlobResolver(ILocalBlobRepository localBlobRepository)
        {
            _localBlobRepository = localBlobRepository;
        }

        public void AddInstalledFiles(IEnumerable<InstalledFileType> files)
        {
            foreach (var file in files)
                _localPathToHashMapping[file.Path] = file.Hash;
        }

        public void AddTargetBlobs(IEnumerable<DataBlobType> blobs)
        {
            foreach (var blob in blobs)
                _targetBlobs.Add(blob);
        }

        /// <summary>
        /// For example, a target file a.dll with hash H1 is skipped if the installed a.dll also has
        /// H1. If the installed copy has H2, it is yielded unless the repository already holds H1
        /// with the same signature. Blobs that are not files only pass the cache check.
        /// </summary>
        public IEnumerable<DataBlobType> EnumerateRequiredBlobs()
        {
            foreach (var blob in _targetBlobs)
            {
                // exclude blobs for files that are present unchanged on disk
                if (blob is FileType file &&
                    _localPathToHashMapping.TryGetValue(file.Path, out var localHash) &&
                    localHash == blob.ContentHash)
                    continue;

                // exclude blobs for which we already have a cached copy
                if (!_localBlobRepository.HasBlob(blob.ContentHash, blob.Signature))
                    yield return blob;
            }
        }

        /// <summary>
        /// Yields target files that are new or whose hash differs from the installed one, whether
        /// or not their blob is cached.
        /// </summary>
        public IEnumerable<FileType> EnumerateUpdateFiles()
        {
            foreach (var file in EnumerateAllFiles())
            {
                if (!_localPathToHashMapping.TryGetValue(file.Path, out var localHash) ||
                    localHash != file.ContentHash)
                    yield return file;
            }
        }

        /// <summary>
        /// Returns installed paths that no target file has; the set of target paths is taken at the
        /// moment this method is called.
        /// </summary>
        public IEnumerable<string> EnumerateDeletedFiles()
        {
            var targetPaths = new HashSet<string>(_targetBlobs.OfType<FileType>().Select(x => x.Path));

            return _localPathToHashMapping.Keys.Where(x => !targetPaths.Contains(x));
        }

        public IEnumerable<FileType> EnumerateAllFiles()
        {
            return _targetBlobs.OfType<FileType>();
        }
    }
}
