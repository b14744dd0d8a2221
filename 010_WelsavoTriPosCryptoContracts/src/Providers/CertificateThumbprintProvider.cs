/*
 * Serves a thumbprint list held by reference: the constructor substitutes an empty list for null,
 * and SetCertificates swaps in another list.
 */
using Welsavo.TriPos.Crypto.Contracts.Interfaces;
using System.Collections.Generic;

namespace Welsavo.TriPos.Crypto.Contracts.Providers
{
    /// <summary>
    /// A CERTIFICATE WHITELIST THUMBPRINT PROVIDER
    /// Provide List of Certificate thumbprints that are whitelisted
    /// </summary>
    public class CertificateThumbprintProvider : ICertificateThumbprintProvider
    {
        private IList<string> _certificates;

        public CertificateThumbprintProvider(IList<string> certificates = null)
        {
            if (certificates == null)
            {
                _certificates = new List<string>();
                return;
            }
            _certificates = certificates;
        }

        public void SetCertificates(IList<string> certificates)
        {
            // Unlike the constructor, this accepts null, after which GetCertificateThumbprints
            // returns null.
            _certificates = certificates;
        }

        /// <summary>
        /// Returns the stored list itself, so later changes to the caller's list show through.
        /// </summary>
        public IEnumerable<string> GetCertificateThumbprints() => _certificates;
    }
}
