/*
 * Converts a barcode response status code into a BarcodeReadResult: three codes give Success, one
 * gives Failure, and every other code gives Unknown.
 */
using TriPos.PinPads.Ingenico.Messages;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Extensions
{
    public static class ResponseMessageStatusCodeExtensions
    {
        public static BarcodeReadResult ToBarcodeReadResult(this BarcodeResponseMessageStatusCode.StatusCode statusCode)
        {
            var result = BarcodeReadResult.Unknown;
            switch (statusCode)
            {
                // Both overflow codes count as success, the same as NoError.
                case BarcodeResponseMessageStatusCode.StatusCode.NoError:
                case BarcodeResponseMessageStatusCode.StatusCode.BarcodeDataOverflow:
                case BarcodeResponseMessageStatusCode.StatusCode.BarcodeDataOverflowAfterBuild:
                    result = BarcodeReadResult.Success;
                    break;
                case BarcodeResponseMessageStatusCode.StatusCode.BarcodeDataReadError:
                    result = BarcodeReadResult.Failure;
                    break;
                // Any code without a case gives Unknown, not Failure. Only BarcodeDataReadError
                // gives Failure.
                default:
                    result = BarcodeReadResult.Unknown;
                    break;
            }

            return result;
        }
    }
}
