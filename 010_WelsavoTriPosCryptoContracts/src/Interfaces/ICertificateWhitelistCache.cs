using System.Collections.Generic;

namespace Welsavo.TriPos.Crypto.Contracts.Interfaces
{
    /// <summary>
    /// A Cache to hold Certificate Thumbprints Whitelist to check Certificates against
    /// </summary>
    public interface ICertificateWhitelistCache
    {
        /// <summary>
        /// Set the Whitelist with a list of certificate thumbprints (overwrite existing list)
        /// </summary>
        /// <param name="whitelist"></param>
        void SetWhitelist(IList<string> whitelist);
        
        /// <summary>
        /// Check if the Cache Contains the certificate thumbprint
        /// </summary>
        /// <param name="thumbprint"></param>
        /// <returns></returns>
        bool ContainsCertificateThumbprint(string thumbprint);
    }
}
