namespace Quanedex.Net
{
	/// <summary>
	/// Ruft die Proxy-Konfiguration ab und speichert sie, sofern das System es unterstützt
	/// </summary>
	public interface IHttpProxyConfigurationProvider
	{
		bool CanSave { get; }

		HttpProxyConfiguration GetProxyConfiguration();

		void SaveProxyConfiguration(HttpProxyConfiguration proxyConfiguration);
	}
}
