using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// This class handles an Beep, LED and Tone response.
    /// </summary>
    public class OptionalFlagsResponse : ResponseBase
    {
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedResponseCount = 1;

        /// <summary>
        /// D25 returns a two-character status, unlike the "1" used by the form replies.
        /// </summary>
        private const string SuccessValue = "00";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "D25";

        /// <summary>
        ///   Gets or sets the RET_VAL.
        /// </summary>
        /// <value>
        ///   The RET_VAL.
        /// </value>
        public string RetVal { get; set; }

        public override bool Successful
        {
            get
            {
                return this.RetVal == OptionalFlagsResponse.SuccessValue;
            }
        }

        /// <summary>
        /// The status is everything after "D25"; there is no separator before it.
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            string receivedResponse = response.ToAsciiString();

            // A field count of one means the reply is just the command and status run together.
            if (!this.ValidateCommandTypeAndLength(receivedResponse, Command, ExpectedResponseCount))
            {
                return false;
            }

            this.RetVal = receivedResponse.Substring(Command.Length);

            if (this.RetVal != SuccessValue)
            {
                this.ErrorMessage = "VerifoneFA D25 response returnValue=" + this.RetVal;
                return false;
            }

            return true;
        }
    }
}
