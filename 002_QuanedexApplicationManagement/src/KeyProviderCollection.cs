/*
 * Holds a list of delegates that each produce an RSA key on demand, exposed as an ordinary
 * collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Quanedex.ApplicationManagement
{
    public class KeyProviderCollection : ICollection<KeyProviderCollection.KeyProvider>
    {
        public delegate RSA KeyProvider();

        private readonly List<KeyProvider> _list = new List<KeyProvider>();

        public IEnumerable<RSA> EnumerateProviders()
        {
            // Lazy: every enumeration calls each delegate again, so the path-based providers open
            // their certificate anew each time.
            return _list.Select(x => x());
        }

        public IEnumerator<KeyProvider> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        public void Add(string certificatePath, string certificatePassword)
        {
            // The certificate file is opened only when the provider runs, not here, so a wrong
            // path or password throws during enumeration.
            Add(() => RsaUtils.GetRsa(new X509Certificate2(certificatePath, certificatePassword)));
        }

        public void Add(KeyProvider item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(KeyProvider item)
        {
            // Matches only an equal delegate, such as the same instance that was added; a new
            // lambda built from the same path is a different delegate.
            return _list.Contains(item);
        }

        public void CopyTo(KeyProvider[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyProvider item)
        {
            return _list.Remove(item);
        }

        public int Count => _list.Count;

        public bool IsReadOnly => ((ICollection<KeyProvider>)_list).IsReadOnly;
    }
}
