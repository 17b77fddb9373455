/*
 * Loads and stores proxy settings under a fixed per-user registry key. One value holds the full
 * proxy URI, and two optional values hold the user name and password. Reading returns an empty
 * configuration when the key or a parsable URI is absent. Saving writes the URI only for a
 * configured proxy and otherwise removes all three values.
 */
using System;
using Microsoft.Win32;

namespace Quanedex.Net.ProxyConfigurationProviders
{
	/// <summary>
	/// Eine Konfigurations-Provider für Windows.
	/// Die Proxy-Einstellungen werden in einem registrierungseintrag gespeichert.
	/// </summary>
	internal class WindowsProxyConfigurationProvider : IHttpProxyConfigurationProvider
	{
		private const string KeyPath = @"SOFTWARE\Quanedex\Proxy";
		private const string ProxyUriValue = "Uri";
		private const string ProxyUserNameValue = "User";
		private const string ProxyPasswordValue = "Password";

		public bool CanSave => true;
		
		/// <summary>
		/// Ruft die Proxy-Einstellungen ab
		/// </summary>
		public HttpProxyConfiguration GetProxyConfiguration()
		{
			return
				TryGetFromRegistryKey(Registry.CurrentUser) ??
				new HttpProxyConfiguration();
		}

		/// <summary>
		/// Speichert die Proxy-Einstellungen
		/// </summary>
		public void SaveProxyConfiguration(HttpProxyConfiguration proxyConfiguration)
		{
			SaveToRegistryKey(Registry.CurrentUser, proxyConfiguration);
		}

		private HttpProxyConfiguration? TryGetFromRegistryKey(RegistryKey key)
		{
			var subKey = key.OpenSubKey(KeyPath);
			if (subKey == null)
				return null;

			// The URI value is required: if it is empty or malformed, any stored credentials are
			// ignored as well and an empty configuration results.
			Uri? proxyUri = TryParseUri(WrapEmpty(subKey.GetValue(ProxyUriValue)?.ToString()));
			if (proxyUri == null)
				return null;
			
			string? username = WrapEmpty(subKey.GetValue(ProxyUserNameValue)?.ToString());
			string? password = WrapEmpty(subKey.GetValue(ProxyPasswordValue)?.ToString());
			// Host, port and scheme all come from the stored URI; a URI without an explicit port
			// takes the scheme default, for example 443 for https.
			return new HttpProxyConfiguration
			{
				Host = proxyUri.Host,
				Port = proxyUri.Port,
				UseHttps = proxyUri.Scheme is "https",
				Username = username,
				Password = password,
			};
		}

		private void SaveToRegistryKey(RegistryKey key, HttpProxyConfiguration config)
		{
			// CreateSubKey opens the key if it exists and creates it otherwise, so saving also
			// works on first use.
			var subKey = key.CreateSubKey(KeyPath);
			if (subKey == null)
				throw new InvalidOperationException("Die Registrierung konnte nicht geschrieben werden");

			if (config.IsProxyConfigured && config.Address != null)
			{
				subKey.SetValue(ProxyUriValue, config.Address.ToString());
				
				// Empty credentials delete the stored value instead of writing an empty string, so
				// a later read yields null.
				if (!string.IsNullOrEmpty(config.Username))
					subKey.SetValue(ProxyUserNameValue, config.Username);
				else
					subKey.DeleteValue(ProxyUserNameValue, throwOnMissingValue: false);
				
				if (!string.IsNullOrEmpty(config.Password))
					subKey.SetValue(ProxyPasswordValue, config.Password);
				else
					subKey.DeleteValue(ProxyPasswordValue, throwOnMissingValue: false);
			}
			else
			{
				// An unconfigured proxy clears all three values; throwOnMissingValue false keeps
				// this working when they were never written.
				subKey.DeleteValue(ProxyUriValue, throwOnMissingValue: false);
				subKey.DeleteValue(ProxyUserNameValue, throwOnMissingValue: false);
				subKey.DeleteValue(ProxyPasswordValue, throwOnMissingValue: false);
			}
		}

		private static string? WrapEmpty(string? s) => string.IsNullOrEmpty(s) ? null : s;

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
