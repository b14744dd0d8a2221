/*
 * Holds a named certificate thumbprint with an optional expiry; the two-argument constructor sets
 * name and thumbprint and leaves Expiry null.
 */
using System;

namespace Welsavo.TriPos.Crypto.Contracts.Models
{
    /// <summary>
    /// A CERTIFICATE THUMBPRINT
    /// </summary>
    public class CertificateThumbprint
    {
        public string Name { get; set; }

        public string Thumbprint { get; set; }

        public DateTime? Expiry { get; set; }

        public CertificateThumbprint() { }

        public CertificateThumbprint(string name, string thumbprint)
        {
            Name = name;
            Thumbprint = thumbprint;
        }
    }
}
