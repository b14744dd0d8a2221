using System;
using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Captured signature together with the cardholder's action on the pin pad; either may be null
    /// when nothing was captured.
    /// </summary>
    public class RequestContractSignatureResponseDto
    {
        /// <summary>
        /// Signaature object 
        /// </summary>
        public SignatureDto Signature { get; set; }
        /// <summary>
        ///  Action to be taken by the Card Holder via the Pin Pad.
        /// </summary>
        public CardHolderPinpadAction CardHolderPinpadAction { get; set; }
    }
}
