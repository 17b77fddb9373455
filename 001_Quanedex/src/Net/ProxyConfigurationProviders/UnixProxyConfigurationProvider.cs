/*
 * Reads proxy settings from the https_proxy environment variable, or from http_proxy when
 * https_proxy is absent; saving them is not supported. A missing, empty or unparsable value yields
 * an empty HttpProxyConfiguration instead of null.
 */
using System;

namespace Quanedex.Net.ProxyConfigurationProviders
{
	/// <summary>
	/// Ein Proxy-Kofigurations-Provider auf Unix-Basis.
	/// </summary>
	internal class UnixProxyConfigurationProvider : IHttpProxyConfigurationProvider
	{
		public bool CanSave => false;
		
		public HttpProxyConfiguration GetProxyConfiguration()
		{
			return
				TryGetFromEnvironment() ??
				new HttpProxyConfiguration();
		}

		public void SaveProxyConfiguration(HttpProxyConfiguration proxyConfiguration)
		{
			throw new NotSupportedException("Das Speichern von Proxy-Einstellungen wird auf diesem System nicht unterstützt");
		}
		
		private HttpProxyConfiguration? TryGetFromEnvironment()
		{
			string? proxyVar =
				Environment.GetEnvironmentVariable("https_proxy") ??
				Environment.GetEnvironmentVariable("http_proxy");
			if (string.IsNullOrEmpty(proxyVar))
				return null;

			Uri? proxyUri = TryParseUri(proxyVar);
			if (proxyUri == null)
				return null;

			// UriBuilder splits the user info into UserName and Password, and empty parts become
			// null. A URI without an explicit port takes the scheme default, for example 80 for
			// http.
			var ub = new UriBuilder(proxyUri);
			return new HttpProxyConfiguration
			{
				Host = WrapEmpty(ub.Host),
				Port = ub.Port,
				UseHttps = ub.Scheme is "https",
				Username = WrapEmpty(ub.UserName),
				Password = WrapEmpty(ub.Password),
			};
		}

		private static string? WrapEmpty(string? s) => string.IsNullOrEmpty(s) ? null : s;
		
		/// <summary>
		/// Returns null instead of throwing for null or malformed input, so the caller can fall
		/// back to an empty configuration.
		/// </summary>
		private static Uri? TryParseUri(string? s)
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
