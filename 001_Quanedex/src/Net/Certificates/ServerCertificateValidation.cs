using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Quanedex.Net.Abstractions;

namespace Quanedex.Net.Certificates
{
	/// <summary>
	/// Erhält eine Standard-Zertifizierungsanbindung. Nur die eigene Implementierung wird vertraut.
	/// Diese Klasse wird von sämtlichen Technikkomponenten verwendet. Jede Komponente hat jedoch die Möglichkeit,
	/// diese Zertifizierung mit weiteren Validatoren zu erweitern.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public static class ServerCertificateValidation
	{
		/// <summary>
		/// Erhält eine Instanz der <see cref="CertificateValidation"/>-Klasse.
		/// </summary>
		public static CertificateValidation CertificateValidation;
		
		public static readonly RemoteCertificateValidationCallback Callback;
		public static readonly Func<HttpRequestMessage?, X509Certificate2?, X509Chain?, SslPolicyErrors, bool> CallbackHttp;

		static ServerCertificateValidation()
		{
			CertificateValidation = new CertificateValidation();
			Callback = CertificateValidation.Callback;
			CallbackHttp = CertificateValidation.CallbackHttp;
			CertificateValidation.AddValidators(DefaultCertificateValidator.Instance);
		}
		
		public static ILogger Logger
		{
			get => CertificateValidation.Logger;
			set => CertificateValidation.Logger = value ?? NoLogger.Instance;
		}

		public static void AddValidators(params ICertificateValidator[] validators)
		{
			CertificateValidation.AddValidators(validators);
		}

		public static IDisposable UseValidators(params ICertificateValidator[] validators)
		{
			return CertificateValidation.UseValidators(validators);
		}


		public static void InitializeServicePointManager()
		{
			ServicePointManager.ServerCertificateValidationCallback = Callback;
		}
	}
}
