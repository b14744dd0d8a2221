/*
 * Checks the reply to an XSETVAR request, in which every field after the command must be the
 * success value 1. Parsing stops at the first other value, records its field index and value in
 * ErrorMessage, and leaves that value in RetVal, so Successful reflects the last field examined.
 */
using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the set config variable response.
    /// </summary>
    public class SetConfigVariableResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XSETVAR";

        /// <summary>
        /// The minimum response field count
        /// </summary>
        private const int MinResponseFieldCount = 2;

        private const string SuccessValue = "1";

        /// <inheritdoc />
        public override bool Successful
        {
            get
            {
                return this.RetVal == "1";
            }
        }

        /// <summary>
        /// Gets or sets the RET_VAL.
        /// </summary>
        /// <value>The RET_VAL.</value>
        public string RetVal { get; set; }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            if (!this.ValidateCommandTypeAndLength(responseString, Command, MinResponseFieldCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(PinPadConstants.SeparatorField);
            // Example: fields 1 then 0 pass index 1 and fail at index 2 with RetVal set to 0;
            // fields 1 and 1 run to the end and return true.
            for (int i = 1; i < xpiFields.Length; i++)
            {
                this.RetVal = xpiFields[i];

                if (this.RetVal != SuccessValue)
                {
                    this.ErrorMessage = "VerifoneFA XSETVAR response was unsuccessful field index=" + i + " field value=" + xpiFields[i];
                    return false;
                }
            }

            return this.RetVal == "1";
        }
    }
}
