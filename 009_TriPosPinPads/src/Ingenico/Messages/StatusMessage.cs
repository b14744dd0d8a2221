/*
 * Asks an Ingenico pin pad for its current screen state with the 11. request and maps the
 * two-digit code in the reply to StatusIndicator. GetAsync writes the request once, then reads up
 * to three packets, skipping those with an unexpected prefix. RebootMessage uses it to detect that
 * the device answers again after a reboot.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Extensions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class StatusMessage
    {
        private const int NonUserInputTimeout = 10000;
        private const string PinPadExceptionPrefix = "IngenicoRBA ";
        private const string PinPadExceptionNullResponse = " response is null";
        private const string PinPadExceptionInvalidLength = " response len=";
        private const string PinPadExceptionSuffix = " valid response not received";

        public IPinPadTransport Transport { get; set; }

        public StatusMessage(IPinPadTransport transport)
        {
            this.Transport = transport;
        }

        #region Public Methods

        public async Task<StatusIndicator> GetAsync()
        {
            // Only one request is written: a skipped packet is followed by another read, not
            // another request.
            await this.Transport.WritePacketAsync("11.").ConfigureAwait(false);
            for (int tryCount = 0; tryCount < 3; tryCount++)
            {
                var response = await this.Transport.ReadPacketAsync(NonUserInputTimeout).ConfigureAwait(false);
                // A null packet ends the method at once instead of using up one of the three
                // tries.
                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA 11. response is null");
                }
                // Packets shorter than five bytes (the 3-byte prefix plus two digits) are rejected
                // before the prefix is checked.
                if (response.Length < "11.".Length + 2)
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA 11. response len=" + response.Length);
                }
                var responseString = response.ToAsciiString();
                // Replies starting with 00. are accepted too and read the same way, with the two
                // digits right after the prefix. Other packets are logged and skipped.
                if (!responseString.StartsWith("11.") && !responseString.StartsWith("00."))
                {
                    Log.Warn("IngenicoRBA or IngenicoUPP StatusCommand=11. with the response=" + responseString);
                    continue;
                }
                var value = responseString.Substring("11.".Length, 2);
                // The digits are parsed as decimal: 11.99 gives Idle and 11.10 gives PleaseSign.
                // Non-digit characters make Convert.ToInt16 throw FormatException. A number not
                // listed in StatusIndicator is still cast without a check.
                return (StatusIndicator)Convert.ToInt16(value);
            }
            // Reached only after three packets with other prefixes.
            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA 11. valid response not received");
        }
        #endregion Public Methods

        public enum StatusIndicator
        {
            Offline = 0,
            SlideInsertTapCard = 1,
            TransactionType = 2,
            EnterPIN = 3,
            Amount = 4,
            Processing = 5,
            ApprovedDeclined = 6,
            BarcodeScan = 7,
            PleaseSign = 10,
            SignatureAccepted = 11,
            CardInputCapture = 12,
            CardInputDataAvailable = 13,
            SelectLanguage = 14,
            Advertising = 15,
            OfflineAdvertising = 16,
            Menu = 17,
            Textbox = 18,
            EMV = 19,
            WIC = 20,
            SmartCard = 21,
            BarcodeBulkScan = 22,
            SignatureCancelled = 23,
            Idle = 99
        }
    }
}
