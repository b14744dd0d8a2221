using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the display image at response.
    /// </summary>
    public class DisplayImageAtResponse : ResponseBase
    { 
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedResponseCount = 3;

        private const string SuccessValue = "1";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XDIA";

        /// <summary>
        /// Gets or sets the RET_VAL.
        /// </summary>
        /// <value>The RET_VAL.</value>
        public string RetVal { get; set; }

        /// <summary>
        /// Gets or sets the RET_VAL_ST RING.
        /// </summary>
        /// <value>The RET_VAL_ST RING.</value>
        public string RetValString { get; set; }

        public override bool Successful
        {
            get
            {
                return this.RetVal == "1";
            }
        }

        /// <summary>
        /// Fields are command, return value and return text; parsing succeeds whatever the return
        /// value.
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            if (!ValidateCommandTypeAndLength(responseString, Command, ExpectedResponseCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(PinPadConstants.SeparatorField);
            this.RetVal = xpiFields[1];
            this.RetValString = xpiFields[2];
            return true;
        }
    }
}
