/*
 * Polls an Ingenico pin pad for its EMV status over the pin pad transport and turns the reply into
 * an IngenicoEmvStatus. TryGetEmvStatus calls SendStatusCommand up to five times. Each call writes
 * one 33.01. request and reads one reply through ReadStatusCommandResponse. That method checks the
 * reply, splits it on the field separator and hands the second field to ParseStatusFieldsToStruct,
 * which slices it at fixed positions. Received is set only after a reply with the 33.01. prefix
 * has been parsed. The methods share no state and work only with the transport passed in.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Extensions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico.EmvStatus
{
    public static class GetIngenicoEmvStatus
    {
        private const string PinPadExceptionPrefix = "IngenicoRBA ";
        private const string PinPadExceptionResponseNull = " response is null";
        private const string PinPadExceptionInvalidResponseLength = " invalid response length l=";
        private const string PinPadExceptionInvalidResponse = " invalid response r=";

        /// <summary>
        /// Retries only while replies are skipped. Under ignoreOtherMessages, a reply with another
        /// prefix comes back as an empty status with Received false, and the loop sends the request
        /// again. Exceptions from SendStatusCommand are not caught, so a null or malformed reply
        /// ends the loop at once. After five unreceived attempts the last empty status is returned,
        /// so callers must check Received.
        /// </summary>
        public static async Task<IngenicoEmvStatus> TryGetEmvStatus(bool ignoreOtherMessages, IPinPadTransport transport)
        {
            var emvStatus = new IngenicoEmvStatus();
            for (var i = 0; i < 5; i++)
            {
                emvStatus = await SendStatusCommand(ignoreOtherMessages, transport).ConfigureAwait(false);
                if (emvStatus.Received)
                    break;
            }
            return emvStatus;
        }

        public static async Task<IngenicoEmvStatus> SendStatusCommand(bool ignoreOtherMessages, IPinPadTransport transport)
        {
            // The request is the 33.01. prefix, then the characters 00, 0 and 0, two field
            // separators, U, and two more field separators. The pieces are kept as written and are
            // not interpreted here.
            var command = "33.01.";
            command += "00";
            command += "0";
            command += "0";
            command += PinPadTransport.StringFs;
            command += PinPadTransport.StringFs;
            command += "U";
            command += PinPadTransport.StringFs;
            command += PinPadTransport.StringFs;
            // Exactly one packet is read per request written. Under ignoreOtherMessages, a packet
            // with another prefix uses up this attempt.
            await transport.WritePacketAsync(command).ConfigureAwait(false);
            var emvStatus = await ReadStatusCommandResponse(ignoreOtherMessages, transport).ConfigureAwait(false);
            return emvStatus;
        }

        public static async Task<IngenicoEmvStatus> ReadStatusCommandResponse(bool ignoreOtherMessages, IPinPadTransport transport)
        {
            // Waits for one packet with the 10000 timeout declared below. A null result becomes a
            // PinPadException rather than a retry.
            var result = await transport.ReadPacketAsync(NonUserInputTimeout).ConfigureAwait(false);
            if (result == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA 33.01. response is null");
            }
            var response = result.ToAsciiString();
            // The check counts bytes of the raw packet. Fewer than 8 (six for 33.01. plus two) is
            // rejected before any prefix test, even when ignoreOtherMessages is set.
            if (result.Length < "33.01.".Length + "00".Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA 33.01. invalid response length l=" + result.Length + " invalid response r=" + response);
            }
            if (!response.StartsWith("33.01."))
            {
                if (ignoreOtherMessages)
                {
                    return new IngenicoEmvStatus();
                }

                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA 33.01. invalid response r=" + response);
            }
            // values[1] is the text after the first field separator, so a reply with no separator
            // makes this index throw.
            var values = response.Split(PinPadTransport.StringFs, StringSplitOptions.None);
            var emvStatus = ParseStatusFieldsToStruct(values[1]);
            emvStatus.Received = true;
            return emvStatus;
        }

        private const int NonUserInputTimeout = 10000;

        /// <summary>
        /// Slices the status field by fixed offsets: two characters for TransactionCode, then one
        /// character per flag at offsets 2 through 34. s must therefore hold at least 35
        /// characters, or Substring throws ArgumentOutOfRangeException. Values stay as strings, and
        /// no flag is checked or converted here.
        /// </summary>
        private static IngenicoEmvStatus ParseStatusFieldsToStruct(string s)
        {
            IngenicoEmvStatus emvStatus = new IngenicoEmvStatus()
            {
                TransactionCode = s.Substring(0, 2),
                ChipCardInsertionStatus = s.Substring(2, 1),
                EmvProcessStarted = s.Substring(3, 1),
                EmvProcessCompleted = s.Substring(4, 1),
                HowLanguageSelected = s.Substring(5, 1),
                HowApplicationSelected = s.Substring(6, 1),
                ApplicationConfirmation = s.Substring(7, 1),
                RewardRequestReceived = s.Substring(8, 1),
                PaymentTypeRequestReceived = s.Substring(9, 1),
                AmountConfirmation = s.Substring(10, 1),
                LastPinTry = s.Substring(11, 1),
                OfflinePinEntered = s.Substring(12, 1),
                AccountTypeSelected = s.Substring(13, 1),
                AuthorizationRequestSent = s.Substring(14, 1),
                AuthorizationResponseReceived = s.Substring(15, 1),
                AuthorizationConfirmationRequestSent = s.Substring(16, 1),
                TransactionCancelled = s.Substring(17, 1),
                CardReadability = s.Substring(18, 1),
                CardOrAppBlocked = s.Substring(19, 1),
                ErrorOrIncompletionDetected = s.Substring(20, 1),
                PrematureCardRemoval = s.Substring(21, 1),
                CardNotSupported = s.Substring(22, 1),
                MacVerification = s.Substring(23, 1),
                PostConfirmationWaitStarted = s.Substring(24, 1),
                SignatureRequestStarted = s.Substring(25, 1),
                TransactionPreparationResponseSent = s.Substring(26, 1),
                EmvFlowSuspended = s.Substring(27, 1),
                OnlinePinEntryRequested = s.Substring(28, 1),
                EmvCurrentStep = s.Substring(29, 1),
                ContactlessTransactionStarted = s.Substring(30, 1),
                ContactlessErrorFlag = s.Substring(31, 1),
                EmvCashback = s.Substring(32, 1),
                ContactlessStatus = s.Substring(33, 1),
                ContactlessError = s.Substring(34, 1)
            };
            return emvStatus;
        }
    }

    
}
