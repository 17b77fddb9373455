using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Quanedex.Net.Abstractions;
using JetBrains.Annotations;

namespace Quanedex.Net.Certificates
{
	public static class ServerCertificateValidation
	{
		// ReSharper disable once InconsistentNaming
		public static CertificateValidation CertificateValidation = new CertificateValidation();

		/// <summary>
		/// Verwaltet den globale Callback und muss in <see cref="ServicePointManager"/> eingetragen werden.
		/// </summary>
		public static readonly RemoteCertificateValidationCallback Callback = CertificateValidation.Callback;

		public static readonly Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> CallbackHttp = CertificateValidation.CallbackHttp;

		/// <summary>
		/// Der Logger, welcher für Ausgaben genutzt wird.
		/// </summary>
		public static ILogger Logger
		{
			get => CertificateValidation.Logger;
			set => CertificateValidation.Logger = value ?? NoLogger.Instance;
		}

		static ServerCertificateValidation()
		{
			CertificateValidation.AddValidators(DefaultCertificateValidator.Instance);
		}

		/// <summary>
		/// Fügt einen oder mehrere Validatoren am Ende der Liste hinzu.
		/// </summary>
		public static void AddValidators([NotNull] params ICertificateValidator[] validators)
		{
			CertificateValidation.AddValidators(validators);
		}

		/// <summary>
		/// Verwendet die angegebenen Validatoren temporär.
		/// </summary>
		public static IDisposable UseValidators([NotNull] params ICertificateValidator[] validators)
		{
			return CertificateValidation.UseValidators(validators);
		}

		/// <summary>
		/// Setzt den globalen Callback für den .Net ServicePointManager
		/// </summary>
		/// <remarks>Nützlich für normales <see cref="WebRequest"/></remarks>
		public static void InitializeServicePointManager()
		{
			ServicePointManager.ServerCertificateValidationCallback = Callback;
		}
	}
}
