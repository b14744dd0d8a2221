/*
 * Carries the status of a barcode reply that Receive treats as an error, so callers such as
 * GetBarcodeDataAsync can map it.
 */
using System;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class BarcodeResponseException : Exception
    {
        public BarcodeResponseException(BarcodeResponseMessageStatusCode.StatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        #region Properties
        public BarcodeResponseMessageStatusCode.StatusCode StatusCode { get; set; }
        #endregion Properties
    }
}
