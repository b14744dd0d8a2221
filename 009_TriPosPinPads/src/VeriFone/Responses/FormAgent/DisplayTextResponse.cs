using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the display text response.
    /// </summary>
    public class DisplayTextResponse : ResponseBase
    {
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedResponseCount = 4;

        private const string SuccessValue = "1";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XDTX";
        
        /// <summary>
        /// Gets or sets the RET_VAL.
        /// </summary>
        /// <value>The RET_VAL.</value>
        public string RetVal { get; set; }

        /// <summary>
        ///   Gets or sets the NEW_X.
        /// </summary>
        /// <value>
        ///   The NEW_X.
        /// </value>
        public int NewX { get; set; }

        /// <summary>
        ///   Gets or sets the NEW_Y.
        /// </summary>
        /// <value>
        ///   The NEW_Y.
        /// </value>
        public int NewY { get; set; }
        
        /// <inheritdoc />
        public override bool Successful
        {
            get
            {
                return this.RetVal == "1";
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            // An empty reply is treated as success and sets RetVal to "1" without reading
            // coordinates.
            if (responseString.Length == 0)
            {
                this.RetVal = "1";
                return true;
            }

            if (!this.ValidateCommandTypeAndLength(responseString, Command, ExpectedResponseCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(PinPadConstants.SeparatorField);
            this.RetVal = xpiFields[1];
            // NEW_X and NEW_Y must be integers, or int.Parse throws.
            this.NewX = int.Parse(xpiFields[2]);
            this.NewY = int.Parse(xpiFields[3]);
            return true;
        }
    }
}
