/*
 * Builds one RSA key provider for each authority certificate the application trusts, and delays
 * parsing each certificate until its key is requested.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Quanedex.ApplicationManagement.Configuration;

namespace Quanedex.ApplicationManagement.Update
{
    public class ApplicationKeyProviderCollection : KeyProviderCollection
    {
        public ApplicationKeyProviderCollection(ApplicationType application)
        {
         foreach (var authority in application.ValidAuthorities)
            {
                // Each iteration captures its own authority, so each provider keeps its own
                // certificate.
                Add(new KeyProvider(() => ProvideKey(authority)));
            }
        }

        private RSA ProvideKey(byte[] authority)
        {
            var x509authority = new X509Certificate2(authority);
            return RsaUtils.GetRsa(x509authority);
        }
    }
}
