using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement
{
	/// <summary>
	/// Erhält einen mit einer Signatur versehenen Stream eines Blobs.
	/// Kann die Blob-Data aus dem Stream lesen und direkt in SHA256 berechnen, dadurch kann auch
	/// die Signatur validiert werden -- siehe <see cref="ValidateSignature"/>
	/// </summary>
	public class BlobReadStream : Stream
	{
		private readonly Stream _innerStream;
		private readonly byte[]? _signature;
		private readonly SHA256 _sha = SHA256.Create();
		private bool _hashFinalized;
		
		public BlobReadStream(Stream innerStream, byte[]? signature)
		{
			_innerStream = innerStream;
			_signature = signature;
		}

		private static readonly byte[] Empty = new byte[0];

		public bool ValidateSignature(KeyProviderCollection keyProvider)
		{
			var hash = _sha.Hash ?? throw new Exception("BUG: Kein Hashwert ermittelt");
			return keyProvider.Any(provider => provider().VerifyHashSha256Pkcs1(hash, _signature));
		}
		
		// Stream-Implementierung
		public override void Flush() => _innerStream.Flush();

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			var bytesRead = _innerStream.Read(buffer, offset, count);
			if (bytesRead > 0)
			{
				_sha.TransformBlock(buffer, offset, bytesRead, null, 0);
			}
			else if (!_hashFinalized)
			{
				// A further read at the end must not finalize again over nothing.
				_sha.TransformFinalBlock(Empty, 0, 0);
				_hashFinalized = true;
			}

			return bytesRead;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override bool CanRead => _innerStream.CanRead;
		public override bool CanSeek => false;
		public override bool CanWrite => false;
		public override long Length => _innerStream.Length;
		public override long Position
		{
			get => _innerStream.Position;
			set => throw new NotSupportedException();
		}

		// Dispose
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_innerStream.Dispose();
		}
	}
}
