/*
 * Serves one application's feed from a zip archive on disk, returning the feed, its channels,
 * versions and data blobs as already completed tasks. The constructor opens the archive and holds
 * it until Dispose, so every load and open call shares it and must come before disposal. Entries
 * sit under a folder named after the feed, joined with a forward slash. Online is always false,
 * and Available only checks that the feed entry exists.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Quanedex.ApplicationManagement.Feed
{
	public class LocalFeed : IFeedInterface, IDisposable
	{
		public LocalFeed(KeyProviderCollection keyProvider, string path, string feedName)
		{
			_keyProvider = keyProvider;
			_path = path;
			_feedName = feedName;
			var stream = File.OpenRead(path);
			try
			{
				_archive = new ZipArchive(stream, ZipArchiveMode.Read);
			}
			catch
			{
				stream.Dispose();
				throw;
			}

			// Exactly one match sets OverrideChannel; for example, feed "app" with a single
			// "app/<ChannelDirectory>/beta.xml" gives "beta", while no match or several matches
			// leave it null.
			var chanList = _archive.Entries.Where(x => x.FullName.StartsWith(ZipPathCombine(feedName, FeedNames.ChannelDirectory + "/")) && x.Name.EndsWith(".xml")).ToList();
			if (chanList.Count == 1)
			{
				OverrideChannel = Path.GetFileNameWithoutExtension(chanList[0].Name);
				Logger.Log("Archiv überschreibt Kanal: " + OverrideChannel);
			}
		}

		public void Dispose()
		{
			_archive.Dispose();
		}
		public bool Available => _archive.GetEntry(ZipPathCombine(_feedName, FeedNames.Feed)) != null;

		public bool Online => false;

		public string? OverrideChannel { get; }

		private readonly KeyProviderCollection _keyProvider;
		private readonly string _path;
		private readonly string _feedName;
		private readonly ZipArchive _archive;

		public Task<FeedType> LoadFeedAsync(CancellationToken ct = default)
		{
			var entry = _archive.GetEntry(ZipPathCombine(_feedName, FeedNames.Feed));
			if (entry == null)
			{
				throw new ApplicationManagementException(ErrorCode.FeedApplicationNotFound, "Anwendung " + _feedName + " nicht in Feed");
			}

			// Deserialization runs synchronously inside the using block, so the entry stream is
			// closed before the completed task returns, and a missing entry throws directly rather
			// than faulting the task.
			using (var stream = entry.Open())
			{
				return Task.FromResult(FeedSerializer.DeserializeFeedType(stream, _keyProvider));
			}
		}

		public Task<ChannelContentType> LoadChannelAsync(string channelName, CancellationToken ct = default)
		{
			var entry = _archive.GetEntry(ZipPathCombine(_feedName, FeedNames.GetChannelName(channelName)));
			if (entry == null)
			{
				throw new ApplicationManagementException(ErrorCode.FeedApplicationNotFound, "Kanal " + channelName + " nicht in Feed");
			}

			using (var stream = entry.Open())
			{
				return Task.FromResult(FeedSerializer.DeserializeChannelContentType(stream, _keyProvider));
			}
		}

		public Task<VersionContentType> LoadVersionAsync(string version, CancellationToken ct = default)
		{
			var entry = _archive.GetEntry(ZipPathCombine(_feedName, FeedNames.GetVersionName(version)));
			if (entry == null)
			{
				throw new ApplicationManagementException(ErrorCode.FeedApplicationNotFound, "Version " + version + " nicht in Feed");
			}

			using (var stream = entry.Open())
			{
				return Task.FromResult(FeedSerializer.DeserializeVersionContentType(stream, _keyProvider));
			}
		}
		
		public Task<Stream> OpenDataBlobStreamAsync(string contentHash, CancellationToken ct = default)
		{
			var name = FeedNames.GetBlobName(contentHash);
			// Blobs at the archive root are tried before those under the feed folder.
			var entry = _archive.GetEntry(name) ?? _archive.GetEntry(ZipPathCombine(_feedName, name));
			if (entry == null)
			{
				throw new ApplicationManagementException(ErrorCode.FeedApplicationNotFound, "Objekt " + contentHash + " nicht in Feed");
			}
			return Task.FromResult(BlobStream.OpenRead(entry.Open()));
		}

		private string ZipPathCombine(string p1,string p2)
		{
			return p1 + "/" + p2;
		}
	}
}
