/*
 * Parses the reply to a Z52 cardholder input prompt as soon as it is constructed: the
 * three-character type, then a two-character status, then the entered text. Cancelled, timed-out
 * and any other non-success status are raised as exceptions, so an instance that finishes
 * construction holds a success status and its text in InputData. The minimum and maximum entry
 * counts are kept only for the later length check.
 */
using System;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.CXPI
{
    public class PromptForInputResponse
    {
        private const string ResponseType = "Z52";
        private const int MinimumResponseLength = 3;
        private const string Timeout = "02";
        private const string Cancelled = "03";
        private const string SuccessfulResponseCode = "00";
        private const int StatusCodeIndex = 0;
        private const int StatusCodeLength = 2;
        private const int CardholderInputIndex = 2;

        private readonly int minimumEntries;
        private readonly int maximumEntries;

        public string InputData { get; set; }

        public PromptForInputResponse(byte[] byteArrayResponse, int minimumEntries, int maximumEntries)
        {
            string response = byteArrayResponse.ToAsciiString();
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z52 response is null");
            }
            if (response.Length < MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z52 invalid response length l=" + response.Length);
            }

            this.minimumEntries = minimumEntries;
            this.maximumEntries = maximumEntries;
            ParseResponseString(response);
        }

        public void ParseResponseString(string response)
        {
            if (!response.StartsWith(ResponseType))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z52 invalid response r=" + response.Substring(0, ResponseType.Length));
            }

            // For "Z5200123" the remainder is "00123", the status is "00" and the input is "123".
            string responseWithoutType = response.Substring(ResponseType.Length);
            string responseCode = responseWithoutType.Substring(StatusCodeIndex, StatusCodeLength);
            string cardholderInput = responseWithoutType.Substring(CardholderInputIndex);

            // Status 03 raises a PinPadException with the Cancelled code and 02 raises
            // TimeoutException, so callers can tell both apart from the generic error below.
            if (responseCode.StartsWith(Cancelled))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI Z52 cancelled response");
            }

            if (responseCode.StartsWith(Timeout))
            {
                throw new TimeoutException("Timed out requesting input from user.");
            }
            else if (!responseCode.Equals(SuccessfulResponseCode))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z52 responseCode = " + responseCode);
            }

            InputData = cardholderInput;
        }

        /// <summary>
        /// Returns false only when a positive minimum is not reached or a positive maximum is
        /// exceeded; zero or a negative value turns that limit off. A null InputData makes the
        /// lifted comparisons false, so the result is true. With limits 4 and 6, "123" gives false
        /// and "1234" gives true.
        /// </summary>
        public bool NoDataButInputWithinMinMaxEntries()
        {
            if (minimumEntries > 0 && InputData?.Length < minimumEntries)
            {
                return false;
            }

            if (maximumEntries > 0 && InputData?.Length > maximumEntries)
            {
                return false;
            }

            return true;
        }
    }
}
