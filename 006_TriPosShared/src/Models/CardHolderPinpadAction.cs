/*
 * Actions a cardholder or pinpad can report. The first eight members are tied to the code strings
 * "0" to "7", matching their numeric values.
 */
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    public enum CardHolderPinpadAction
    {
        [TriPosValue("0", Description = "Unknown")]
        Unknown,

        [TriPosValue("1", Description = "Ok key pressed")]
        Ok,

        [TriPosValue("2", Description = "Cancel key pressed")]
        Cancel,

        [TriPosValue("3", Description = "Yes key pressed")]
        Yes,

        [TriPosValue("4", Description = "No key pressed")]
        No,

        [TriPosValue("5", Description = "Numpad key pressed")]
        Numpad,

        [TriPosValue("6", Description = "Contactless card encountered")]
        Contactless,

        [TriPosValue("7", Description = "Time out")]
        Timeout,

        /// <summary>
        /// Continue, Retry and TimeoutExceptionOccurred carry no code string. By implicit numbering
        /// they take the values 8, 9 and 10.
        /// </summary>
        Continue,
        Retry,
        TimeoutExceptionOccurred,
    }
}
