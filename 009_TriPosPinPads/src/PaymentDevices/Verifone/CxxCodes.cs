namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Two-character result codes of the C-series (EMV) replies, as the XPI pad's own
    /// CheckCxxResponseCode reads them.
    /// </summary>
    public static class CxxCodes
    {
        public const string Success = "00";
        public const string Timeout = "06";
        public const string Cancelled = "08";
        public const string ChipReaderError = "10";
        public const string UseChipReader = "20";
        public const string UseMagStripe = "21";
        public const string BadEmvData = "22";
        public const string RemovedCard = "23";
        public const string BlockedCard = "24";
        public const string NotSupportedCard = "25";
        public const string BadSwipeCard = "26";
        public const string EmptyCandidateList = "42";
        public const string FailedAuthentication = "91";
        public const string ServerRequest = "99";

        /// <summary>
        /// The callers do not show this code; it holds a value no numeric reply code takes.
        /// </summary>
        public const string Amount = "AM";
    }
}
