using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Class that supports low-level display calls operating in the XPI command structure.
    /// </summary>
    public class XpiDisplay : IDisplay, IPinPadDisplay
    {
        /// <summary>
        /// Every call wraps this transport in a new VerifoneXpiPinPadDisplay, so no display state
        /// carries over between calls.
        /// </summary>
        private readonly IPinPadTransport _transport;

        /// <summary>
        /// Initializes a new instance of the <see cref="XpiDisplay"/> class.
        /// </summary>
        /// <param name="transport">The transport.</param>
        public XpiDisplay(IPinPadTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Gets a value indicating whether [multi line supported].
        /// </summary>
        /// <value>
        /// <c>true</c> if [multi line supported]; otherwise, <c>false</c>.
        /// </value>
        public bool MultiLineSupported => true;

        /// <summary>
        /// Displays the message asynchronous.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>Task DisplayMessageAsync.</returns>
        /// <summary>
        /// Clears the screen by showing four empty lines.
        /// </summary>
        public async Task ClearAsync()
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            await display.DisplayTextAsync(string.Empty, -1, Guid.Empty).ConfigureAwait(false);
        }

        public async Task DisplayMessageAsync(string text, Guid requestGuid)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            // The display time is fixed at 10000 ms.
            await display.DisplayTextAsync(text, 10000, requestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Displays the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="requestGuid">The request guid.</param>
        /// <returns>Task DisplayTextAsync.</returns>
        public async Task DisplayTextAsync(string text, Guid requestGuid)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            await display.DisplayTextAsync(text, 10000, requestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Displays the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="requestGuid">The request guid.</param>
        public async Task DisplayTextAsync(string text, int timeout, Guid requestGuid)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            // The display time is the supplied timeout.
            await display.DisplayTextAsync(text, timeout, requestGuid).ConfigureAwait(false);
        }

        public async Task DisplayMultiLineTextAsync(List<string> text, int timeout, Guid requestGuid)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            // As with DisplayTextAsync, the supplied timeout is used.
            await display.DisplayMultiLineTextAsync(text, timeout, requestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Scrolls the en array of text strings.
        /// </summary>
        /// <param name="scrollingData">The scrolling data.</param>
        /// <param name="requestGuid">The request unique identifier.</param>
        public async Task ScrollAsync(ScrollingDisplayData scrollingData, Guid requestGuid)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            await display.ScrollAsync(scrollingData, requestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Re-formats the text to include spaces (instead of tabs/control characters) for downstream processing.
        /// Example: SPACESFORINVALIDCHARACTERS("PIN" & CHAR(9) & "PAD") = "PIN" & CHAR(32) & "PAD"
        /// Note: this string is sent to IPP350s for display.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string SpacesForInvalidCharacters(string text)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            return display.SpacesForInvalidCharacters(text);
        }

        /// <summary>
        /// Splits the text for display.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="maximumLength">Maximum length.</param>
        /// <param name="maximumCount">Maximum count.</param>
        /// <returns>An array of string.</returns>
        public string[] SplitTextForDisplay(string text, int maximumLength, int maximumCount, Guid requestGuid)
        {
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(_transport);
            return display.SplitTextForDisplay(text, maximumLength, maximumCount, requestGuid);
        }
    }
}
