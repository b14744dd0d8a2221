using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Class to hold response from Card Data
    /// </summary>
    public class CardDataResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "81.";

        /// <summary>
        /// The expected response count
        /// </summary>
        private const int MinimumResponseFieldCount = 4;

        /// <summary>
        /// The successful
        /// </summary>
        private bool successful;

        /// <summary>
        /// Gets or sets the track1.
        /// </summary>
        /// <value>
        /// The track1.
        /// </value>
        public string Track1 { get; set; }

        /// <summary>
        /// Gets or sets the track2.
        /// </summary>
        /// <value>
        /// The track2.
        /// </value>
        public string Track2 { get; set; }

        /// <summary>
        /// Gets or sets the track3.
        /// </summary>
        /// <value>
        /// The track3.
        /// </value>
        public string Track3 { get; set; }

        /// <summary>
        /// Gets or sets the type of the card input.
        /// </summary>
        /// <value>
        /// The type of the card input.
        /// </value>
        public CardDataSource CardInputType { get; set; }

        /// <summary>
        /// Gets or sets the RFID data.
        /// </summary>
        /// <value>
        /// The RFID data.
        /// </value>
        public string RfidData { get; set; }

        /// <summary>
        /// Gets or sets the Verifone Secure Data.
        /// </summary>
        /// <value>
        /// The Verifone Secure Data.
        /// </value>
        public string VsdData { get; set; }

        /// <inheritdoc/>
        public override bool Successful => this.successful;

        /// <summary>
        /// Fields are track 1 (with the "81." prefix), track 2, track 3, the entry source character
        /// and Verifone Secure Data, with an optional extra field before VSD for "R".
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            this.successful = false;

            string receivedResponse = response.ToAsciiString();
            if (!this.ValidateCommandTypeAndLength(receivedResponse, Command, MinimumResponseFieldCount))
            {
                this.successful = false;
                return false;
            }

            string[] xpiFields = receivedResponse.Split(PinPadConstants.SeparatorField);
            // Only the first character of the source field is checked against the CardDataSource
            // values.
            if (!Enum.IsDefined(typeof(CardDataSource), (byte)xpiFields[3][0]))
            {
                this.successful = false;
                this.ErrorMessage = "VerifoneFA 81. invalid CardDatasource: " + xpiFields[3];
                return false;
            }

            int dataIndex = 4;
            // For source "R", a fourth field that is not "VSD=" data is RFID data, so VSD moves to
            // field five.
            if (xpiFields[3] == "R" && xpiFields.Length > dataIndex && !xpiFields[dataIndex].StartsWith("VSD="))
            {
                dataIndex = 5;
            }

            if (xpiFields[3] == "R" || xpiFields[3] == "N")
            {
                // The first three characters are the command prefix, not track data.
                this.Track1 = xpiFields[0].Substring(3);
                this.Track2 = xpiFields[1];
                this.Track3 = xpiFields[2];

                if (dataIndex == 5)
                {
                    this.RfidData = xpiFields[4];
                }
            }
            else
            {
                this.Track1 = xpiFields[0].Substring(3);
                this.Track2 = xpiFields[1];
                this.Track3 = xpiFields[2];
            }

            this.CardInputType = (CardDataSource)xpiFields[3][0];
            // The reply may have no field at the chosen index, which the four-field minimum
            // does not guarantee.
            if (xpiFields.Length <= dataIndex)
            {
                this.successful = false;
                this.ErrorMessage = "VerifoneFA 81. missing VSD data";
                return false;
            }

            this.VsdData = xpiFields[dataIndex];
            this.successful = true;
            return true;
        }
    }
}
