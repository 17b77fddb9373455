using System;
using System.Net;
using Quanedex.Net.ProxyConfigurationProviders;

namespace Quanedex.Net
{
	/// <summary>
	/// Konfiguration einer zu verwendenden HTTP-Proxy-Verbindung
	/// </summary>
	public class HttpProxyConfiguration
	{
		/// <summary>
		/// Der Host des HTTP-Proxy-Servers
		/// </summary>
		public string? Host { get; set; }

		/// <summary>
		/// Der Port des HTTP-Proxy-Servers
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// Gibt an, ob SSL für Proxy-Verbindungen benutzt wird
		/// </summary>
		public bool UseHttps { get; set; }

		#region Proxy authentifizierung
		/// <summary>
		/// Der Benutzername für den Zugriff auf den Proxy-Server
		/// </summary>
		public string? Username { get; set; }

		/// <summary>
		/// Das Passwort für den Zugriff auf den Proxy-Server
		/// </summary>
		public string? Password { get; set; }

		#endregion//Proxy authentifizierung

		/// <summary>
		/// Die vollständige Adresse der Proxy-Verbindung inklusive Schema
		/// </summary>
		public Uri? Address =>
			IsProxyConfigured
				? new UriBuilder(UseHttps ? "https" : "http", Host, Port).Uri
				: null;

		public bool IsProxyConfigured =>
			!string.IsNullOrEmpty(Host) 
			&& Port is > 0 and < 65536;

		/// <summary>
		/// Erstellt einen Anbieter zum Abruf und zur Änderung der Proxy-Konfiguration
		/// (außerhalb von Windows aus den Umgebungsvariablen)
		/// </summary>
		public static IHttpProxyConfigurationProvider CreateProvider() =>
			Environment.OSVersion.Platform == PlatformID.Win32NT
				? new WindowsProxyConfigurationProvider()
				: new UnixProxyConfigurationProvider();

		/// <summary>
		/// Konfiguriert einen Proxy-Provider anhand der angegebenen Optionen
		/// </summary>
		public IWebProxy? CreateWebProxy()
		{
			var address = Address;
			if (address == null)
				return null;
			
			var proxy = new WebProxy(address);

			if (!string.IsNullOrEmpty(Username))
				proxy.Credentials = new NetworkCredential(Username, Password);
			
			return proxy;
		}
	}
}
