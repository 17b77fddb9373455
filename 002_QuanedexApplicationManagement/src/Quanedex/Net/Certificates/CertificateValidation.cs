using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Quanedex.Net.Abstractions;
using JetBrains.Annotations;

namespace Quanedex.Net.Certificates
{
	public class CertificateValidation
	{
		/// <summary>
		/// "Elternteil", welcher zur Validierung miteingesetzt wird.
		/// Validatoren des Elternteils werden vor den Validatoren dieser Instanz aufgerufen.
		/// </summary>
		readonly CertificateValidation _parent;

		/// <summary>
		/// Callback für diese Instanz.
		/// </summary>
		public readonly RemoteCertificateValidationCallback Callback;

		/// <summary>
		/// Callback für diese Instanz für HTTP-Anfragen.
		/// </summary>
		public readonly Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> CallbackHttp;

		/// <summary>
		/// Validatoren, welche vor den regulären <see cref="_validators"/> aufgerufen werden.
		/// </summary>
		readonly List<ICertificateValidator> _frontValidators = new List<ICertificateValidator>(0);

		/// <summary>
		/// Liste der zu verwendenden Validatoren.
		/// </summary>
		readonly List<ICertificateValidator> _validators = new List<ICertificateValidator>();

		public CertificateValidation(CertificateValidation parent, ILogger logger = null)
		{
			_parent = parent;
			Logger = logger ?? parent?.Logger ?? NoLogger.Instance;
			Callback = GlobalCertificateValidator;
			CallbackHttp = GlobalCertificateValidator;
		}

		public CertificateValidation(ILogger logger = null)
			: this(null, logger)
		{
		}

		/// <summary>
		/// Der Logger, welcher für Ausgaben genutzt wird.
		/// </summary>
		internal ILogger Logger { get; set; }

		/// <summary>
		/// Fügt einen oder mehrere Validatoren am Ende der Liste hinzu.
		/// </summary>
		/// <param name="atFront">Wenn gesetzt, werden die hier angegebenen Validatoren vor den bereits bestehenden aufgerufen.</param>
		/// <param name="validators">Validatoren</param>
		public void AddValidators(bool atFront, [NotNull] params ICertificateValidator[] validators)
		{
			if (validators == null) throw new ArgumentNullException(nameof(validators));
			var list = atFront
				? _frontValidators
				: _validators;
			lock (list)
			{
				if (atFront) list.InsertRange(0, validators);
				else list.AddRange(validators);
			}
		}

		/// <summary>
		/// Fügt einen oder mehrere Validatoren am Ende der Liste hinzu.
		/// </summary>
		public void AddValidators([NotNull] params ICertificateValidator[] validators)
		{
			AddValidators(false, validators);
		}

		/// <summary>
		/// Verwendet die angegebenen Validatoren temporär.
		/// </summary>
		/// <param name="atFront">Wenn gesetzt, werden die hier angegebenen Validatoren vor den bereits bestehenden aufgerufen.</param>
		/// <param name="validators">Validatoren</param>
		public IDisposable UseValidators(bool atFront, [NotNull] params ICertificateValidator[] validators)
		{
			if (validators == null) throw new ArgumentNullException(nameof(validators));
			var list = atFront
				? _frontValidators
				: _validators;
			lock (list)
			{
				if (atFront) list.InsertRange(0, validators);
				else list.AddRange(validators);
			}

			return new ValidatorDisposer(list, validators);
		}

		/// <summary>
		/// Verwendet die angegebenen Validatoren temporär.
		/// </summary>
		public IDisposable UseValidators([NotNull] params ICertificateValidator[] validators)
		{
			return UseValidators(false, validators);
		}


		/// <summary>
		/// Entfernt einen registrierten Validator.
		/// </summary>
		public void RemoveValidator(ICertificateValidator validator)
		{
			lock (_validators)
			{
				if (_validators.Remove(validator))
					return;
			}

			lock (_frontValidators)
			{
				_frontValidators.Remove(validator);
			}
		}

		/// <summary>
		/// Verwaltet den globale Callback und muss in <see cref="ServicePointManager"/> eingetragen werden.
		/// </summary>
		private bool GlobalCertificateValidator(
			[CanBeNull] object sender,
			[CanBeNull] X509Certificate certificate,
			[CanBeNull] X509Chain chain,
			SslPolicyErrors sslpolicyerrors)
		{
			List<ICertificateValidator> validators;
			lock (_validators)
				validators = GetValidators().ToList();
			Logger.LogDebug(null, $"Validierung des Zertifikats:\n{certificate}");

			var ctx = new CertificateValidationContext(certificate, chain, sslpolicyerrors, sender as HttpRequestMessage);

			foreach (var validator in validators)
			{
				validator.ValidateCertificate(ctx);
				if (!string.IsNullOrEmpty(ctx.TrustReason))
				{
					Logger.LogInfo(null, $"Das Zertifikat \"{certificate?.Subject}\" wurde akzeptiert von {validator.GetType().Name} mit Begründung: {ctx.TrustReason}");
					return true;
				}

				Logger.LogDebug(null, $"Das Zertifikat \"{certificate?.Subject}\" wurde abgelehnt von {validator.GetType().Name}");
			}

			// Aggregate
			var sb = new StringBuilder($"Das Zertifikat \"{certificate?.Subject}\" wurde von allen {validators.Count} Validatoren abgelehnt.\n");
			if (chain != null)
			{
				sb.AppendLine("Folgende Kette wurde empfangen:\n-------");
				foreach (var cc in chain.ChainElements)
				{
					sb.AppendLine($"Zertifikat: {cc.Certificate}");
					sb.AppendLine($"Status: {string.Join(", ", cc.ChainElementStatus.Select(x => $"{x.Status}:{x.StatusInformation}"))}");
					sb.AppendLine($"Information: {cc.Information}");
					sb.AppendLine("-------");
				}
			}
			Logger.LogWarn(null, sb.ToString());
			return false;
		}

		/// <summary>
		/// Enumeriert alle validatoren.
		/// </summary>
		private IEnumerable<ICertificateValidator> GetValidators()
		{
			lock (_frontValidators)
				foreach (var v in _frontValidators) yield return v;
			if (_parent != null)
				foreach (var v in _parent.GetValidators()) yield return v;
			lock (_validators)
				foreach (var v in _validators) yield return v;
		}

		/// <summary>
		/// Kleine Hilfsklasse zum Wieder-Entfernen von Validatoren.
		/// </summary>
		class ValidatorDisposer : IDisposable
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
				{
					foreach (var v in _validators)
					{
						_targetList.Remove(v);
					}
				}
			}
		}
	}
}
