/*
 * Describes a legal agreement as a data blob: the base type receives content hash, download size
 * and signature, and this type adds ID, description, version and MIME type.
 */
namespace Quanedex.ApplicationManagement.Feed
{
	public class LegalAgreementType : DataBlobType
	{
		public LegalAgreementType(string contentHash, ulong downloadSize, byte[] signature, string id, string description, string version, string mimeType) : base(contentHash, downloadSize, signature)
		{
			Id = id;
			Description = description;
			Version = version;
			MimeType = mimeType;
		}

		public string Id { get; set; }
		public string Description { get; set; }
		public string Version { get; set; }
		public string MimeType { get; set; }
	}
}
