/*
 * Builds the S14 display request string. It is the command, then at most four lines of text each
 * cut to 16 characters and followed by the field separator, then an optional five-digit timeout.
 * Lines past the fourth are dropped, and a negative timeout leaves the timeout field out.
 */
using System.Collections.Generic;
using System.Text;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class DisplayMessagesCommand
    {
        private readonly List<string> linesOfText;

        private readonly int displayTimeout;

        public const string Command = "S14";

        private const int MaxLinesOfTextForDisplay = 4;

        private const int MaxCharsPerLineForDisplay = 16;

        /// <summary>
        /// The caller's list is kept by reference, so changes made to it before CreateRequestString
        /// show up in the request. A null list fails when its Count is read.
        /// </summary>
        public DisplayMessagesCommand(List<string> text, int timeout)
        {
            linesOfText = text;
            displayTimeout = timeout;
        }

        /// <summary>
        /// Example: lines "APPROVED" and "THANK YOU FOR SHOPPING" with timeout 30 give
        /// "S14APPROVED&lt;FS&gt;THANK YOU FOR SH&lt;FS&gt;00030".
        /// </summary>
        public string CreateRequestString()
        {
            var request = new StringBuilder(Command);

            var allowedLinesOfTextForDisplay = GetAllowedLinesOfTextForDisplay(linesOfText);
            TruncateEachLineToMaxCharsForDisplay(allowedLinesOfTextForDisplay, request);

            DetermineDisplayTimeout(displayTimeout, request);

            return request.ToString();
        }

        private List<string> GetAllowedLinesOfTextForDisplay(List<string> linesOfTextFromRequest)
        {
            // Up to four lines returns the same list object; otherwise a new list of the first
            // four is made.
            if (linesOfTextFromRequest.Count <= MaxLinesOfTextForDisplay)
            {
                return linesOfTextFromRequest;
            }

            var allowedLinesOfTextForDisplay = new List<string>();
            for (int i = 0; i < MaxLinesOfTextForDisplay; i++)
            {
                allowedLinesOfTextForDisplay.Add(linesOfTextFromRequest[i]);
            }

            return allowedLinesOfTextForDisplay;
        }

        private void TruncateEachLineToMaxCharsForDisplay(List<string> allowedLinesOfTextForDisplay, StringBuilder request)
        {
            foreach (var lineOfText in allowedLinesOfTextForDisplay)
            {
                var truncatedLineOfText = lineOfText;
                if (truncatedLineOfText.Length > MaxCharsPerLineForDisplay)
                {
                    truncatedLineOfText = truncatedLineOfText.Substring(0, MaxCharsPerLineForDisplay);
                }

                request.Append(truncatedLineOfText);
                request.Append(PinPadTransport.StringFs);
            }
        }

        private void DetermineDisplayTimeout(int timeout, StringBuilder request)
        {
            // Zero is sent as "00000". Values above 99999 are capped so the field stays five
            // digits, e.g. 123456 becomes "99999".
            if (timeout >= 0)
            {
                if (timeout > 99999)
                {
                    timeout = 99999;
                }

                request.AppendFormat("{0:D5}", timeout);
            }
        }
    }
}
