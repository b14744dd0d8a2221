namespace TriPos.Shared.Common
{
    /// <summary>
    /// Defined for use in EmvBarcodePaymentService.cs and ScanBarcodeRequestDto.cs
    /// </summary>
    public enum BarcodeReadResult
    {
        /// <summary>
        /// Used to represent the PPAPI BarcodeReadResult.Success result.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Used to represent the PPAPI BarcodeReadResult.Failure result.
        /// </summary>
        Failure = 1,

        /// <summary>
        /// Used to represent the PPAPI BarcodeReadResult.BarcodeDataReadError result.
        /// </summary>
        BarcodeDataReadError = 2
    }
}
