using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the add list box item response.
    /// </summary>
    public class AddListBoxItemResponse : ResponseBase
    {
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedResponseCount = 2;

        private const string SuccessValue = "1";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XALI";

        /// <summary>
        /// Gets or sets the RET_VAL.
        /// </summary>
        /// <value>The RET_VAL.</value>
        public string RetVal { get; set; }

        /// <summary>
        /// The reply is considered successful only when the return value is exactly "1".
        /// </summary>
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
            // Parsing succeeds whatever the return value is; callers read Successful for the
            // device result.
            this.RetVal = xpiFields[1];
            return true;
        }
    }
}
