using System;
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// This class handles an Get Manual Card Data response.
    /// </summary>
    public class GetManualCardDataResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XGCD";

        /// <summary>
        /// The XGCD Minimum response field count
        /// </summary>
        private const int MinimumResponseFieldCount = 3;

        /// <summary>
        /// The index of the field where the PAN is placed.
        /// </summary>
        private const int CardDataPanIndex = 0;

        /// <summary>
        /// The index of the field where the Expiry Date is placed.
        /// </summary>
        private const int CardDataExpiryIndex = 1;

        /// <summary>
        /// The index of the field where the CVV is placed.
        /// </summary>
        private const int CardDataCvvIndex = 2;

        /// <summary>
        /// The index of the field where the Verifone Secure Data is placed.
        /// </summary>
        private const int VsdDataIndex = 3;

        /// <summary>
        /// The XGCD response retval index
        /// </summary>
        private const int RetValIndex = 1;

        /// <summary>
        /// The card data separator
        /// </summary>
        private const char CardDataSeparator = '|';

        /// <summary>
        /// The index of the field where the data is placed.
        /// </summary>
        private const int CardDataIndex = 2;

        private const string SuccessValue = "1";

        /// <summary>
        /// Gets or sets the full XPI return value.
        /// </summary>
        /// <value>The xpi result.</value>
        public string RetVal { get; set; }

        /// <summary>
        /// Gets or sets the PAN.
        /// </summary>
        /// <value>The PAN.</value>
        public string Pan { get; set; }

        /// <summary>
        /// Gets or sets the Expiry Date.
        /// </summary>
        /// <value>The Expiry Date.</value>
        public string ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets the CVV.
        /// </summary>
        /// <value>The CVV.</value>
        public string Cvv { get; set; }

        /// <summary>
        /// Gets or sets the Verifone Secure Data.
        /// </summary>
        /// <value>The Verifone Secure Data.</value>
        public string VsdData { get; set; }

        public override bool Successful
        {
            get
            {
                return this.RetVal == SuccessValue;
            }
        }

        /// <summary>
        /// Fields are command, return value, pipe-joined card data "PAN|expiry|CVV", then Verifone
        /// Secure Data.
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            // Interpret the pin pad response.
            string responseString = response.ToAsciiString();

            if (!ValidateCommandTypeAndLength(responseString, Command, MinimumResponseFieldCount))
            {
                return false;
            }

            string[] splitResponse = responseString.Split(TriPos.Shared.PinPadConstants.SeparatorField);

            this.RetVal = splitResponse[RetValIndex];
            // A cancelled entry still returns true; RetVal and ErrorMessage tell the caller what
            // happened, and no card fields are set.
            if (splitResponse[CardDataIndex].Contains("CANCELLED"))
            {
                this.ErrorMessage = "VerifoneFA XGCD user cancelled entry";
                return true;
            }

            // The card data field needs at least two pipes, or reading the CVV index throws.
            string[] cardData = splitResponse[CardDataIndex].Split(CardDataSeparator);
            this.Pan = cardData[CardDataPanIndex];
            this.ExpiryDate = cardData[CardDataExpiryIndex];
            this.Cvv = cardData[CardDataCvvIndex];
            // Field three is read only when present, since the minimum check only guarantees three
            // fields; a reply without it leaves VsdData unset.
            this.VsdData = splitResponse.Length > VsdDataIndex ? splitResponse[VsdDataIndex] : null;

            return true;
        }
    }
}
