/*
 * Exception for a failed card read that carries the entry mode in use when it failed, alongside
 * the status and message that PinPadException sets.
 */
using TriPos.Shared.Models;

namespace TriPos.PinPads.Exceptions
{
    public class CardEntryException : PinPadException
    {
        public CardEntryException ( PinPadErrorCode errorCode, string message, TransactionDataEntryModeDto entryMode )
                : base ( errorCode, message )
        {
            EntryMode = entryMode;
        }

        /// <summary>
        /// Takes a flow status directly, which skips PinPadException's mapping from error code to
        /// status.
        /// </summary>
        public CardEntryException ( Shared.Common.TransactionFlowStatus status, string message, TransactionDataEntryModeDto entryMode )
                : base ( status, message )
        {
            EntryMode = entryMode;
        }

        public TransactionDataEntryModeDto EntryMode { get; set; }
    }
}
