/*
 * Drives a VeriFone XPI pin pad screen with S14 packets. Each packet holds four text fields, each
 * followed by the transport's field separator, and then an optional five-digit timeout. Packets
 * are written to the transport without reading a reply. DisplayTextAsync wraps one string into up
 * to four 16-character lines with SplitTextForDisplay, while DisplayMultiLineTextAsync takes the
 * caller's lines directly; both fill unused lines with a single space. Overloads without a timeout
 * pass -1, which leaves the timeout field off. Derived displays override these virtual methods and
 * reuse Transport and DeviceNumber.
 */
namespace TriPos.PinPads.Display
{
    using Shared.Common;
    using Shared.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using Transport;

    public partial class VerifoneXpiPinPadDisplay : IPinPadDisplay
    {
        private const string S14Command = "S14";
        public IPinPadTransport Transport { get; }

        protected string DeviceNumber { get; set; }

        public VerifoneXpiPinPadDisplay(IPinPadTransport transport)
        {
            Transport = transport;
        }

        /// <summary>
        /// DisplayMessageAsync
        /// Displays the text without a display timeout.
        /// </summary>
        public virtual Task DisplayMessageAsync(string text, Guid requestGuid)
        {
            return DisplayTextAsync(text, -1, requestGuid);
        }

        public virtual Task DisplayTextAsync(string text, Guid requestGuid)
        {
            return DisplayTextAsync(text, -1, requestGuid);
        }

        /// <summary>
        /// Each entry goes on its own line; the screen takes four lines of 16 characters, so
        /// longer lines are cut and lines past the fourth are dropped.
        /// </summary>
        public virtual async Task DisplayMultiLineTextAsync(List<string> text, int timeout, Guid requestGuid)
        {
            var request = new StringBuilder(S14Command);
            int i;
            for (i = 0; i < text.Count && i < 4; i++)
            {
                // Each line is filtered to printable ASCII before the cut, so the 16 counts
                // filtered characters.
                var line = SpacesForInvalidCharacters(text[i]) ?? " ";
                request.Append(line.Length > 16 ? line.Substring(0, 16) : line);
                request.Append(PinPadTransport.StringFs);
            }
            // Pads the packet to exactly four fields: with two lines given, two more fields each
            // hold one space.
            for (; i < 4; i++)
            {
                request.Append(" ");
                request.Append(PinPadTransport.StringFs);
            }
            DetermineDisplayTimeout(timeout, request);
            await Transport.WritePacketAsync(request.ToString());
        }

        public virtual Task ScrollAsync(ScrollingDisplayData scrollingData, Guid requestGuid)
        {
            throw new NotSupportedException("Scrolling display is not supported by the VeriFone XPI display.");
        }

        public virtual async Task DisplayTextAsync(string text, int timeout, Guid requestGuid)
        {
            // Lines from SplitTextForDisplay are used as returned; only the limit of four is
            // applied here.
            var textList = SplitTextForDisplay(text, 16, 4, requestGuid);

            var request = new StringBuilder(S14Command);
            int i;
            for (i = 0; i < textList.Length && i < 4; i++)
            {
                request.Append(textList[i]);
                request.Append(PinPadTransport.StringFs);
            }
            for (; i < 4; i++)
            {
                request.Append(" ");
                request.Append(PinPadTransport.StringFs);
            }
            DetermineDisplayTimeout(timeout, request);
            await Transport.WritePacketAsync(request.ToString());
        }

        protected void DetermineDisplayTimeout(int timeout, StringBuilder request)
        {
            // A negative timeout adds nothing. Otherwise the value is capped and zero-padded to
            // five digits: 300 gives "00300", 150000 gives "99999" and 0 gives "00000".
            if (timeout >= 0)
            {
                if (timeout > 99999)
                    timeout = 99999;
                request.AppendFormat("{0:D5}", timeout);
            }
        }

        public string SpacesForInvalidCharacters(string text)
        {
            var builder = new StringBuilder();
            // Each character outside space through tilde, except line feed, becomes one space, so
            // the length is unchanged.
            foreach (var textCharacter in text)
            {
                if ((textCharacter < ' ' || textCharacter > '~') && !IsLineBreakCharacter(textCharacter))
                    builder.Append(' ');
                else
                    builder.Append(textCharacter);
            }

            return builder.ToString();
        }

        public string[] SplitTextForDisplay(string text, int maximumLength, int maximumCount, Guid requestGuid)
        {
            var displayList = new List<string>();
            if (!string.IsNullOrWhiteSpace(text))
            {
                var lines = text.Split(new[] { '\u0015' });
                if (lines.Length > 1)
                {
                    foreach (var line in lines)
                    {
                        displayList.Add(SpacesForInvalidCharacters(line));
                    }
                }
                else
                {
                    text = SpacesForInvalidCharacters(text);

                    if (text.Length <= maximumLength)
                    {
                        // If it's not longer than the maximum length just return the array with it in it
                        displayList.Add(text);
                    }
                    else
                    {
                        // The text is longer the the maximum length, so break it up by word into at most maximumCount lines
                        lines = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        var wordsIndex = 0;
                        string overflow = null;
                        // At most maximumCount lines are built, and any words still left after
                        // that are dropped.
                        for (var lineCount = 0; lineCount < maximumCount; lineCount++)
                        {
                            StringBuilder displayLine;

                            if (string.IsNullOrEmpty(overflow))
                                displayLine = new StringBuilder();
                            else
                            {
                                displayLine = new StringBuilder(overflow);
                                overflow = null;
                            }
                            // A line always starts with one word or with the carried overflow,
                            // even when that alone is too long.
                            if (displayLine.Length == 0 && wordsIndex < lines.Length)
                                displayLine.Append(lines[wordsIndex++]);
                            // Words are joined while the line, a space and the next word still
                            // fit. With a limit of 16, "Please insert or swipe your card" gives
                            // "Please insert or" (16) and "swipe your card" (15).
                            while (wordsIndex < lines.Length &&
                                (displayLine.Length + 1 + lines[wordsIndex].Length <= maximumLength))
                            {
                                displayLine.Append(" ");
                                displayLine.Append(lines[wordsIndex++]);
                            }
                            if (displayLine.Length > 0)
                            {
                                // Only an over-long starting word or overflow can pass the limit.
                                // Its tail starts the next line, so a 20-letter word yields 16
                                // letters and then 4.
                                if (displayLine.Length > maximumLength)
                                {
                                    overflow = displayLine.Substring(maximumLength);
                                    displayLine = displayLine.Remove(maximumLength, displayLine.Length - maximumLength);
                                }
                                displayList.Add(displayLine.ToString());
                            }
                        }
                    }
                }
            }

            return displayList.ToArray();
        }
        private bool IsLineBreakCharacter(char textCharacter)
        {
            return textCharacter.Equals('\n');
        }
    }
}
