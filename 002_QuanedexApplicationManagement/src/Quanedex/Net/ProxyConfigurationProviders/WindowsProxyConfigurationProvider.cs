using System;
using Microsoft.Win32;
using JetBrains.Annotations;

namespace Quanedex.Net.ProxyConfigurationProviders
{
	/// <summary>
	/// Bietet Proxy Einstellungen für Windows-System.
	/// Da die Umgebung von Systemdienste nicht immer die Benutzerumgebung ist, bietet dieser Provider
	/// lesenden und schreibenden Zugriff auf die Registrierung des aktuellen Benutzers.
	/// </summary>
	class WindowsProxyConfigurationProvider : IHttpProxyConfigurationProvider
	{
		/// <summary>
		/// Wo wird hingespeichert?
		/// </summary>
		private const string KeyPath = @"SOFTWARE\Quanedex\Proxy";

		private const string ProxyUriValue = "Uri";
		private const string ProxyUserNameValue = "User";
		private const string ProxyPasswordValue = "Password";

		/// <inheritdoc />
		public bool CanSave => true;

		/// <inheritdoc />
		public HttpProxyConfiguration GetProxyConfiguration()
		{
			return TryGetFromRegistryKey(Registry.CurrentUser) ?? new HttpProxyConfiguration();
		}

		/// <inheritdoc />
		public void SaveProxyConfiguration(HttpProxyConfiguration proxyConfiguration)
		{
			SaveToRegistryKey(Registry.CurrentUser, proxyConfiguration);
		}

		/// <summary>
		/// Versucht, Einstellungen vom angegebenen Schlüssel zu laden
		/// </summary>
		[CanBeNull]
		private HttpProxyConfiguration TryGetFromRegistryKey(RegistryKey key)
		{
			var subKey = key.OpenSubKey(KeyPath);
			if (subKey is null)
				return null;

			Uri uri = TryParseUri(WrapEmpty(subKey.GetValue(ProxyUriValue)?.ToString()));
			if (uri is null)
				return null; // Invalider oder fehlender Proxy-URI

			var userName = WrapEmpty(subKey.GetValue(ProxyUserNameValue)?.ToString());
			var password = WrapEmpty(subKey.GetValue(ProxyPasswordValue)?.ToString());

			return new HttpProxyConfiguration
			{
				Host = uri.Host,
				Port = uri.Port,
				UseHttps = uri.Scheme == "https",
				Username = userName,
				Password = password,
			};
		}

		/// <summary>
		/// Versucht, Einstellungen in den angegebenen Schlüssel zu schreiben.
		/// </summary>
		private void SaveToRegistryKey(RegistryKey key, HttpProxyConfiguration config)
		{
			var subKey = key.CreateSubKey(KeyPath);
			if (subKey is null)
				throw new InvalidOperationException("Die Registrierung konnte nicht geschrieben werden");

			if (config.IsProxyConfigured && config.Address is object)
			{
				subKey.SetValue(ProxyUriValue, config.Address.ToString());
				if (!string.IsNullOrEmpty(config.Username))
					subKey.SetValue(ProxyUserNameValue, config.Username);
				else
					subKey.DeleteValue(ProxyUserNameValue, false);

				if (!string.IsNullOrEmpty(config.Password))
					subKey.SetValue(ProxyPasswordValue, config.Password);
				else
					subKey.DeleteValue(ProxyPasswordValue, false);
			}
			else
			{
				subKey.DeleteValue(ProxyUriValue, false);
				subKey.DeleteValue(ProxyUserNameValue, false);
				subKey.DeleteValue(ProxyPasswordValue, false);
			}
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
