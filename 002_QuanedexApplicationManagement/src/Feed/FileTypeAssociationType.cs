/*
 * Holds one file type association, pairing an extension with its MIME type.
 */
namespace Quanedex.ApplicationManagement.Feed
{
	public class FileTypeAssociationType
	{
		public FileTypeAssociationType(string extension, string mimeType)
		{
			Extension = extension;
			MimeType = mimeType;
		}

		public string Extension { get; set; }
		public string MimeType { get; set; }
	}
}
