using TriPos.Shared.Common;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a token, with it's identifying vault identifier. This inherits from the <see cref="Token"/> class, but exposes a Vault Id for the token as well/
    /// </summary>
    public class TokenWithVaultId : Token
    {
        /// <summary>
        /// Gets or sets the vault.
        /// </summary>
        /// <value>
        /// The vault.
        /// </value>
        public string VaultID { get; set; }
    }
}
