/*
 * Checks host response codes with the ISO 8583 format test, and can overwrite a host response's
 * code with the value of the authorization response code EMV tag.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;
using System;
using TriPos.Shared.Extensions;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic
{
    public static class HostResponseCodeChecker
    {
        public static bool IsHostResponseCodeValidForReceipt(IHostResponse hostResponse)
        {
            // Returns false for a null response or a null, empty or whitespace code; the format
            // test runs only after that.
            return !string.IsNullOrWhiteSpace(hostResponse?.HostResponseCode) &&
                   hostResponse.HostResponseCode.IsIso8583Format();
        }

        public static void ReplaceHostResponseCodeWithTag8AValueIfValid(TlvCollection postHostProcessingTagsForPinPad, IHostResponse hostResponse)
        {
            if (hostResponse == null)
            {
                throw new ArgumentNullException(nameof(hostResponse));
            }

            // A null collection or a missing tag leaves the host code as it was, and so does a tag
            // value that fails the format test.
            if (postHostProcessingTagsForPinPad == null || !postHostProcessingTagsForPinPad.ContainsKey(EmvTag.AuthorisationResponseCode))
            {
                return;
            }

            var responseCode = postHostProcessingTagsForPinPad[EmvTag.AuthorisationResponseCode].ToAsciiString();
            if (responseCode.IsIso8583Format())
            {
                hostResponse.HostResponseCode = responseCode;
            }
        }
    }
}
