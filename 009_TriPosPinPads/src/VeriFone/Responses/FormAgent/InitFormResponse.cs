using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// This class handles an Result response.
    /// </summary>
    public class InitFormResponse : ResponseBase
    {
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedResponseCount = 2;

        private const string SuccessValue = "1";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XIFM";

        /// <summary>
        /// Gets or sets the RET_VAL.
        /// </summary>
        /// <value>The RET_VAL.</value>
        public string RetVal { get; set; }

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

            if (!ValidateCommandTypeAndLength(responseString, Command, ExpectedResponseCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(PinPadConstants.SeparatorField);
            // Parsing succeeds for any return value; only "1" makes Successful true.
            this.RetVal = xpiFields[1];
            return true;
        }
    }
}
