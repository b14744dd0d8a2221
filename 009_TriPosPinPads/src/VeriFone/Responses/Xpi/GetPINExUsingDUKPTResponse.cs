using System;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// Class to hold response from Get PIN
    /// </summary>
    public class GetPINExUsingDUKPTResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "73.";

        /// <summary>
        /// The x73 response000stat response length
        /// </summary>
        private const int X73Response00000Length = 5;

        /// <summary>
        /// The x73 response KSN length
        /// </summary>
        private const int X73ResponseMinimumKsnLength = 10;

        /// <summary>
        /// The x73 response pin block length
        /// </summary>
        private const int X73ResponsePinBlockLength = 16;

        /// <summary>
        /// The x73 response data length
        /// </summary>
        private const int X73ResponseMinimumDataLength = X73Response00000Length + X73ResponseMinimumKsnLength + X73ResponsePinBlockLength;

        /// <summary>
        /// Gets or sets the PIN block.
        /// </summary>
        /// <value>The PIN block.</value>
        public string PINBlock { get; set; }

        /// <summary>
        /// Gets or sets the key serial number.
        /// </summary>
        /// <value>The key serial number.</value>
        public string KeySerialNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GetPINExUsingDUKPTResponse"/> is eot.
        /// </summary>
        /// <value><c>true</c> if eot; otherwise, <c>false</c>.</value>
        public bool IsEndOfText { get; set; }

        /// <inheritdoc />
        public override bool Successful
        {
            // An end-of-text reply counts as success even though no PIN block or key serial number
            // was read.
            get
            {
                if (this.IsEndOfText)
                {
                    return true;
                }

                if (PINBlock.IsNullorWhitespace() || KeySerialNumber.IsNullorWhitespace())
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Parses the response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>true or false.</returns>
        public override bool ParseResponse(byte[] response)
        {
            string receivedResponse = response.ToAsciiString();
            if (receivedResponse == null)
            {
                this.ErrorMessage = "VerifoneFA 73. invalid response type: 73.";
                return false;
            }

            // The command prefix includes the trailing dot, so "73" alone does not match.
            if (!receivedResponse.StartsWith(Command))
            {
                // The prefix is cut to three characters so that no PIN data is written into the
                // message.
                this.ErrorMessage = "VerifoneFAXPI 73.invalid response, rsps=" + (receivedResponse.Length < 3 ? receivedResponse : receivedResponse.Substring(0, 3));
                return false;
            }

            string data = receivedResponse.Substring(Command.Length);
            // An EOT right after the prefix means the entry ended without a PIN block.
            if (data.StartsWith(PinPadTransport.StringEot))
            {
                this.IsEndOfText = true;
            }
            else
            {
                // The minimum of 31 is 5 status characters, 10 key serial number characters and 16
                // PIN block characters; it is compared against the whole reply, prefix included.
                if (receivedResponse.Length < X73ResponseMinimumDataLength)
                {
                    this.ErrorMessage = ErrorMessages.InvalidPindPadResponse + " : VerifoneFAXPI 73. invalid response count: " + receivedResponse.Length + " expected: " + X73ResponseMinimumDataLength;
                    return false;
                }

                // The PIN block is always the last 16 characters, whatever the key serial number
                // length.
                this.PINBlock = data.Substring(data.Length - X73ResponsePinBlockLength);
                // The key serial number is whatever lies between the 5 status characters and the
                // PIN block. For 40 data characters it is 40 - 5 - 16 = 19 characters long.
                this.KeySerialNumber = data.Substring(X73Response00000Length, data.Length - X73Response00000Length - X73ResponsePinBlockLength);
            }

            return true;
        }
    }
}
