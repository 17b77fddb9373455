namespace Quanedex.Net.Certificates
{
	public class TrustAllCertificateValidator : ICertificateValidator
	{
		private readonly string _reason;
		private const string DefaultReason = "Es wird allen Zertifikaten vertraut.";
		
		/// <summary>
		/// Instantiiert eine neue Instanz des <see cref="TrustAllCertificateValidator"/>.
		/// </summary>
		/// <param name="reason">Erhält einen Text, weshab allgemein allen Zertifikaten vertraut wird. Ist kein
		/// <paramref name="reason"/> angegeben, wird der Text <c>Es wird allen Zertifikaten vertraut.</c> verwendet.</param>
		public TrustAllCertificateValidator(string? reason = null)
		{
			_reason = reason ?? DefaultReason;
		}
		
		public void ValidateCertificate(CertificateValidationContext context)
		{
			context.Trust(_reason);
		}
	}
}
