using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Causes the pinpad to read the require tags to accept the payment and then the terminal will return those tags to the POS.
    /// </summary>
    public class GetRequiredEmvTagsBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// RequestedTags is null until set, so consumers must decide what an empty or missing list
        /// means.
        /// </summary>
        public GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        /// <summary>
        /// List of the tags requested.
        /// </summary>
        public EmvTag[] RequestedTags { get; set; }

        /// <summary>
        /// Indicates that the transaction data entry mode is tap or chip.
        /// </summary>
        public TransactionDataEntryModeDto TransactionDataEntryMode { get; set; }
    }
}
