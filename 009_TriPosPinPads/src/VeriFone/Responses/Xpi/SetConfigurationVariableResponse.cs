using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// This class handles an Set Variable response.
    /// </summary>
    public class SetConfigurationVariableResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "M41";

        /// <summary>
        /// The minimum response field count
        /// </summary>
        private const int MinResponseFieldCount = 2;

        private const string SuccessValue = "1";

        /// <summary>
        /// Success is judged on the last value read during parsing.
        /// </summary>
        public override bool Successful
        {
            get
            {
                return this.RetVal == "1";
            }
        }

        /// <summary>
        ///  Gets or sets the RET_VAL.
        /// </summary>
        /// <value>
        ///  The RET_VAL.
        /// </value>
        public string RetVal { get; set; }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            if (!this.ValidateCommandTypeAndLength(responseString, Command, MinResponseFieldCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(TriPos.Shared.PinPadConstants.SeparatorField);
            // Every field after the command is a status, one per variable set; the first that is
            // not "1" stops the loop.
            for (int i = 1; i < xpiFields.Length; i++)
            {
                // check for errors, should only be two response params
                this.RetVal = xpiFields[i];

                if (this.RetVal != SuccessValue)
                {
                    this.ErrorMessage = "VerifoneFA M41 response was unsuccessful field index=" + i + " field value=" + xpiFields[i];
                    return false;
                }
            }

            // When the reply has no status fields this compares a value left from an earlier
            // parse.
            return this.RetVal == "1";
        }
    }
}
