using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Quanedex.Net.Certificates
{
	/// <summary>
	/// Erhält den Kontext für die eigen Validierung des Zertifikats
	/// </summary>
	public class CertificateValidationContext
	{
		/// <summary>
		/// Initialisiert eine neue Kontext-Instanz
		/// </summary>
		public CertificateValidationContext(
			X509Certificate? certificate, 
			X509Chain? chain, 
			SslPolicyErrors sslPolicyErrors, 
			HttpRequestMessage? httpRequestMessage
			)
		{
			Certificate = certificate;
			Chain = chain;
			SslPolicyErrors = sslPolicyErrors;
			HttpRequestMessage = httpRequestMessage;
		}

		// Eigenschaften
		/// <summary>
		/// Erhält den zu validierenden Request oder <c>null</c>, falls kein Request verfügbar ist
		/// </summary>
		public HttpRequestMessage? HttpRequestMessage { get; }

		/// <summary>
		/// Erhält das zu erbrüfende Zertifikat
		/// </summary>
		public X509Certificate? Certificate { get; }

		/// <summary>
		/// Erhält die gesammelte Verkettung der empfangenen Zertifikate und übergeordneter (= signierender) Zertifikate
		/// </summary>
		public X509Chain? Chain { get; }

		/// <summary>
		/// Gibt an, welche SSL-Fehler beim Überprüfen des Zertifikats aufgetreten sind.
		/// </summary>
		public SslPolicyErrors SslPolicyErrors { get; }

		/// <summary>
		/// Erhält die Begründung für die Annahme des Zertifikats
		/// </summary>
		internal string? TrustReason { get; private set; }


		/// <summary>
		/// Markiert das Zertifikat als vertrauenswürdig. Dies beendet die Auswertung weiterer Validatoren
		/// </summary>
		/// <param name="reason">Erhält die Begründung, aus der Zertifikat als vertrauenswürdig erachtet wird, bspw. weil es sich um ein Zertifikat des selbst entwickelten Clients handelt.</param>
		public void Trust(string reason)
		{
			if (string.IsNullOrEmpty(reason))
				throw new ArgumentNullException(nameof(reason));

			if (string.IsNullOrEmpty(TrustReason))
				TrustReason = reason;
		}
	}
}
