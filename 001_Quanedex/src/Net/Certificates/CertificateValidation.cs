using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Quanedex.Net.Abstractions;

namespace Quanedex.Net.Certificates
{
	/// <summary>
	/// Container für diverse Validatoren, sowie die Implementierung
	/// einer globalen ICertificateValidationCallback
	/// </summary>
	public class CertificateValidation
	{
		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="CertificateValidation"/>-Klasse
		/// </summary>
		public CertificateValidation(CertificateValidation parent, ILogger? logger = null)
		{
			_parent = parent;
			Logger = logger ?? parent?.Logger ?? NoLogger.Instance;
			Callback = GlobalCertificateValidator;
			CallbackHttp = GlobalCertificateValidator;
		}
		
		public CertificateValidation(ILogger? logger = null) : this(null, logger)
		{}

		/// <summary>
		/// Erhält eine Instanz mit diversen Validatoren, die <b>vor</b> den lokalen validatoren ausgeführt werden
		/// </summary>
		private readonly List<ICertificateValidator> _frontValidators = new List<ICertificateValidator>(0);
		
		/// <summary>
		/// Erhält eine Instanz dieser Klasse, die die "eigenen" Validatoren vor denen der geführten ausführt
		/// </summary>
		private readonly CertificateValidation _parent;

		/// <summary>
		/// Erhält weitere Validatoren, die <b>nach</b> den lokalen Validatoren ausgeführt werden
		/// </summary>
		private readonly List<ICertificateValidator> _validators = new List<ICertificateValidator>();

		/// <summary>
		/// Erhält einen Logger, der für Diagnose-Zwecke genutzt wird.
		/// </summary>
		internal ILogger Logger { get; set; }

		/// <summary>
		/// Erhält den Callback zur globalen Auswertung der Zertifikate
		/// </summary>
		public readonly RemoteCertificateValidationCallback Callback;
	
		/// <summary>
		/// Erhält den Callback zur globalen Auswertung der Zertifikate für HttpRequestMessage-HttpClient
		/// </summary>
		public readonly Func<HttpRequestMessage?, X509Certificate2?, X509Chain?, SslPolicyErrors, bool> CallbackHttp;


		#region Validator verwalten

		/// <summary>
		/// Erweitert die Validatoren um weitere Instanzen
		/// </summary>
		/// <param name="atFront">Gibt an, ob die Validatoren in der Liste vor oder nach den lokalen 
		/// (= globalen) Validatoren ausgewertet werden. Standardmäßig wird der Validator am Ende ausgewertet (false; <see cref="AddValidators(bool,ICertificateValidator[])"/>)</param>
		/// <param name="validators">Erhält ein Array mit den Instanzen der Validatoren</param>
		/// <exception cref="ArgumentNullException">Wird ausgelöst, wenn <paramref name="validators"/> <c>null</c>ist.</exception>
		public void AddValidators(bool atFront, params ICertificateValidator[] validators)
		{
			if (validators == null)
				throw new ArgumentNullException(nameof(validators));

			if (atFront)
			{
				lock (_frontValidators)
					_frontValidators.InsertRange(0, validators);
			}
			else
			{
				lock (_validators)
					_validators.AddRange(validators);
			}
		}

		/// <summary>
		/// Erweitert die Validatoren um weitere Instanzen
		/// </summary>
		/// <param name="validators">Erhält ein gültiges Array mit Validatoren</param>
		/// <exception cref="ArgumentNullException">Wird ausgelöst, wenn <paramref name="validators" />
		/// <c>null</c> ist.</exception>
		public void AddValidators(params ICertificateValidator[] validators)
		{
			AddValidators(false, validators);
		}

		/// <summary>
		/// Fügt vorübergehend weitere Validatoren hinzu.
		/// Die Ausführung der Validatoren erfolgt in der angegebenen Reihenfolge, bis ein Validator ein gültiges Ergebnis für eine Validierung meldet. 
		/// Werden alle Validatoren ohne gültigen Ergebnis ausgewertet, oder wird ein Validator mit dem Ergebnis "ungültig" ausgewertet, wird <c>false</c> zurückgegeben.
		/// </summary>
		/// <param name="atFront">Gibt an, ob die Validatoren in der Liste vor oder nach den lokalen 
		/// (= globalen) Validatoren ausgewertet werden. Standardmäßig wird der Validator am Ende ausgewertet (false; <see cref="UseValidators(bool,ICertificateValidator[])"/>)</param>
		/// <param name="validators">Erhält die Validatoren, die in der gegebenen Reihenfolge ausgeführt werden.</param>
		/// <returns>Eine gültige Instanz von <see cref="IDisposable"/>. Wird diese entsorgt, werden die angegebenen
		/// Validatoren in der <see cref="CertificateValidation"/>-Instanz entfernt</returns>
		public IDisposable UseValidators(bool atFront, params ICertificateValidator[] validators)
		{
			if (validators == null)
				throw new ArgumentNullException(nameof(validators));

			var list = atFront ? _frontValidators : _validators;
			lock (list)
			{
				if (atFront)
				    list.InsertRange(0, validators);
				else list.AddRange(validators);
			}

			return new ValidatorDisposer(list, validators);
		}

		/// <summary>
		/// Fügt vorübergehend weitere Validatoren hinzu. Sämtliche validatoren werden hinten an die Liste der auszuwertenden Validatoren angefügt.
		/// Die Ausführung der Validatoren erfolgt in der angegebenen Reihenfolge, bis ein Validator ein gültiges Ergebnis für eine Validierung meldet. 
		/// Werden alle Validatoren ohne gültigen Ergebnis ausgewertet, oder wird ein Validator mit dem Ergebnis "ungültig" ausgewertet, wird <c>false</c> zurückgegeben.
		/// </summary>
		/// <param name="validators">Erhält ein gültiges Array mit Validatoren</param>
		/// <exception cref="ArgumentNullException">Wird ausgelöst, wenn <paramref name="validators" /> <c>null</c> ist.</exception>
		/// <returns>Eine gültige Instanz von <see cref="IDisposable"/>. Wird diese entsorgt, werden die angegebenen
		/// Validatoren in der <see cref="CertificateValidation"/>-Instanz entfernt</returns>
		public IDisposable UseValidators(params ICertificateValidator[] validators)
		{
			return UseValidators(false, validators);
		}

		/// <summary>
		/// Entfernt einen Validator aus der aktuellen <see cref="CertificateValidation"/>-Instanz
		/// </summary>
		/// <param name="validator"></param>
		public void RemoveValidator(ICertificateValidator validator)
		{
			lock (_validators)
				if (_validators.Remove(validator))
					return;

			lock (_frontValidators)
				_frontValidators.Remove(validator);
		}

		#endregion // Validator verwalten

		#region Auswertung
		
		/// <summary>
		/// Erhält eine globale Zertifikat-Validierungsroutine.
		/// </summary>
		private bool GlobalCertificateValidator(
			object sender, 
			X509Certificate? certificate, 
			X509Chain? chain, 
			SslPolicyErrors sslpolicyerrors
		)
		{
			List<ICertificateValidator> validators;
			lock (_validators)
				validators = GetValidators().ToList();
		
			Logger.LogDebug(null, $"Validierung des Zertifikats:\n{certificate}");
			
			var context = new CertificateValidationContext(certificate, chain, sslpolicyerrors, sender as HttpRequestMessage);

			foreach (var validator in validators)
			{
				validator.ValidateCertificate(context);

				if (!string.IsNullOrEmpty(context.TrustReason))
				{
					Logger.LogInfo(
						null, 
						"Das Zertifikat \"" +
						certificate?.Subject + "\" wurde akzeptiert von " +
						validator.GetType().Name + " mit Begründung: " + context.TrustReason
						);
					return true;
				}

				Logger.LogDebug(
					null, 
					"Das Zertifikat \"" +
					certificate?.Subject + "\" wurde abgelehnt von " +
					validator.GetType().Name
				);
			}

			// Nothing validates this certificate! So lets return false.
			var rejectReason = 
				new StringBuilder($"Das Zertifikat \"{certificate?.Subject}\" wurde von allen " +
				                 validators.Count + " Validatoren abgelehnt.\n");
			
			if (chain != null)
			{
				rejectReason.AppendLine("Folgende Kette wurde empfangen:\n-------");
				foreach (X509ChainElement element in chain.ChainElements)
				{
					rejectReason.AppendLine($"Zertifikat: {element.Certificate}");
					rejectReason.AppendLine($"Status: " + string.Join(", ", element.ChainElementStatus.Select(x => $"{x.Status}:{x.StatusInformation}")));
					rejectReason.AppendLine($"Information: " + element.Information);
					rejectReason.AppendLine("-------");
				}
			}
			
			Logger.LogWarn(null, rejectReason.ToString());

			return false;
		}

		private IEnumerable<ICertificateValidator> GetValidators()
		{
			lock (_frontValidators)
				foreach (var item in _frontValidators)
					yield return item;

			if (_parent != null)
				foreach (var item in _parent.GetValidators())
					yield return item;

			lock (_validators)
				foreach (var item in _validators)
					yield return item;
		}
		
		#endregion //Auswertung

		#region ValidatorDisposer

		/// <summary>
		/// Erhält eine Instanz, die einen temporären Validator wieder aus der entsprechenden <see cref="CertificateValidation"/>-Instanz entfernt.
		/// </summary>
		private class ValidatorDisposer : IDisposable
		{
			private readonly List<ICertificateValidator> _targetList;
			private readonly ICertificateValidator[] _validators;
			
			public ValidatorDisposer(List<ICertificateValidator> targetList, ICertificateValidator[] validators)
			{
				_targetList = targetList;
				_validators = validators;
			}

			public void Dispose()
			{
				lock (_targetList)
					foreach (var validator in _validators)
						_targetList.Remove(validator);
			}
		}

		#endregion //ValidatorDisposer
	}
}
