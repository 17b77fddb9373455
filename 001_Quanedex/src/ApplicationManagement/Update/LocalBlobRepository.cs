/*
 * Keeps downloaded blobs for one application in a cache folder under the data directory, so an
 * interrupted download can resume. Each blob is stored as a file named from its hash, and
 * in-progress.xml lists the hash and signature of every saved blob. The constructor loads that
 * list, and HasBlob and OpenBlob accept a blob only when it is both listed and present on disk.
 * NoLocalBlobRepository is the variant without a cache.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.Verctl;

namespace Quanedex.ApplicationManagement.Update
{
    public class LocalBlobRepository : System.IDisposable, ILocalBlobRepository
    {
        public const string CacheDir = "Cache";
        private const string BlobPrefix = "blob_";
        private const string BlobExtension = "bin";
        private const string InProgressFile = "in-progress.xml";
        private const string LockFileName = ".quanedex-lock";
        private readonly string _path;
        private readonly string _inProgressFilePath;
        private readonly LockFile _lockFile;
        /// <summary>
        /// Maps hash to signature for each fully saved blob; it mirrors the in-progress file.
        /// </summary>
        private readonly Dictionary<string, byte[]> _blobSignatures = new Dictionary<string, byte[]>();

        public LocalBlobRepository(InvocationInfo info, string applicationName)
        {
            ApplicationUtils.ValidateApplicationName(applicationName);

            // For an application named App this is <DataDirectory>/Cache/App.
            _path = Path.Combine(info.DataDirectory, CacheDir, applicationName);
            Logger.Log("Öffne lokalen Cache für " + applicationName + " unter " + _path);

            SafeAccess.ValidatePath(_path, isDirectory: true);
            Directory.CreateDirectory(_path);
            // Created inside the cache folder and disposed by Dispose or Delete.
            _lockFile = new LockFile(Path.Combine(_path, LockFileName));

            _inProgressFilePath = Path.Combine(_path, InProgressFile);

            // try to load file
            if (File.Exists(_inProgressFilePath))
            {
                try
                {
                    InProgressDownloadType inProgress;
                    using (var stream = File.OpenRead(_inProgressFilePath))
                        inProgress = ConfigurationSerializer.DeserializeInProgressDownloadType(stream);

                    if (inProgress.LoadedBlobs != null)
                    {
                        Logger.Log($"Anzahl lokal gecacheter Blöcke für {applicationName}: {inProgress.LoadedBlobs.Count}");
                        foreach (var blob in inProgress.LoadedBlobs)
                            _blobSignatures[blob.Hash] = blob.Signature;
                    }
                }
                catch (System.Exception exc)
                {
                    // A list that cannot be read is discarded completely, so every blob will be
                    // downloaded again. The blob files stay on disk until they are overwritten or
                    // cleaned up.
                    Logger.Log(exc, "Fehler beim Laden lokal gecacheter Blöcke für " + applicationName);
                    _blobSignatures.Clear();
                }
            }
        }

        /// <summary>
        /// Removes the blob files and in-progress lists of all applications under Cache, including
        /// subfolders; lock files and folders are left in place. A missing Cache folder makes this
        /// a no-op.
        /// </summary>
        public static void Cleanup(InvocationInfo info)
        {
            string cacheDirPath = Path.Combine(info.DataDirectory, CacheDir);
            if (!Directory.Exists(cacheDirPath))
            {
                return;
            }

            var filesToDelete = Directory.EnumerateFiles(cacheDirPath, BlobPrefix + "*." + BlobExtension, SearchOption.AllDirectories)
                .Concat(Directory.EnumerateFiles(cacheDirPath, InProgressFile, SearchOption.AllDirectories));

            foreach (var file in filesToDelete)
            {
                SafeAccess.ValidatePath(file);

                Logger.Log("Cleanup: " + file);
                File.Delete(file);
            }
        }

        /// <summary>
        /// The signature is recorded and the list rewritten only after the copy and the flush
        /// finish, so a new blob whose save fails partway is never listed. The whole list is
        /// rewritten after each blob.
        /// </summary>
        public async Task SaveBlobAsync(Stream blobStream, string hash, byte[] signature, CancellationToken ct = default)
        {
            using (var fileStream = File.Create(GetBlobPath(hash)))
            {
                await blobStream.CopyToAsync(fileStream, 8192, ct);
                await fileStream.FlushAsync(ct);

                _blobSignatures[hash] = signature;
                SaveInProgress();
            }
        }

        /// <summary>
        /// A null requiredSignature skips the signature check; otherwise the stored bytes must
        /// match it exactly.
        /// </summary>
        public bool HasBlob(string hash, byte[]? requiredSignature = null)
        {
            if (!_blobSignatures.TryGetValue(hash, out var loadedSignature))
                return false;
            if (requiredSignature != null && !requiredSignature.SequenceEqual(loadedSignature))
                return false;

            return File.Exists(GetBlobPath(hash));
        }

        /// <summary>
        /// Returns the file together with its recorded signature. Throws CorruptedDownload when the
        /// blob is not listed or its file is gone.
        /// </summary>
        public BlobReadStream OpenBlob(string hash)
        {
            if (!_blobSignatures.TryGetValue(hash, out var signature))
                throw new ApplicationManagementException(ErrorCode.CorruptedDownload, "Block wurde nicht heruntergeladen");

            string path = GetBlobPath(hash);
            if (!File.Exists(path))
                throw new ApplicationManagementException(ErrorCode.CorruptedDownload, "Block ist nicht in lokalem Cache");

            return new BlobReadStream(File.OpenRead(path), signature);
        }

        /// <summary>
        /// Removes the list and the blob files in the top folder, then removes the folder itself if
        /// nothing else is left in it.
        /// </summary>
        public void Delete()
        {
            Logger.Log("Leere lokalen Cache");
            SafeAccess.ValidatePath(_inProgressFilePath);

            if (File.Exists(_inProgressFilePath))
                File.Delete(_inProgressFilePath);

            foreach (var filePath in Directory.EnumerateFiles(_path, BlobPrefix + "*." + BlobExtension, SearchOption.TopDirectoryOnly))
            {
                SafeAccess.ValidatePath(filePath);
                File.Delete(filePath);
            }

            // The own lock file would keep the folder from being empty.
            _lockFile.Dispose();
            if (!Directory.EnumerateFileSystemEntries(_path).Any())
                Directory.Delete(_path);
        }

        /// <summary>
        /// File.Create truncates the old list, so the file ends up holding exactly the current
        /// dictionary.
        /// </summary>
        private void SaveInProgress()
        {
            var inProgress = new InProgressDownloadType()
            {
                LoadedBlobs = _blobSignatures.Select(x => new LoadedBlobType(x.Key, x.Value)).ToList(),
            };

            using (var stream = File.Create(_inProgressFilePath))
                ConfigurationSerializer.Serialize(stream, inProgress);
        }

        /// <summary>
        /// For example, hash "ab12" maps to &lt;cache folder&gt;/blob_ab12.bin.
        /// </summary>
        private string GetBlobPath(string hash)
        {
            return Path.Combine(_path, BlobPrefix + hash + "." + BlobExtension);
        }

        public void Dispose()
        {
            _lockFile.Dispose();
        }
    }

    /// <summary>
    /// Used when no cache is kept. HasBlob is always false, so every blob counts as required.
    /// SaveBlobAsync and OpenBlob throw InvalidOperationException, and Delete does nothing.
    /// </summary>
    public class NoLocalBlobRepository : ILocalBlobRepository
    {
        public Task SaveBlobAsync(Stream blobStream, string hash, byte[] signature, CancellationToken ct = default)
        {
            throw new System.InvalidOperationException();
        }

        public bool HasBlob(string hash, byte[]? requiredSignature = null)
        {
            return false;
        }

        public BlobReadStream OpenBlob(string hash)
        {
            throw new System.InvalidOperationException();
        }

        public void Delete()
        { }
    }
}
