/*
 * Reads proxy settings from the https_proxy variable, falling back to http_proxy only when the
 * first is unset, and cannot save them. A missing, empty or unparsable value yields an empty
 * configuration, which reports that no proxy is configured.
 */
using System;
using JetBrains.Annotations;

namespace Quanedex.Net.ProxyConfigurationProviders
{
	/// <summary>
	/// Bietet Proxy-Einstellungen für Unix-System.
	/// Da die Umgebung von Systemdienste nicht immer die Benutzerumgebung ist, ist hier keine
	/// Speicherung von Werten möglich.
	/// </summary>
	class UnixProxyConfigurationProvider : IHttpProxyConfigurationProvider
	{
		/// <inheritdoc />
		public bool CanSave => false;

		/// <inheritdoc />
		public HttpProxyConfiguration GetProxyConfiguration()
		{
			return TryGetFromEnvironment() ?? new HttpProxyConfiguration();
		}

		/// <inheritdoc />
		public void SaveProxyConfiguration(HttpProxyConfiguration proxyConfiguration)
		{
			throw new NotSupportedException("Das Speichern von Proxy-Einstellungen wird auf diesem System nicht unterstützt");
		}

		[CanBeNull]
		private HttpProxyConfiguration TryGetFromEnvironment()
		{
			// An empty https_proxy is not null, so http_proxy is then not consulted and no proxy
			// results.
			var uriString = Environment.GetEnvironmentVariable("https_proxy") ?? Environment.GetEnvironmentVariable("http_proxy");
			if (string.IsNullOrEmpty(uriString))
				return null;

			var uri = TryParseUri(uriString);
			if (uri is null)
				return null;

			var uriBuilder = new UriBuilder(uri);

			return new HttpProxyConfiguration
			{
				Host = WrapEmpty(uriBuilder.Host),
				Port = uriBuilder.Port,
				UseHttps = uriBuilder.Scheme == "https",
				Username = WrapEmpty(uriBuilder.UserName),
				Password = WrapEmpty(uriBuilder.Password),
			};
		}

		[CanBeNull]
		static string WrapEmpty([CanBeNull] string s)
		{
			return string.IsNullOrEmpty(s) ? null : s;
		}

		[CanBeNull]
		static Uri TryParseUri([CanBeNull] string s)
		{
			if (s == null)
				return null;

			try
			{
				return new Uri(s);
			}
			catch (UriFormatException)
			{
				return null;
			}
		}
	}
}
