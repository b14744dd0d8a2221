namespace TriPos.Shared.Common
{
    /// <summary>
    /// Indicates a swiped fallback condition for contact chip.
    /// </summary>
    public enum EmvFallbackDto
    {
        /// <summary>
        /// Fallback is never allowed for EMV Transactions.
        /// </summary>
        NeverAllow,

        /// <summary>
        /// Fallback allowed with an unreadable chip card.
        /// </summary>
        AllowAfterChipError,
    }
}
