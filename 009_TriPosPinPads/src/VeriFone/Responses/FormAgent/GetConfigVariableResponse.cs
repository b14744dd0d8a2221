/*
 * Turns a configuration-variable reply into an ordered name-to-value table: every field after the
 * command is split at '=' and stored in reply order. A field with no '=' is logged as a warning
 * and kept with a null value. Successful needs at least one stored entry.
 */
using System;
using System.Collections.Specialized;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the get config variable response.
    /// </summary>
    public class GetConfigVariableResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XGETVAR";

        /// <summary>
        /// The XgetVar Minimum response field count
        /// </summary>
        private const int XgetVarMinimumResponseFieldCount = 2;

        /// <summary>
        /// Gets or sets the variables.
        /// </summary>
        /// <value>The variables.</value>
        public OrderedDictionary Variables { get; internal set; }

        public override bool Successful
        {
            get
            {
                return this.Variables != null && this.Variables.Count > 0;
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            // Interpret the pin pad response.
            string responseString = response.ToAsciiString();

            if (!ValidateCommandTypeAndLength(responseString, Command, XgetVarMinimumResponseFieldCount))
            {
                return false;
            }

            string[] splitResponse = responseString.Split(PinPadConstants.SeparatorField);

            // Capacity is the count of fields after the command; each parse replaces the earlier
            // table.
            this.Variables = new OrderedDictionary(splitResponse.Length - 1);
            for (int i = 1; i < splitResponse.Length; i++)
            {
                // Parse the response.
                string[] pair = splitResponse[i].Split('=');

                // Example: fields A=1 and B give A mapped to "1" and B mapped to null, with
                // fieldIndex=1 in the warning for B. Text after a second '=' in a field is
                // dropped.
                if (pair.Length < 2)
                {
                    Log.Warn(string.Format("VerifoneFA XGETVAR response fieldIndex={0} field={1}", i - 1, splitResponse[i]));
                    this.Variables.Add(pair[0], null);
                    continue;
                }

                // OrderedDictionary.Add throws ArgumentException when a name repeats in the reply.
                this.Variables.Add(pair[0], pair[1]);
            }

            return true;
        }
    }
}
