using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using JetBrains.Annotations;
using System;

namespace Quanedex.Net.Certificates
{
	public class CertificateValidationContext
	{
		public CertificateValidationContext([CanBeNull] X509Certificate certificate, [CanBeNull] X509Chain chain, SslPolicyErrors sslPolicyErrors, [CanBeNull] HttpRequestMessage httpRequestMessage)
		{
			Certificate = certificate;
			Chain = chain;
			SslPolicyErrors = sslPolicyErrors;
			HttpRequestMessage = httpRequestMessage;
		}

		/// <summary>
		/// HTTP-Request, welcher auch bereits angezeigt werden kann.
		/// </summary>
		[CanBeNull]
		public HttpRequestMessage HttpRequestMessage { get; }

		/// <summary>
		/// Das enthaltene Zertifikat.
		/// </summary>
		[CanBeNull]
		public X509Certificate Certificate { get; }

		/// <summary>
		/// Die enthaltene Kette.
		/// </summary>
		[CanBeNull]
		public X509Chain Chain { get; }

		/// <summary>
		/// Fehler-Flags des Zertifikats.
		/// </summary>
		public SslPolicyErrors SslPolicyErrors { get; }

		/// <summary>
		/// Grund für das Vertrauen des Zertifikats.
		/// Wird dieser gesetzt, hat die Validierung Erfolg.
		/// </summary>
		[CanBeNull]
		internal string TrustReason { get; private set; }

		/// <summary>
		/// Setzt den Grund, weshalb dieses Zertifikat vertrauenswürdig ist.
		/// </summary>
		public void Trust(string reason)
		{
			if (string.IsNullOrEmpty(reason)) throw new ArgumentNullException(nameof(reason));
			if (string.IsNullOrEmpty(TrustReason))
				TrustReason = reason;
		}
	}
}
