using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanedex.ApplicationManagement.Update
{
    /// <summary>
    /// Cache of downloaded, decompressed blobs and their signatures, by content hash.
    /// </summary>
    public interface ILocalBlobRepository
    {
        Task SaveBlobAsync(Stream blobStream, string hash, byte[] signature, CancellationToken ct = default);

        /// <summary>True if the blob is cached, with requiredSignature if one is given.</summary>
        bool HasBlob(string hash, byte[]? requiredSignature = null);

        BlobReadStream OpenBlob(string hash);

        /// <summary>Removes the cached blobs.</summary>
        void Delete();
    }
}
