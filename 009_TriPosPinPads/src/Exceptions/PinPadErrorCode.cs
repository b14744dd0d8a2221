/*
 * Enumerates the outcomes a pin pad operation can report, from success and timeouts to card, chip
 * and configuration failures.
 */
namespace TriPos.PinPads.Exceptions
{
    /// <summary>
    /// Every member has an explicit value, running from 0 to 23 with no gaps, so each number stays
    /// fixed if members are reordered. Note that 0 is Callback and Success is 1.
    /// </summary>
    public enum PinPadErrorCode
    {
        Callback = 0,
        Success = 1,
        Timeout = 2,
        Cancelled = 3,
        FailedVerification = 4,
        ChipError = 5,
        Error = 6,
        KeyedDebitCard = 7,
        ChipReaderError = 8,
        UseChipReader = 9,
        UseMagneticStripe = 10,
        CardRemoved = 11,
        CardBlocked = 12,
        CardNotSupported = 13,
        BadCard = 14,
        CandidateListEmpty = 15,
        IssuerAuthenticationFailed = 16,
        CardDataEncryptionNotEnabled = 17,
        ApplicationBlocked = 18,
        MissingP2peKey = 19,
        PinRequiredAndCancelled = 20,
        ModelAndDriverMismatch = 21,
        ProgrammaticallyCancelled = 22,
        InvalidResponse = 23,
    }
}
