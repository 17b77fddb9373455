namespace Quanedex.Net.Certificates
{
	/// <summary>
	/// Prüft ein Server-Zertifikat. Vertraut der Validator dem Zertifikat, ruft er
	/// <see cref="CertificateValidationContext.Trust"/> auf; sonst kehrt er ohne Aufruf zurück.
	/// </summary>
	public interface ICertificateValidator
	{
		void ValidateCertificate(CertificateValidationContext context);
	}
}
