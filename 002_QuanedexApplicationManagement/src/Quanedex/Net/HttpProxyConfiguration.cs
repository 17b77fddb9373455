/*
 * Holds proxy settings read or written by a platform-specific provider and turns them into a URI
 * and a WebProxy. A proxy counts as configured only with a non-empty host and a port from 1 to
 * 65535. Otherwise Address and CreateWebProxy return null.
 */
using System;
using System.Net;
using Quanedex.Net.ProxyConfigurationProviders;
using JetBrains.Annotations;

namespace Quanedex.Net
{
	public class HttpProxyConfiguration
	{
		[CanBeNull] public string Host { get; set; }

		public int Port { get; set; }

		public bool UseHttps { get; set; } = false;
		[CanBeNull] public string Username { get; set; }
		[CanBeNull] public string Password { get; set; }

		[CanBeNull]
		public Uri Address => IsProxyConfigured
			? new UriBuilder(UseHttps ? "https" : "http", Host, Port).Uri
			: null;
		
		/// <summary>
		/// Gibt zurück, ob eine Proxy-Konfiguration vorliegt.
		/// </summary>
		public bool IsProxyConfigured => !string.IsNullOrEmpty(Host) && Port > 0 && Port <= ushort.MaxValue;

		public static IHttpProxyConfigurationProvider CreateProvider()
		{
			// Außerhalb von Windows aus den Umgebungsvariablen
			return Environment.OSVersion.Platform == PlatformID.Win32NT
				? new WindowsProxyConfigurationProvider()
				: new UnixProxyConfigurationProvider();
		}
		
		/// <summary>
		/// Erstellt einen Web Proxy
		/// </summary>
		public IWebProxy CreateWebProxy()
		{
			var address = Address;

			if (address is null)
				return null;

			var proxy = new WebProxy(address);

			// Credentials are attached only when a user name is set, and the password may then be
			// null.
			if (!string.IsNullOrEmpty(Username))
				proxy.Credentials = new NetworkCredential(Username, Password);

			return proxy;
		}
	}
}
