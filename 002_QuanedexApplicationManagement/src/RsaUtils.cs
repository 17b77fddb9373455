using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Quanedex.ApplicationManagement;

public static class RsaUtils
{
    /// <see cref="https://stackoverflow.com/a/38754511/98491"/>
    public static RSA GetRsa(this X509Certificate2 certificate)
    {
        return certificate.HasPrivateKey
            ? UpgradeCsp((RSACryptoServiceProvider)certificate.PrivateKey)
            : (RSACryptoServiceProvider)certificate.PublicKey.Key;
    }

    /// <see cref="https://stackoverflow.com/a/9475222/98491"/>
    private static RSACryptoServiceProvider UpgradeCsp(RSACryptoServiceProvider currentKey)
    {
        var csp = currentKey.CspKeyContainerInfo;
        var cspParams = new CspParameters(24)
        {
            KeyContainerName = csp.KeyContainerName,
            KeyNumber = (int)csp.KeyNumber,
            Flags = CspProviderFlags.UseExistingKey
        };
        if (csp.MachineKeyStore) cspParams.Flags |= CspProviderFlags.UseMachineKeyStore;
#if NETFRAMEWORK || NETCOREAPP
        if (csp.ProviderType == 24) cspParams.ProviderName = csp.ProviderName;
#endif
        return new RSACryptoServiceProvider(cspParams);
    }
}
