using TriPos.Hosts.Express.Messages;

namespace TriPos.Hosts.Express.Messages
{
    /// <summary>
    /// Interface ITokenTransactionMessage
    /// </summary>
    public interface ITokenTransactionMessage
    {
        /// <summary>
        /// Gets or sets the card.
        /// </summary>
        /// <value>The card.</value>
        Card Card { get; set; }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        TokenWithVaultId Token { get; set; }
    }
}
