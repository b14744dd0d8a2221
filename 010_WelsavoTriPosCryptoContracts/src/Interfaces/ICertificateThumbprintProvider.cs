using System.Collections.Generic;

namespace Welsavo.TriPos.Crypto.Contracts.Interfaces
{
    /// <summary> 
    /// Provide a List of Certificate thumbprints that are whitelisted
    /// </summary>
    public interface ICertificateThumbprintProvider
    {
        /// <summary>
        /// May return the backing collection itself rather than a copy.
        /// </summary>
        IEnumerable<string> GetCertificateThumbprints();
    }
}
