using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Provides extended functionality for acting upon <see cref="SignatureStatusCodeDto"/> enumerable.
    /// </summary>
    public static class SignatureStatusCodeExtension
    {
        /// <summary>
        /// Unknown is included, so a missing status is treated as requiring a signature.
        /// </summary>
        private static readonly ICollection<SignatureStatusCodeDto> CodesThatRequireSignature =
            new Collection<SignatureStatusCodeDto>
            {
                SignatureStatusCodeDto.Unknown,
                SignatureStatusCodeDto.SignatureRequired, 
                SignatureStatusCodeDto.SignaturePresent, 
                SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder, 
                SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad, 
                SignatureStatusCodeDto.SignatureRequiredPinPadError, 
                SignatureStatusCodeDto.SignatureRequiredButPromptSuppressedByMerchant
            };

        /// <summary>
        /// Determines if the given code requires a signature.
        /// </summary>
        /// <param name="value">The signature status code.</param>
        /// <returns>True if the signature status code requires a signature.</returns>
        public static bool SignatureIsRequired(this SignatureStatusCodeDto value)
        {
            // Status codes not in the list above, including any added to the enum later, report
            // that no signature is required.
            return CodesThatRequireSignature.Any(ss => ss == value);
        }
    }
}
