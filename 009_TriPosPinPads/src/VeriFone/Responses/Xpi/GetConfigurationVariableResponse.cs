using System;
using System.Collections.Specialized;
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// Handles the get config variable response M40.
    /// </summary>
    public class GetConfigurationVariableResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "M40";

        /// <summary>
        /// The XGetVar Minimum response field count
        /// </summary>
        private const int XgetVarMinimumResponseFieldCount = 2;

        /// <summary>
        /// Gets or sets the variables.
        /// </summary>
        /// <value>The variables.</value>
        public OrderedDictionary Variables { get; internal set; }

        /// <summary>
        /// An empty variable list counts as failure, even when the reply itself parsed.
        /// </summary>
        public override bool Successful
        {
            get
            {
                return Variables != null && Variables.Count > 0;
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            // Interpret the pin pad response.
            string responseString = response.ToAsciiString();

            // The shared check validates the command prefix and a minimum of two
            // separator-delimited fields before any splitting.
            if (!ValidateCommandTypeAndLength(responseString, Command, XgetVarMinimumResponseFieldCount))
            {
                return false;
            }

            // Field zero is the command itself, so variables start at index one.
            string[] splitResponse = responseString.Split(Shared.PinPadConstants.SeparatorField);

            // Capacity is one less than the field count because the command field holds no
            // variable.
            Variables = new OrderedDictionary(splitResponse.Length - 1);
            for (int i = 1; i < splitResponse.Length; i++)
            {
                // Parse the response.
                string[] pair = splitResponse[i].Split('=');

                // A field without '=' is kept with a null value, so the caller can still see the
                // variable name was returned.
                if (pair.Length < 2)
                {
                    Log.Warn(string.Format("VerifoneFA M40 response fieldIndex={0} field={1}", i - 1, splitResponse[i]));
                    Variables.Add(pair[0], null);
                    continue;
                }

                // Only the text between the first and second '=' is stored; anything after a
                // second '=' is dropped. A repeated name throws from OrderedDictionary.
                Variables.Add(pair[0], pair[1]);
            }

            return true;
        }
    }
}
