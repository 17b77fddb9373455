/*
 * Accepts a certificate only when the platform reported no SSL policy errors. Otherwise it leaves
 * the context untouched, so later validators decide.
 */
using System.Net.Security;

namespace Quanedex.Net.Certificates
{
	public class DefaultCertificateValidator : ICertificateValidator
	{
		private DefaultCertificateValidator()
		{
		}

		public static readonly DefaultCertificateValidator Instance = new DefaultCertificateValidator();

		public void ValidateCertificate(CertificateValidationContext context)
		{
			if (context.SslPolicyErrors == SslPolicyErrors.None)
			{
				context.Trust("Dem Zertifikat wird vom System vertraut.");
			}
		}
	}
}
