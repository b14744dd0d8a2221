/*
 * Keeps certificate thumbprints in a hash set for exact-match lookups and replaces the whole set
 * when a new whitelist arrives. Reads and the swap share one lock, so a lookup sees either the old
 * or the new set, never a partly filled one.
 */
using Welsavo.TriPos.Crypto.Contracts.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Welsavo.TriPos.Crypto.Contracts.Providers
{
    /// <summary>
    /// A CERTIFICATE WHITELIST CACHE
    /// A List of certificates that are whitelisted
    /// </summary>
    public class CertificateWhitelistCache : ICertificateWhitelistCache, ICertificateThumbprintProvider
    {
        private HashSet<string> _certificateHashSet;

        private readonly object _lock = new object();

        public CertificateWhitelistCache(IList<string> certificateThumbprintList)
        {
            // Copies the list into a new set, dropping duplicates; the default string comparer
            // makes matching case-sensitive, and a null list makes the HashSet constructor throw.
            _certificateHashSet = new HashSet<string>(certificateThumbprintList);
        }

        public void SetWhitelist(IList<string> whitelist)
        {
            // A null whitelist keeps the current set rather than clearing it.
            if (whitelist == null)
            {
                return;
            }

            lock (_lock)
            {
                _certificateHashSet = new HashSet<string>(whitelist);
            }
        }

        public IEnumerable<string> GetCertificateThumbprints()
        {
            lock (_lock)
            {
                // Returns the current set itself rather than a copy; a later SetWhitelist replaces
                // the field, not this set.
                return _certificateHashSet;
            }
        }

        public bool ContainsCertificateThumbprint(string thumbprint)
        {
            // Null, empty or whitespace thumbprints count as absent without taking the lock.
            if (string.IsNullOrWhiteSpace(thumbprint))
            {
                return false;
            }

            lock (_lock)
            {
                return _certificateHashSet.Contains(thumbprint);
            }
        }
    }
}
