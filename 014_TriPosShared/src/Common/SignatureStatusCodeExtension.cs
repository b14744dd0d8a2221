/*
 * Decides whether a signature status code calls for a signature by checking membership in a fixed
 * set of seven codes. Unknown is in the set, so an unknown status counts as requiring a signature.
 * Every code outside the set returns false.
 */
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public static class SignatureStatusCodeExtension
    {
        // ReSharper disable once InconsistentNaming
        private static readonly ICollection<SignatureStatusCodeDto> CodesThatRequireSignature =
            new[]
            {
                SignatureStatusCodeDto.Unknown,
                SignatureStatusCodeDto.SignatureRequired,
                SignatureStatusCodeDto.SignaturePresent,
                SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder,
                SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad,
                SignatureStatusCodeDto.SignatureRequiredPinPadError,
                SignatureStatusCodeDto.SignatureRequiredButPromptSuppressedByMerchant,
            };

        /// <summary>
        /// Scans the seven codes in order; for example, SignaturePresent returns true.
        /// </summary>
        public static bool SignatureIsRequired(this SignatureStatusCodeDto value)
        {
            return CodesThatRequireSignature.Any(ss => ss == value);
        }
    }
}
