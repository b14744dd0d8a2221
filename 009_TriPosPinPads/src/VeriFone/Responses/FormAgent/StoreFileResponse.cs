/*
 * Parses an SFL reply to a file store: field 1 is the return value and an optional field 2 is a
 * message, which is searched for the word REBOOT.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class StoreFileResponse : ResponseBase
    {
        private const int ExpectedResponseCount = 3;
        private const string SuccessValue = "1";
        private const string Command = "SFL";
        private const int StoreFileResponseMessageIndex = 2;

        public string RetVal { get; set; }
        public string RetValString { get; set; }

        /// <summary>
        /// The message is upper-cased before the search, so "rebooting" also counts; null or blank
        /// text gives false.
        /// </summary>
        public bool FileWriteCausedReboot => !string.IsNullOrWhiteSpace(RetValString) && RetValString.ToUpper().Contains("REBOOT");

        public override bool Successful => RetVal == SuccessValue;

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();
            if (!ValidateCommandTypeAndLength(responseString, Command, ExpectedResponseCount))
            {
                return false;
            }
            string[] responseFields = responseString.Split(DelimKey);
            RetVal = responseFields[1];
            // Field 2 is read only when present, so a two-field reply leaves RetValString null.
            if (responseFields.Length > StoreFileResponseMessageIndex)
            {
                RetValString = responseFields[2];
            }

            return true;
        }
    }
}
