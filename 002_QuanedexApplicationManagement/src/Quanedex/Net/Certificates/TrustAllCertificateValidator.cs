/*
 * Accepts every certificate it is asked about. It records the reason given at construction, or a
 * default text when that reason is null.
 */
using JetBrains.Annotations;

namespace Quanedex.Net.Certificates
{
	public class TrustAllCertificateValidator : ICertificateValidator
	{
		const string DefaultReason = "Es wird allen Zertifikaten vertraut.";

		[NotNull] readonly string _reason;

		public TrustAllCertificateValidator([CanBeNull] string reason = null)
		{
			_reason = reason ?? DefaultReason;
		}

		public void ValidateCertificate(CertificateValidationContext context)
		{
			context.Trust(_reason);
		}
	}
}
